/*
 * Replaces the default back-button behaviour on this page with a request to the page's view model
 * to navigate to "MainPage".
 */
using RentaVik.ViewModels;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class DevicesSEPage : ContentPage
    {
        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is DevicesSEPageViewModel vm) vm.NaviToPage("MainPage");
            // Returning true marks the press as handled, so the default back navigation never
            // runs, even when the binding context is another type.
            return true;
        }
    }
}
