/*
 * Each test passes HostRun.Run a script of phone commands, one per line, with a time limit and,
 * where needed, environment variables. It checks the console output that comes back, and for the
 * exit test also the flag telling that the process ended.
 */
using Xunit;

namespace RentaVik.Tests.Jobs
{
    /// <summary>Jobs that end the process or need the iOS phone, run as the program from the start.</summary>
    public class AccountRunTests
    {
        /// <summary>
        /// Member sign-in script that other steps are appended to; the deletion test repeats its
        /// middle lines for a second sign-in.
        /// </summary>
        const string SignIn = "wait 4\ntap icon F0C9\ntap icon F007\ntype sample@email.com=member@rentavik.test\ntype Enter your password=Member1234\ntap Sign in\nwait 4\ntap 個人使用\nwait 4\ntap icon F0C9\n";

        [Fact]
        public void ExitFromTheMenuEndsTheApp()
        {
            var (output, ended) = HostRun.Run("wait 4\ntap icon F0C9\ntap Exit app\nwait 30\n", 40);
            Assert.True(ended);
            Assert.Contains("[Alert] Confirm: Do you want to exit the app? [Confirm/Cancel] -> Confirm", output);
        }

        [Fact]
        public void SignInWithAppleOnIosReachesTheProfilePage()
        {
            var (output, _) = HostRun.Run("wait 4\ntap icon F0C9\ntap icon F007\ntap icon F179\nwait 4\nquit\n", 60, ("RENTAVIK_PLATFORM", "iOS"));
            Assert.Contains("=== MemberUpdatePage \"Create profile\"", output);
        }

        [Fact]
        public void DeletedAccountOnIosIsRefusedAtTheNextSignIn()
        {
            var (output, _) = HostRun.Run(SignIn + "answer Confirm\nanswer Confirm\ntap Delete account\nwait 4\n"
                + "tap icon F0C9\ntap icon F007\ntype sample@email.com=member@rentavik.test\ntype Enter your password=Member1234\ntap Sign in\nwait 4\nquit\n",
                90, ("RENTAVIK_PLATFORM", "iOS"));
            // Cut at the deletion prompt, so the Confirm found is the answer to that prompt and
            // not to an earlier one.
            Assert.Contains("-> Confirm", output.Substring(output.IndexOf("Type \"Confirm\" to delete your account.")));
            Assert.Contains("[Alert] : Deleted.", output);
            // Cut at the last sign-in tap, so the refusal must come from the second sign-in, after
            // the deletion.
            Assert.Contains("This account has been deleted.", output.Substring(output.LastIndexOf("> tap Sign in")));
        }
    }
}
