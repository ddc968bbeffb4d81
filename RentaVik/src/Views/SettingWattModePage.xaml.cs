/*
 * Replaces the hardware back button's default pop with view-model navigation to DevicesPage,
 * passing an ExerciseType of Power.
 */
using RentaVik.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class SettingWattModePage : ContentPage
    {
        public SettingWattModePage()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is SettingWattModePageViewModel vm)
            {
                var para = new NavigationParameters { { "ExerciseType", "Power" } };
                vm.NaviToPageWithParam("DevicesPage", para);
            }
            // Returning true marks the press as handled, so the page never pops itself, even when
            // the binding context is another type.
            return true;
        }
    }
}
