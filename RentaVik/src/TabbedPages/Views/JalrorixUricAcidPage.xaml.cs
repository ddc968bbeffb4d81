/*
 * Code-behind for a Xamarin.Forms content page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.TabbedPages.Views
{
    public partial class JalrorixUricAcidPage : ContentPage
    {
        public JalrorixUricAcidPage()
        {
			InitializeComponent();
		}
    }
}
