/*
 * Opens the account dialog in password-change mode on the simulated phone and checks the order of
 * its validation toasts. A new password with a bad format is reported first. The mismatch with the
 * confirmation only shows once the format is valid.
 */
using Prism.Services.Dialogs;
using RentaVik.Dialogs.Views;
using RentaVik.Host;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class AccountSettingsTests
    {
        /// <summary>
        /// Marks the log length before tapping, so that only a toast written after the tap can
        /// match. The log is read under its lock.
        /// </summary>
        static void Toasted(string text)
        {
            int from;
            lock (Phone.Log) from = Phone.Log.Length;
            Phone.Tap("Change password");
            Phone.WaitFor(() => { lock (Phone.Log) return Phone.Log.ToString(from, Phone.Log.Length - from).Contains("[Toast] " + text); }, what: text);
        }

        [Fact]
        public void NewPasswordNeedsLowercaseAndDigitBeforeTheConfirmationIsCompared()
        {
            using var app = new TestApp();
            app.SignIn();
            Phone.Loop.Invoke(() => app.App.Container.Resolve<IDialogService>().ShowDialog("AccountSeDialog", new DialogParameters { { "isCPW", true } }, null));
            // Typing is retried until the field is found, because the dialog opens on the UI loop.
            Phone.WaitFor(() => Phone.Type("Enter your current password", "Member1234"), what: "the account dialog");
            // This password has no lowercase letter, so it fails the format rule.
            Phone.Type("At least 8 characters with letters and a number", "ABCDEFG1");
            Phone.Type("Enter the password again", "ABCDEFG2");
            Toasted("Invalid password format.");
            Phone.Type("At least 8 characters with letters and a number", "abcdefg1");
            // The new password is now valid but differs from "ABCDEFG2", so the mismatch toast
            // follows.
            Toasted("The passwords do not match.");
            // Neither failed attempt closes the dialog.
            Assert.NotNull(TestApp.Find<AccountSeDialog>());
        }
    }
}
