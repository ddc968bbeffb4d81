/*
 * Page code-behind that overrides the hardware back button to navigate to DevicesPage with an
 * Interval exercise type.
 */
using RentaVik.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
namespace RentaVik.Views
{
    public partial class SettingIntervalPage : ContentPage
    {
        public SettingIntervalPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as SettingIntervalPageViewModel;

            if (viewModel != null)
            {
                viewModel.NaviToPageWithParam("DevicesPage", new NavigationParameters
                {
                    { "ExerciseType", "Interval" }
                });
            }

            // Returning true consumes the press, so default back navigation is skipped even when
            // no view model is bound.
            return true;
        }
    }
}
