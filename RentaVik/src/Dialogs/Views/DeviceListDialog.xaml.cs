/*
 * Code-behind for a Frame whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListDialog : Frame
    {
        public DeviceListDialog()
        {
            // Builds the children declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
