/*
 * Club scenarios for purchases, lessons, attendance, sensors and the admin's manual. Each test
 * seeds the server Store where needed, signs in a role account, and opens a page through
 * TestApp.OpenShortcut or taps. It then checks the rendered screen text or the type of the page on
 * top.
 */
using System;
using System.Linq;
using RentaVik.Host;
using RentaVik.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ServerApproval = RentaVik.Server.Approval;
using ServerPurchase = RentaVik.Server.Purchase;

namespace RentaVik.Tests.Jobs
{
    public class ClubTests
    {
        [Fact]
        public void PurchasesAreListedAndFilteredByTypeAndGroup()
        {
            using var app = new TestApp();
            var store = app.Server.Store;
            // Three purchases, one each of MenuType 0, 1 and 2. Only the type 2 purchase is in
            // group A001, and its dates run from yesterday to 29 days ahead.
            store.AddPurchase("member@rentavik.test", new ServerPurchase { GroupId = "000601", MenuId = "P01", MenuName = "Water bottle", MenuType = 0 });
            store.AddPurchase("member@rentavik.test", new ServerPurchase { GroupId = "000601", MenuId = "C01", MenuName = "Spin class", MenuType = 1, CoachId = "RV000001", UsageLimit = 10 });
            store.AddPurchase("member@rentavik.test", new ServerPurchase { GroupId = "A001", MenuId = "M01", MenuName = "Gym month", MenuType = 2,
                StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(29) });
            app.SignIn();
            app.OpenShortcut("Purchases");
            Phone.WaitForText("Gym month");
            var screen = Phone.Screen;
            Assert.Contains("Water bottle", screen);
            // CoachId RV000001 is shown as the coach's name on the course purchase.
            Assert.Contains("Coach: Coach Lin", screen);

            Phone.Tap("Course");
            // The Course filter must hide the type 2 purchase while the type 1 one stays.
            Phone.WaitFor(() => !Phone.Render().Contains("Gym month"), what: "the course filter");
            Assert.Contains("Spin class", Phone.Screen);

            Phone.Tap("All");
            // The answer picks group A001 in the list the F03A tap opens. Afterwards only A001's
            // purchase is listed, and the choice is kept as GroupID.
            Phone.Answers.Enqueue("A001. 示範場域二");
            Phone.Tap("icon F03A");
            Phone.WaitForText("#示範場域二");
            screen = Phone.Screen;
            Assert.Contains("Gym month", screen);
            Assert.DoesNotContain("Spin class", screen);
            Assert.Equal("A001", Preferences.Get("GroupID", ""));
        }

        [Fact]
        public void CoachSeesLessonsTheirStudentsAndApprovalHistory()
        {
            using var app = new TestApp();
            // One approval with a completion time is seeded, so the student has a history to show.
            var order = app.Server.Store.AddPurchase("member@rentavik.test", new ServerPurchase { GroupId = "000601", MenuId = "C01", MenuName = "Spin class", MenuType = 1,
                CoachId = "RV000001", UsageLimit = 10, Approval = { new ServerApproval { Id = "ap1", Completion = new DateTime(2026, 3, 2, 9, 30, 0, DateTimeKind.Utc) } } });
            app.SignIn("coach@rentavik.test", "Coach1234");
            app.OpenShortcut("Lesson list");
            Phone.WaitForText("Spin class");

            Phone.Tap("Spin class");
            Phone.WaitFor(() => Phone.TopPage is LessonsDetailPage, what: "the lesson's students");
            Phone.WaitForText("Member Tsai");
            var screen = Phone.Screen;
            Assert.Contains("RV000005", screen);
            Assert.DoesNotContain("No data", screen);
            // Log length before the tap. Only text printed after it is searched for the
            // approval-history sheet, and the log is locked while it is read.
            var shown = Phone.Log.Length;
            Phone.Tap("Member Tsai");
            Phone.WaitFor(() => { lock (Phone.Log) return Phone.Log.ToString(shown, Phone.Log.Length - shown).Contains("[ActionSheet] Approval history"); }, what: "the approval history");
            Phone.Back();
            Phone.WaitFor(() => Phone.TopPage is LessonsPage, what: "the lesson list again");
        }

        [Fact]
        public void EmployeeSeesTheirClockInAmongTheGroupsAttendance()
        {
            using var app = new TestApp();
            app.SignIn("employee@rentavik.test", "Employee1234");
            app.OpenShortcut("Check in");
            // The check-in page is titled with the employee's id RV000002, and clocking in adds
            // the clock-in line.
            Phone.WaitForText("RV000002 Check in");
            Phone.Tap("Clock in");
            Phone.WaitForText("RV000002 Clock in");
            Phone.Tap("Close");

            app.OpenShortcut("Attendance");
            Phone.WaitFor(() => Phone.TopPage is AttendancePage, what: "the attendance page");
            Phone.WaitForText("Clock in");
            var screen = Phone.Screen;
            Assert.Contains("示範場域一", screen);
            // The attendance list must show the venue and today's date in yyyy-MM-dd form for the
            // new record.
            Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), screen);
        }

        [Fact]
        public void SensorPageOfField000601ShowsTheSensorsValues()
        {
            using var app = new TestApp();
            app.SignIn();
            Phone.Tap("icon F0C9");
            // The venue is chosen first, so the Sensors shortcut shows that venue's readings.
            Phone.Tap("icon F14D");
            Phone.WaitForText("示範場域一");
            Phone.Tap("示範場域一");
            app.OpenShortcut("Sensors");
            Phone.WaitFor(() => Phone.TopPage is SensorsInfoPage, what: "the sensor page");
            Phone.WaitForText("Studio");
            var screen = Phone.Screen;
            Assert.Contains("溫度：24.5°C", screen);
            Assert.Contains("濕度：60%", screen);
            // The last label must appear on exactly one line of the screen, counted by splitting
            // on newlines.
            Assert.Equal(1, screen.Split('\n').Count(l => l.Contains("氧氣濃度")));
        }

        [Fact]
        public void AdminTapsTheLogoAndOpensTheReadMePage()
        {
            using var app = new TestApp();
            app.SignIn("admin@rentavik.test", "Admin1234");
            // Tap reports whether it found the logo image, so the assert fails if the admin's
            // screen lacks it.
            Assert.True(Phone.Tap("(image RentaVik_Logo_White.png)"));
            Phone.WaitFor(() => Phone.TopPage is ReadMePage, what: "the ReadMe page");
            // The page's WebView source is HTML text, read on the app's loop, and it must point
            // into the /manual/ path.
            var html = Phone.Loop.Invoke(() => ((HtmlWebViewSource)TestApp.Find<WebView>().Source).Html);
            Assert.Contains("/manual/", html);
        }
    }
}
