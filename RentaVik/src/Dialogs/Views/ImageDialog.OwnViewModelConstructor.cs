/*
 * Gives the image dialog a parameterless constructor that builds its XAML layout, then binds a new
 * view model built from the running Prism application's container.
 */
using RentaVik.Dialogs.ViewModels;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageDialog : Frame
    {
        public ImageDialog()
        {

            InitializeComponent();

            // The cast throws InvalidCastException unless the current application derives from
            // PrismApplicationBase, and the view model's second argument is always null here.
            this.BindingContext = new ImageDialogViewModel(((Prism.PrismApplicationBase)Prism.PrismApplicationBase.Current).Container, null);
        }
    }
}
