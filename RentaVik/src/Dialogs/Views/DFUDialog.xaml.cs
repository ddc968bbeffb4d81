/*
 * A Frame whose content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DFUDialog : Xamarin.Forms.Frame
    {
        public DFUDialog()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
