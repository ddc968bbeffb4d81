/*
 * Code-behind for a Xamarin.Forms page that gives its list a code-built item template and sends
 * the back button through the view model's navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RentaVik.ViewModels;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        public PurchasePage()
        {
            InitializeComponent();
            // The DataTemplate calls CreatePurchaseCell for each cell.
            list.ItemTemplate = new DataTemplate(CreatePurchaseCell);
        }

        protected override bool OnBackButtonPressed()
        {
            PurchasePageViewModel pvm = this.BindingContext as PurchasePageViewModel;
            if (pvm != null)
            {
                pvm.NaviToPage("MainPage");
            }
            // Returning true marks the back press handled, so the default pop never runs, even
            // when the binding context is not a PurchasePageViewModel.
            return true;
        }
    }
}
