/*
 * Content page with no code-behind logic; all of its layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrorixS68Page : ContentPage
    {
        public JalrorixS68Page()
        {
            InitializeComponent();
        }
    }
}
