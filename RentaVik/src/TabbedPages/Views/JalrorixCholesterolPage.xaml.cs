/*
 * Content page with no code-behind logic of its own; its whole layout comes from XAML compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrorixCholesterolPage : ContentPage
    {
        public JalrorixCholesterolPage()
        {
            InitializeComponent();
        }
    }
}
