/*
 * Redirects the hardware back button on this page to a parameterized view-model navigation instead
 * of the default page pop.
 */
using Xamarin.Forms;
using RentaVik.ViewModels;
using Prism.Navigation;

namespace RentaVik.Views
{
    public partial class SettingExerciseTestPage : ContentPage
    {
        public SettingExerciseTestPage() : base()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.BindingContext is SettingExerciseTestPageViewModel viewModel)
            {
                viewModel.NaviToPageWithParam("DevicesPage", new NavigationParameters { { "ExerciseType", "ExerciseTest" } });

            }
            // Returning true consumes the press even when the binding context is another type, so
            // the page then stays put.
            return true;
        }
    }
}
