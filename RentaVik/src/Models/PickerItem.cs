/*
 * Holds one picker entry whose subtitle, icon and icon colour notify bound views when they change.
 */
using Prism.Mvvm;
using Xamarin.Forms;

namespace RentaVik.Models
{
    public class PickerItem : BindableBase
    {
        private string _subName;
        private string _icon;
        private Color _iconColor;


        /// <summary>
        /// Plain auto-property, so changing Name after binding raises no PropertyChanged and bound
        /// views keep the old text.
        /// </summary>
        public string Name { get; set; }

        public string SubName
        {
            get 
            {
                return _subName;
            }
            set
            {
                // SetProperty raises PropertyChanged only when the new value differs.
                SetProperty(ref _subName, value);
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                SetProperty(ref _icon, value);
            }
        }

        public Color IconColor
        {
            get
            {
                return _iconColor;
            }
            set
            {
                SetProperty(ref _iconColor, value);
            }
        }

        /// <summary>
        /// Like Name, Value raises no change notification.
        /// </summary>
        public int Value { get; set; }
    }
}
