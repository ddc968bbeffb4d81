/*
 * Plants values in the app's stored preferences, restarts the app on the same data, and checks the
 * result. An expired refresh or renew time, or a refresh token the server refuses, must sign the
 * user out. A last refresh under ten minutes old must not be renewed, and one older than that must
 * be.
 */
using System;
using RentaVik.Host;
using Xamarin.Essentials;
using Xunit;

namespace RentaVik.Tests.Rules
{
    /// <summary>The refresh rules (CommonHelper.RefreshTokenAsync) as a restart of the app meets them.</summary>
    public class SessionTests
    {
        /// <summary>
        /// Whole seconds from the DateTime tick origin, the unit these preference times are kept
        /// in.
        /// </summary>
        static long Now => DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

        static void Restart(TestApp app)
        {
            app.Launch();
            Phone.WaitForText("Quick start", 20);
        }

        [Theory]
        [InlineData("RefreshExpireTime")]
        [InlineData("RenewExpireTime")]
        public void AnExpiredRefreshOrRenewTimeSignsOut(string key)
        {
            using var app = new TestApp();
            app.SignIn();
            // One second in the past.
            Preferences.Set(key, Now - 1);
            // Marks the console log so that only output after the restart is searched for the
            // toast.
            var mark = ConsoleLog.Mark();
            Restart(app);
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("Your session has expired."), 20, "the expiry toast");
            // An empty Token means the user was signed out.
            Assert.Equal("", Preferences.Get("Token", ""));
        }

        [Fact]
        public void WithinTenMinutesOfTheLastRefreshTheServerIsNotAsked()
        {
            using var app = new TestApp();
            app.SignIn();
            // The backend is restarted too, on the same app-data folder: the tokens it issued before still hold.
            app.Server.StopAsync().GetAwaiter().GetResult();
            // Restarting the server on the same app-data folder keeps the issued tokens valid; the
            // app finds it through RENTAVIK_SERVER.
            var server = RentaVik.Server.ServerHost.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("RENTAVIK_SERVER", server.Url);
            try
            {
                long last = Now - 590;
                Preferences.Set("LastRefreshTime", last);
                Restart(app);
                Phone.WaitFor(() => Phone.Render().Contains("Smart exercise"), 20, "the signed-in home");
                Assert.Equal(last, Preferences.Get("LastRefreshTime", 0L));
                Assert.True(Phone.Tap("icon F0C9"));
                Assert.True(Phone.Tap("Exercise log"));
                // The exercise log still loads, so the old token is accepted without a refresh.
                Phone.WaitForText("No exercise logs");

                // 610 s is 10 min 10 s, past the limit; a refresh resets the time to within 5 s of
                // now.
                Preferences.Set("LastRefreshTime", Now - 610);
                Restart(app);
                Phone.WaitFor(() => Preferences.Get("LastRefreshTime", 0L) >= Now - 5, 20, "a refresh at the server");
                Assert.Contains("Smart exercise", Phone.Screen);
            }
            finally
            {
                // Stops the second server even when an assertion fails.
                server.StopAsync().GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void ARefreshTheServerRefusesSignsOut()
        {
            using var app = new TestApp();
            app.SignIn();
            // A refresh token the server does not know, with the last refresh 700 s back so that a
            // refresh is tried.
            Preferences.Set("RefreshToken", "unknown");
            Preferences.Set("LastRefreshTime", Now - 700);
            var mark = ConsoleLog.Mark();
            Restart(app);
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("Your session has expired."), 20, "the expiry toast");
            Assert.Equal("", Preferences.Get("Token", ""));
        }
    }
}
