/*
 * Code-behind for a compiled XAML dialog view that derives from Frame.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionDialog : Frame
    {
        #region Constructors

        /// <summary>
        /// InitializeComponent builds the XAML-defined content; named children are null before it
        /// runs.
        /// </summary>
        public OptionDialog() => InitializeComponent();

        #endregion
    }
}
