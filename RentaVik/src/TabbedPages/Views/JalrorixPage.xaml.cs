/*
 * Tabbed page whose content comes from its XAML; the code-behind only sets the tab-bar colors.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrorixPage : TabbedPage
    {
        public JalrorixPage()
        {
            InitializeComponent();
            // These run after InitializeComponent, so they override any bar colors set in the
            // XAML.
            BarBackgroundColor = Color.FromHex("#3e53a1");
            SelectedTabColor = Color.FromHex("#00ff78");
            UnselectedTabColor = Color.White;
        }
    }
}
