/*
 * Code-behind for a dialog view whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadExDialog
    {
        public UploadExDialog()
        {
            // Builds the XAML-defined controls; without this call the dialog stays empty.
            InitializeComponent();
        }
    }
}
