/*
 * Content page that only loads its XAML layout; InitializeComponent must run before any control is
 * used.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrorixGlucosePage : ContentPage
    {
        public JalrorixGlucosePage()
        {
            InitializeComponent();
        }
    }
}
