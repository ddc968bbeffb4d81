/*
 * Code-behind that keeps the screen awake for this page and hands hardware back presses to its
 * view model.
 */
using Prism.Navigation;
using Prism.Services;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpinDownPage : ContentPage
    {
        public SpinDownPage()
        {
            InitializeComponent();
            DeviceDisplay.KeepScreenOn = true;
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as SpinDownPageViewModel;
            if (viewModel != null)
                viewModel.GoBack();
            // Returning true swallows the press, so the page is never popped by default, even
            // without a view model.
            return true;
        }
    }
}
