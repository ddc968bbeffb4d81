/*
 * Constructs the page, loading its XAML layout, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingIntervalPage : ContentPage
    {
        public SettingIntervalPage()
        {          
            // Named XAML elements stay null until this call completes.
            InitializeComponent();
        }
    }
}
