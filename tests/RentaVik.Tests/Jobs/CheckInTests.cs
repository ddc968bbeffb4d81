/*
 * Each test starts a TestApp, signs in, opens the Check in shortcut and drives the phone by taps
 * on text and icons. ShownCode reads the QR text: member codes start with RVM:, and duty codes
 * start with RVD:ONDUTY or RVD:OFFDUTY followed by the employee number. Lesson approvals are
 * checked on the server store's order object.
 */
using System.Linq;
using RentaVik.Host;
using Xunit;
using ServerPurchase = RentaVik.Server.Purchase;

namespace RentaVik.Tests.Jobs
{
    public class CheckInTests
    {
        [Fact]
        public void CheckInShowsMyQrCodeAndPointsWithTheScreenAtFullBrightness()
        {
            using var app = new TestApp();
            app.SignIn();
            // Set below full so that both the raise to 1 on opening and the return to 0.4 on
            // closing can be seen.
            DeviceServices.Current.Brightness = 0.4f;
            app.OpenShortcut("Check in");
            Phone.WaitForText("RV000005");
            Assert.Contains("示範場域二", Phone.Screen);
            Assert.StartsWith("RVM:", app.ShownCode());
            Assert.Equal(1f, DeviceServices.Current.Brightness);

            Phone.Tap("Close");
            // The brightness is checked only after the dialog is gone, since it is put back when
            // the dialog closes.
            Phone.WaitFor(() => app.CheckInDialog() == null, what: "the dialog to close");
            Assert.Equal(0.4f, DeviceServices.Current.Brightness);
        }

        [Fact]
        public void EmployeeClocksInAndOutWithTheDutyQrCode()
        {
            using var app = new TestApp();
            app.SignIn("employee@rentavik.test", "Employee1234");
            app.OpenShortcut("Check in");
            Phone.WaitForText("RV000002 Check in");

            Phone.Tap("Clock in");
            Phone.WaitForText("RV000002 Clock in");
            Assert.StartsWith("RVD:ONDUTY:RV000002:", app.ShownCode());
            Phone.Tap("Clock out");
            Phone.WaitForText("RV000002 Clock out");
            Assert.StartsWith("RVD:OFFDUTY:RV000002:", app.ShownCode());
        }

        [Fact]
        public void MemberApprovesAndCancelsALessonTheCoachScanned()
        {
            using var app = new TestApp();
            // The lesson purchase is put on the server before sign-in; the order returned is what
            // the Approval checks below read.
            var order = app.Server.Store.AddPurchase("member@rentavik.test",
                new ServerPurchase { GroupId = "000601", MenuId = "C01", MenuName = "Spin class", MenuType = 1, CoachId = "RV000001", UsageLimit = 10 });
            app.SignIn();
            app.OpenShortcut("Check in");
            Phone.WaitForText("RV000005");
            var code = app.ShownCode();

            // The coach's scan goes straight to the server, outside the phone, and must succeed.
            Assert.True(app.CoachScans(code).IsSuccessStatusCode);
            Phone.Tap("Lessons");
            Phone.WaitForText("Spin class");
            Phone.Tap("Spin class");
            Phone.WaitFor(() => order.Approval.Count == 1, what: "the approval");
            // Once approved, the lesson leaves the list.
            Phone.WaitFor(() => !Phone.Render().Contains("Spin class"), what: "the list to clear");

            Assert.True(app.CoachScans(code).IsSuccessStatusCode);
            Phone.Tap("Lessons");
            // One approval used out of the UsageLimit of 10 set above.
            Phone.WaitForText("1 / 10");
            // The completion time is read on the UI loop. It is queued as the first answer and ok
            // as the second, both ahead of the tap that asks for them.
            var time = Phone.Loop.Invoke(() => app.CheckInDialog().LessonCaches.Single().Approval.Single().CompletionDate.ToString("yyyy-MM-dd HH:mm:ss"));
            Phone.Answers.Enqueue(time);
            Phone.Answers.Enqueue("ok");
            Phone.Tap("icon F518");
            Phone.WaitFor(() => order.Approval.Count == 0, what: "the cancellation");
        }
    }
}
