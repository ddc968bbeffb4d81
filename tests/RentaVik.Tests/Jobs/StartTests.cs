/*
 * Checks the signed-out home page: the quick-start label appears once on the page and a second
 * time once the drawer opens, with no member-only entries.
 */
using System.Linq;
using RentaVik.Host;
using RentaVik.Views;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class StartTests
    {
        /// <summary>
        /// Counts only lines whose trimmed text equals the label exactly, so longer lines that
        /// merely contain it are not counted.
        /// </summary>
        static int Lines(string screen, string text) => screen.Split('\n').Count(l => l.Trim() == text);

        [Fact]
        public void SignedOutStartShowsTheQuickStartTileAndShortcutOnly()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            Assert.IsType<MainPage>(Phone.TopPage);
            var screen = Phone.Screen;
            Assert.Equal(1, Lines(screen, "Quick start"));
            Assert.DoesNotContain("Smart exercise", screen);

            Assert.True(Phone.Tap("icon F0C9"));
            Phone.WaitForText("Exit app");
            var drawer = Phone.Screen;
            Assert.Equal(2, Lines(drawer, "Quick start"));
            Assert.Contains("Not signed in", drawer);
            Assert.DoesNotContain("Exercise log", drawer);
        }
    }
}
