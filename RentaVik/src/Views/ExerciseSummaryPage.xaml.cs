/*
 * Redirects the hardware back button on this page to the main page through its bound view model,
 * and always blocks the default back navigation.
 */
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseSummaryPage : ContentPage
    {
        public ExerciseSummaryPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // If no such view model is bound, nothing navigates, but back stays blocked.
            var vm = BindingContext as ExerciseSummaryPageViewModel;
            if (vm != null)
            {
                vm.NaviToPage(nameof(Views.MainPage));
            }

            //停用返回鍵
            return true;
        }
    }
}
