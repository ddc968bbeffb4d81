/*
 * Tests sign in, put items on a day with GroupSchedule.Plan and Workouts.Upload where needed, open
 * the group schedule and drive it by taps, swipes, drags and date picks. They then check
 * Preferences, the stored rows from GroupSchedule.Day or WaitForDay, and the screen text.
 */
using System;
using System.Linq;
using RentaVik.Host;
using Xamarin.Essentials;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class GroupScheduleTests
    {
        /// <summary>
        /// Read once when the class is set up, so every test compares with the same date, even on a
        /// run that crosses midnight.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;

        [Fact]
        public void PickAGroupShowsTodayThenAnotherDate()
        {
            using var app = new TestApp();
            app.SignIn();
            GroupSchedule.Open(2);
            // Group 2 sets FieldID to A001; going back to group 1 below gives 000601.
            Assert.Equal("A001", Preferences.Get("FieldID", ""));
            Phone.WaitForText("No schedules for this day");
            Assert.Contains(Today.ToString("yyyy-MM-dd"), Phone.Screen);
            Assert.Contains("[示範場域二]", Phone.Screen);

            Phone.PickDate(Today.AddDays(1));
            Phone.WaitForText(Today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Equal(Today.AddDays(1), DateTime.Parse(Preferences.Get("SelectedDate", "")));

            // The calendar folds away, and the group button switches back to the first group.
            Phone.Tap("icon F273");
            Phone.WaitForText("icon F073");
            Assert.False(Preferences.Get("CSwitchStatus", true));
            // The group choice is queued before the tap on the group button that asks for it.
            Phone.Answers.Enqueue("1. 示範場域一");
            Phone.Tap("示範場域二");
            Phone.WaitForText("[示範場域一]");
            Assert.Equal("000601", Preferences.Get("FieldID", ""));
        }

        [Fact]
        public void AddMachinesToTheDayCountsTheirMetsAndSavesThem()
        {
            using var app = new TestApp();
            app.SignIn();
            GroupSchedule.Open();
            Phone.Tap("icon F067");
            Phone.WaitForText("Treadmill");
            Phone.Tap("✓");
            Phone.Tap("✓");
            // Two ticks add two machines, whose METs sum to 39.
            Phone.WaitForText("Current: 39 METs");
            Phone.Tap("icon F0C7");
            // Saving is asynchronous, so the test waits until the day holds both rows, kept in the
            // order they were added.
            var day = GroupSchedule.WaitForDay(Today, rows => rows.Count == 2);
            Assert.Equal(new[] { 0x00, 0x40 }, day.Select(f => f.DeviceType));

            Phone.Tap("icon F060");
            Phone.WaitForText("Recumbent bike");
            Assert.Contains("Indoor bike", Phone.Screen);
        }

        [Fact]
        public void ReorderTheDayAndSave()
        {
            using var app = new TestApp();
            app.SignIn();
            // Two planned rows, device types 0x00 then 0x40, which the drag below swaps.
            GroupSchedule.Plan(Today, (0x00, 19.5), (0x40, 10));
            GroupSchedule.Open();
            Phone.WaitForText("Recumbent bike");
            Assert.True(Phone.Drag("Recumbent bike", "Indoor bike"));
            Phone.Tap("Save order");
            // Waits for the saved swap, with 0x40 first.
            var day = GroupSchedule.WaitForDay(Today, rows => rows[0].DeviceType == 0x40);
            Assert.Equal(new[] { 0x40, 0x00 }, day.Select(f => f.DeviceType));
            // The Save order button goes away once the order is saved.
            Phone.WaitFor(() => !Phone.Render().Contains("Save order"));
        }

        [Fact]
        public void DeleteAPlannedItemAndALoggedWorkout()
        {
            using var app = new TestApp();
            app.SignIn();
            GroupSchedule.Plan(Today, (0x00, 19.5));
            // A logged Rower workout half an hour into today, listed beside the planned item.
            Workouts.Upload(Workouts.Rows(Today.AddMinutes(30), 120, s => 100, machine: "Rower"));
            GroupSchedule.Open();
            Phone.WaitForText("Rower");
            Phone.Swipe("Indoor bike");
            Phone.Tap("icon F2ED");
            Phone.WaitFor(() => !Phone.Render().Contains("Indoor bike"));
            // Deleting the planned item empties the stored day while the logged workout still
            // shows.
            Assert.Empty(GroupSchedule.Day(Today));

            Phone.Swipe("Rower");
            Phone.Tap("icon F2ED");
            Phone.WaitForText("No schedules for this day");
            // The logged workout is gone from the server too: today's exercise log comes back as
            // an empty JSON array.
            Assert.Equal("[]", new Services.AppService().GetExerciseLogAysnc(1, "All", Today.ToString("yyyy-MM-dd")).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void OpenAPlannedItemsProgramAndALoggedWorkoutsDetail()
        {
            using var app = new TestApp();
            app.SignIn();
            GroupSchedule.Plan(Today, (0x00, 19.5));
            Workouts.Upload(Workouts.Rows(Today.AddMinutes(30), 120, s => 100, machine: "Rower"));
            GroupSchedule.Open();
            Phone.WaitForText("Indoor bike");
            Phone.Swipe("Indoor bike");
            Phone.Tap("icon F0AD");
            Phone.WaitForText("Target time: 05:00");
            Phone.Tap("▲");
            // ▲ adds 30 s, so 05:00 becomes 05:30, which is saved as 5 × 60 + 30 = 330 seconds.
            Phone.WaitForText("Target time: 05:30");
            Phone.Tap("icon F0C7");
            var day = GroupSchedule.WaitForDay(Today, rows => rows[0].TargetSeconds == "330");
            Assert.Equal("330", day.Single().TargetSeconds);
            // The saved program is a JSON array of 11 steps.
            Assert.Equal(11, Newtonsoft.Json.Linq.JArray.Parse(day.Single().Program).Count);

            Phone.Tap("icon F060");
            Phone.WaitForText("Rower");
            Phone.Swipe("Rower");
            Phone.Tap("icon F0AD");
            // A logged workout opens the log detail page rather than the program editor, and the
            // value of 100 given to its rows comes back as the average heart rate.
            Phone.WaitFor(() => Phone.TopPage is Views.ExerciseLogDetailPage, what: "the log detail");
            Phone.WaitForText("Avg HR: 100 bpm");
        }
    }
}
