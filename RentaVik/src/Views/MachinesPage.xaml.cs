/*
 * A Xamarin.Forms page whose content is defined in paired XAML markup.
 */
using Xamarin.Forms;

namespace RentaVik.Views
{
    public partial class MachinesPage : ContentPage
    {
        public MachinesPage()
        {
            // Loads the XAML-declared controls; named elements are unavailable before this call.
            InitializeComponent();
        }
    }
}
