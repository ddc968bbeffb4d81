/*
 * Code-behind for a Frame whose content comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MigrateDialog : Frame
    {
        public MigrateDialog()
        {
            // Builds the child views declared in XAML; without this call the frame stays empty.
            InitializeComponent();
        }
    }
}
