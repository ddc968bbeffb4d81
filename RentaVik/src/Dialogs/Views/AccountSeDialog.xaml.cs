/*
 * Code-behind for a dialog view that is a Xamarin.Forms Frame with compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountSeDialog : Xamarin.Forms.Frame
    {
        public AccountSeDialog()
        {
            // Builds the XAML-defined content; skipping it leaves the frame empty.
            InitializeComponent();
        }
    }
}
