/*
 * Sets up a dialog whose controls H, A and D feed the Value2H, Value2A and Value2D fields of the
 * IntensityDialogViewModel held in BindingContext. The constructor zeroes those fields, attaches
 * one handler per control, and gives the cancel and dismiss buttons the view model's CloseCommand.
 * On every change, each handler reads its field back from the view model and rewrites it: values
 * of 99 or more in magnitude become fixed values, other negatives are shifted by adding 256, and
 * zero and positives go through unchanged or via a byte cast.
 */
using RentaVik.Dialogs.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IntensityDialog : Frame
	{
		/// <summary>
		/// InitializeComponent must leave an IntensityDialogViewModel in BindingContext; otherwise
		/// every cast below throws InvalidCastException, or NullReferenceException if the context
		/// is null.
		/// </summary>
		public IntensityDialog ()
		{
			// Must run first, because it creates the named controls H, A and D and both buttons
			// that the following lines reference.
			InitializeComponent ();

            ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H = 0;
            ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A = 0;
            ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D = 0;

            H.ValueChanged += H_ValueChanged;
            A.ValueChanged += A_ValueChanged;
            D.ValueChanged += D_ValueChanged;

            IntenstyCancelButton.Command = ((IntensityDialogViewModel)BindingContext).CloseCommand;


            // Dismiss and cancel share one command instance, so both buttons behave identically.
            DismissButton.Command = ((IntensityDialogViewModel)BindingContext).CloseCommand;



        }
         


        /// <summary>
        /// Ignores the event args and reads the view model field instead, so it depends on that
        /// field already holding the control's new value. The range limits are tested before the
        /// sign, so the ±99 cases never reach the +256 shift.
        /// </summary>
        private void H_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // At 99 or above H becomes 48; at -99 or below it becomes -51, which stays negative.
            // In between, -5 becomes (byte)(256 - 5) = 251, zero is written back as zero, and 40
            // stays 40 after the byte cast.
            if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H <= -99)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H = -51;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H >= 99)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H = 48;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H == 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H = 0;
                
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H < 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H = (byte)(256 + ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H);
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H > 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H = (byte)((IntensityDialogViewModel)BindingContext).IntensityItem.Value2H;
            }

        }

        /// <summary>
        /// Same mapping as H_ValueChanged, except that values of 99 or above become 50.
        /// </summary>
        private void D_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D <= -99)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D = -51;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D >= 99)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D = 50;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D == 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D = 0;

            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D < 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D = (byte)(256 + ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D);
            }

            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D > 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D = (byte)((IntensityDialogViewModel)BindingContext).IntensityItem.Value2D;
            }
        }

        /// <summary>
        /// Same mapping as H_ValueChanged, except that values of 99 or above become 51.
        /// </summary>
        private void A_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Among in-range negatives, -1 becomes 255 and -98 becomes 158.
            if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A <= -99)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A = -51;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A >= 99)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A = 51;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A == 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A = 0;
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A < 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A = (byte)(256 + ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A);
            }
            else if (((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A > 0)
            {
                ((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A = (byte)((IntensityDialogViewModel)BindingContext).IntensityItem.Value2A;
            }


        }
    }
}
