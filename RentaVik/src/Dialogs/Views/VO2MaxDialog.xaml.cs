/*
 * Code-behind for a Frame whose layout comes from compiled XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VO2MaxDialog : Xamarin.Forms.Frame
    {
        public VO2MaxDialog()
        {
            // Builds the child views declared in the XAML.
            InitializeComponent();
        }
    }
}
