/*
 * Xamarin.Forms content page whose constructor builds its layout from the paired XAML markup.
 */
using Prism.Mvvm;
using Prism.Navigation;

using Xamarin.Forms;

namespace RentaVik.TabbedPages.Views
{
    public partial class JalrorixBPPage : ContentPage
    {
        public JalrorixBPPage()
        {
            // Without this call the XAML-declared controls are never created, leaving the page
            // empty.
            InitializeComponent();
        }
    }
}
