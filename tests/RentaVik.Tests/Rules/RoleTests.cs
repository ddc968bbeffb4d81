/*
 * Signs in as each of three seeded accounts and checks which staff shortcuts the Home drawer lists
 * for that role, then checks that a member's tap on the logo leaves Home as the top page.
 */
using RentaVik.Host;
using RentaVik.Views;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class RoleTests
    {
        [Theory]
        [InlineData("member@rentavik.test", "Member1234", false, false)]
        [InlineData("employee@rentavik.test", "Employee1234", true, false)]
        [InlineData("coach@rentavik.test", "Coach1234", true, true)]
        public void StaffShortcutsFollowTheRoles(string email, string password, bool attendance, bool lessons)
        {
            using var app = new TestApp();
            app.SignIn(email, password);
            Phone.Tap("icon F0C9");
            // "Check in" is the text this test waits on as the sign that the drawer has been
            // drawn.
            Phone.WaitForText("Check in");
            // One read of the screen, so all three checks look at the same drawer.
            var drawer = Phone.Screen;
            Assert.Contains("Purchases", drawer);
            Assert.Equal(attendance, drawer.Contains("Attendance"));
            Assert.Equal(lessons, drawer.Contains("Lesson list"));
        }

        [Fact]
        public void TheLogoOpensNothingForAMember()
        {
            using var app = new TestApp();
            app.SignIn();
            Assert.True(Phone.Tap("(image RentaVik_Logo_White.png)"));
            // Gives any navigation the tap might start time to push a page before the top page is
            // checked.
            System.Threading.Thread.Sleep(500);
            Assert.IsType<MainPage>(Phone.TopPage);
        }
    }
}
