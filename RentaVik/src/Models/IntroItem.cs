/*
 * Bindable state for an intro screen: a message, an image URL and eight visibility flags. Every
 * setter goes through SetProperty, so bound views are notified when a value actually changes.
 */
using Prism.Mvvm;

namespace RentaVik.Models
{
	public class IntroItem : BindableBase
    { 
        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private string _imgUrl;
        public string ImgUrl
        {
            get { return _imgUrl; }
            set { SetProperty(ref _imgUrl, value); }
        }

        /// <summary>
        /// Both button flags start true. The other six flags start false and stay false until set.
        /// </summary>
        private bool _leftBtnVisible = true;
        public bool LeftBtnVisible
        {
            get { return _leftBtnVisible; }
            set { SetProperty(ref _leftBtnVisible, value); }
        }

        private bool _rightBtnVisible = true;
        public bool RightBtnVisible
        {
            get { return _rightBtnVisible; }
            set { SetProperty(ref _rightBtnVisible, value); }
        }


        private bool _topVisible;
        public bool TopVisible
        {
            get { return _topVisible; }
            set { SetProperty(ref _topVisible, value); }
        }

        private bool _aboveVisible;
        public bool AboveVisible
        {
            get { return _aboveVisible; }
            set { SetProperty(ref _aboveVisible, value); }
        }

        private bool _topSpanVisible;
        public bool TopSpanVisible
        {
            get { return _topSpanVisible; }
            set { SetProperty(ref _topSpanVisible, value); }
        }

        private bool _bottomVisible;
        public bool BottomVisible
        {
            get { return _bottomVisible; }
            set { SetProperty(ref _bottomVisible, value); }
        }

        private bool _belowVisible;
        public bool BelowVisible
        {
            get { return _belowVisible; }
            set { SetProperty(ref _belowVisible, value); }
        }

        private bool _bottomSpanVisible;
        public bool BottomSpanVisible
        {
            get { return _bottomSpanVisible; }
            set { SetProperty(ref _bottomSpanVisible, value); }
        }
    }
}
