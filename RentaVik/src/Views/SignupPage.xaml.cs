/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    public partial class SignupPage : ContentPage
    {
        public SignupPage()
        {
            // Loads the XAML-defined controls; this must run before they are used.
            InitializeComponent();
        }
    }
}
