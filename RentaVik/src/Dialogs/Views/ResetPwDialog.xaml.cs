/*
 * Code-behind for a Frame whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPwDialog : Frame
    {
        public ResetPwDialog()
        {
            // Builds the child views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
