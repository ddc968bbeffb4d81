/*
 * Login dialog frame that saves its checkbox state to the "RMBMeState" preference and restores it
 * on the next construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginDialog : Frame
    {
        public LoginDialog()
        {
            InitializeComponent();

            // The key falls back to false when never stored, leaving the box unchecked.
            if (Xamarin.Essentials.Preferences.Get("RMBMeState", false))
            {
                ChkRMBMe.IsChecked = true;
            }
        }

        private void ChkRMBMe_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            Xamarin.Essentials.Preferences.Set("RMBMeState", ((CheckBox)sender).IsChecked);
        }

    }
}
