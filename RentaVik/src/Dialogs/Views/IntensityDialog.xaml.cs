/*
 * Frame-based dialog code-behind that relays slider drag completions to its view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntensityDialog : Frame
    {
        public IntensityDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The as-cast with ?. skips the call when the binding context is null or not an
        /// IntensityDialogViewModel.
        /// </summary>
        private void Slider1_DragCompleted(object sender, System.EventArgs e) => (BindingContext as ViewModels.IntensityDialogViewModel)?.Slider1DragCompletedEvents();

        private void Slider2_DragCompleted(object sender, System.EventArgs e) => (BindingContext as ViewModels.IntensityDialogViewModel)?.Slider2DragCompletedEvents();
    }
}
