/*
 * Code-behind for a Frame whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RPEDialog : Frame
    {
        public RPEDialog()
        {
            // Builds the views declared in the XAML; without it the frame stays empty.
            InitializeComponent();
        }
    }
}
