/*
 * Plain content page; the constructor only builds the controls declared in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JalrorixLifePage : ContentPage
    {
        public JalrorixLifePage()
        {
            InitializeComponent();
        }
    }
}
