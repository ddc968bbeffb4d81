/*
 * Code-behind for a XAML page that swaps the default back-button behaviour for view-model
 * navigation to another page.
 */
using Prism.Mvvm;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class HrRestMeasurePage : ContentPage
    {
        public HrRestMeasurePage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.BindingContext is HrRestMeasurePageViewModel viewModel) { viewModel.NaviToPage("DevicesSEPage"); }
            // Returning true marks the press as handled, so the default pop never runs; without
            // the expected view model, back does nothing.
            return true;
        }
    }
}
