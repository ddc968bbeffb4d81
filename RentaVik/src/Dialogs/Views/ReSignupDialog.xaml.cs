/*
 * A Frame-based dialog view whose content comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReSignupDialog : Frame
    {
        public ReSignupDialog()
        {
            // Builds the content declared in XAML into this frame.
            InitializeComponent();
        }
    }
}
