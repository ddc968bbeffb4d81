/*
 * Checks the group schedule page for one day, built from planned items (GroupSchedule.Plan) and
 * uploaded logged workouts (Workouts). It covers the day's current METs, paging of the logged
 * workouts, and the order saved for planned rows. Planned items are given as device type and METs.
 */
using System;
using System.Linq;
using RentaVik.Host;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class GroupScheduleTests
    {
        /// <summary>
        /// Read once when the class is first used, so every test plans against the same day.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;

        [Fact]
        public void TheDaysCurrentMetsAddPlannedItemsOnlyAndDeletionsTakeTheirMetsOff()
        {
            using var app = new TestApp();
            app.SignIn();
            // The planned METs are 19.5 + 10.25 = 29.75, shown as 29.8. The uploaded rower workout
            // adds nothing.
            GroupSchedule.Plan(Today, (0x00, 19.5), (0x40, 10.25));
            Workouts.Upload(Workouts.Rows(Today.AddMinutes(30), 120, s => 100, machine: "Rower"));
            GroupSchedule.Open();
            Phone.WaitForText("Rower");
            Assert.Contains("Weekly target: 300 METs", Phone.Screen);
            Assert.Contains("Current: 29.8 METs", Phone.Screen);

            Phone.Swipe("Recumbent bike");
            Phone.Tap("icon F2ED");
            // Deleting the 10.25 item leaves 19.5.
            Phone.WaitForText("Current: 19.5 METs");
            // A logged workout is not counted in the day's METs, so deleting it leaves them as they are.
            Phone.Swipe("Rower");
            Phone.Tap("icon F2ED");
            Phone.WaitFor(() => !Phone.Screen.Contains("Rower"), what: "the workout to go");
            Assert.Contains("Current: 19.5 METs", Phone.Screen);
        }

        [Fact]
        public void LoggedWorkoutsComeTwentyAPageAndTheNextPageOnlyAfterAFullOne()
        {
            using var app = new TestApp();
            app.SignIn();
            // Uploads 21 logs of the day, one minute apart.
            for (int i = 0; i < 21; i++)
            {
                Workouts.Upload(Workouts.Rows(Today.AddMinutes(i), 5, s => 100, machine: "Rower"));
            }
            GroupSchedule.Open();
            // The first page holds 20 rows, and one scroll brings the 21st.
            Phone.WaitFor(() => Rows() == 20, what: "the first page of logs");
            Phone.Scroll();
            Phone.WaitFor(() => Rows() == 21, what: "the second page of logs");
            // The second page held a single row, so it is not full and a further scroll loads
            // nothing. The sleep gives any late load time to appear before the count is checked.
            Phone.Scroll();
            System.Threading.Thread.Sleep(500);
            Assert.Equal(21, Rows());

            // A log from the first page still opens its detail.
            Phone.Swipe("Rower");
            Phone.Tap("icon F0AD");
            Phone.WaitForText("Avg HR: 100 bpm");
        }

        /// <summary>
        /// Counts rendered lines that are exactly "Rower", one for each logged workout.
        /// </summary>
        static int Rows() => Phone.Render().Split('\n').Count(l => l.Trim() == "Rower");

        [Fact]
        public void SavedOrderIsEachPlannedRowsPlaceAndLeavesLoggedWorkoutsOut()
        {
            using var app = new TestApp();
            app.SignIn();
            GroupSchedule.Plan(Today, (0x00, 19.5), (0x40, 10), (0x20, 8));
            Workouts.Upload(Workouts.Rows(Today.AddMinutes(30), 60, s => 100, machine: "Rower"));
            GroupSchedule.Open();
            Phone.WaitForText("Rower");
            // Moving the cross trainer (0x20) above the indoor bike makes the saved places 0, 1
            // and 2 for 0x20, 0x00 and 0x40.
            Phone.Drag("Cross trainer", "Indoor bike");
            Phone.Tap("Save order");
            var day = GroupSchedule.WaitForDay(Today, rows => rows[0].DeviceType == 0x20);
            Assert.Equal(new[] { (0x20, 0), (0x00, 1), (0x40, 2) }, day.Select(f => (f.DeviceType, (int)f.Order)));

            // A logged workout dragged to the top takes place 0 and is not sent; the planned rows keep their places.
            Phone.Drag("Rower", "Cross trainer");
            Phone.Tap("Save order");
            // The wait ends once the first stored row has place 1, since the logged workout holds
            // place 0.
            day = GroupSchedule.WaitForDay(Today, rows => rows[0].Order == 1);
            Assert.Equal(new[] { (0x20, 1), (0x00, 2), (0x40, 3) }, day.Select(f => (f.DeviceType, (int)f.Order)));
        }
    }
}
