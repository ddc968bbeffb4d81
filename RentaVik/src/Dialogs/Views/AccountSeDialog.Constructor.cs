/*
 * Defines a Frame-based dialog view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountSeDialog : Frame
    {
        public AccountSeDialog()
        {
            // Creates the XAML-declared child elements; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
