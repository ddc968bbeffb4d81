/*
 * A Frame whose content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MachineInfoDialog : Frame
    {
        public MachineInfoDialog()
        {
            // Builds the XAML-declared children; without it the frame stays empty.
            InitializeComponent();
        }
    }
}
