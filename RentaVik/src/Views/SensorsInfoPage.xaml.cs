/*
 * Xamarin.Forms page code-behind; its layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorsInfoPage : ContentPage
    {
        public SensorsInfoPage()
        {
            // Builds the XAML-declared controls.
            InitializeComponent();
        }
    }
}
