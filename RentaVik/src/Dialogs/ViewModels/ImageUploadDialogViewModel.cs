/*
 * Shows an image handed in by the opener and returns the user's choice to it through Prism's
 * dialog close parameters. Upload closes with needUpload true and Close with needUpload false;
 * both clear Available first.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using SkiaSharp;
using RentaVik.ViewModels;
using Xamarin.Forms;

namespace RentaVik.Dialogs.ViewModels
{
    public class ImageUploadDialogViewModel : ViewModelBase, IDialogAware
    {
        #region Properties
        
        private Xamarin.Forms.ImageSource _imageSource;
        public Xamarin.Forms.ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                SetProperty(ref _imageSource, value);
            }
        }

        #endregion

        public DelegateCommand UploadCommand { get; }
        public DelegateCommand CloseCommand { get; }

        public ImageUploadDialogViewModel(INavigationService navigationService) : base(navigationService)
        {
            UploadCommand = new DelegateCommand(() =>
            {
                Available = false;
                RequestClose.Invoke(new DialogParameters { { "needUpload", true } });
            });
            
            CloseCommand = new DelegateCommand(() =>
            {
                Available = false;
                RequestClose.Invoke(new DialogParameters { { "needUpload", false } });
            });
        }

        public event Action<IDialogParameters> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }

        /// <summary>
        /// The image comes only from the "ImageSource" dialog parameter; nothing here loads or
        /// changes it.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            ImageSource = parameters.GetValue<Xamarin.Forms.ImageSource>("ImageSource");
        }
    }
}
