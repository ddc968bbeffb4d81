/*
 * Content page without logic of its own; its compiled XAML declares every control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrorixECGPage : ContentPage
    {
        public JalrorixECGPage()
        {
            InitializeComponent();
        }
    }
}
