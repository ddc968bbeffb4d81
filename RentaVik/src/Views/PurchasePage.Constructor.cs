/*
 * Builds the purchase page: loads its compiled XAML, binds the page title to the view model's
 * Title, then attaches a new PurchaseViewModel.
 */
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        #region Constructors

        public PurchasePage()
        {
            this.InitializeComponent();

            this.SetBinding(TitleProperty, nameof(PurchaseViewModel.Title));

            // The title binding above resolves once this context is set; the same instance is also
            // kept in viewModel.
            this.BindingContext = this.viewModel = new PurchaseViewModel();
        }

        #endregion
    }
}
