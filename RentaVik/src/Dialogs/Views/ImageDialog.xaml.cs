/*
 * Code-behind for a Frame-based view whose layout is defined in compiled XAML.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageDialog : Frame
	{
		public ImageDialog()
		{
			// Loads the XAML content; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
