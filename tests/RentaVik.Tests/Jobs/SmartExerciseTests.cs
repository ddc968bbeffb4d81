/*
 * Drives the smart-exercise schedule through the simulated phone and checks each screen action
 * against both the rendered page and the local database. Each test builds its own TestApp, opens
 * the schedule page and adds machine items, then taps, swipes and drags controls, polling with
 * Phone.WaitFor until the saved state catches up. The two Item helpers read the current member's
 * items straight from App.Database, so they see only what has been saved.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using RentaVik.Models.Schedule;
using RentaVik.Views;
using Xamarin.Forms;
using RentaVik.Host;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class SmartExerciseTests
    {
        [Fact]
        public void MachinesAreAddedToTodaysScheduleRemovedAndCleared()
        {
            using var app = new TestApp();
            var page = SmartExercise.Open(app);
            Assert.Contains("No schedules for this day", Phone.Screen);
            SmartExercise.Add(SmartExercise.Treadmill);
            SmartExercise.Add(SmartExercise.Bike);
            // page is reassigned inside the call, so the later waits poll the page instance that
            // shows both items.
            Assert.Equal(new[] { SmartExercise.Treadmill, SmartExercise.Bike }, SmartExercise.Items(page = SmartExercise.Page()));

            // Swiping the bike's card comes before the icon tap, and the checks below show that
            // this pair removes only the bike, from the list and from the database.
            Phone.Swipe(SmartExercise.Bike);
            Phone.Tap("icon F2ED");
            Phone.WaitFor(() => SmartExercise.Items(page).Length == 1, what: "the bike's card to go");
            Assert.Equal(new[] { SmartExercise.Treadmill }, App.Database.GetScheduleItemsAsync(App.Database.GetMemberAsync().MemberID).Select(x => x.Machine));

            // This icon clears every item, on screen and in the database; the Add afterwards
            // checks that an emptied schedule still takes new items.
            Phone.Tap("icon F273");
            Phone.WaitFor(() => SmartExercise.Items(page).Length == 0, what: "the list to clear");
            Assert.Empty(App.Database.GetScheduleItemsAsync(App.Database.GetMemberAsync().MemberID));

            SmartExercise.Add(SmartExercise.Bike);
            Assert.Equal(new[] { SmartExercise.Bike }, SmartExercise.Items(SmartExercise.Page()));
        }
    
        [Fact]
        public void AnItemsDurationAndStepsAreEditedAndSavedAndATemplateIsApplied()
        {
            using var app = new TestApp();
            SmartExercise.Open(app);
            SmartExercise.Add(SmartExercise.Bike);
            SmartExercise.Edit(SmartExercise.Bike);
            // One ▲ tap lengthens the item by 30 seconds, as the 5:30 shown and the 330 saved
            // confirm.
            Phone.Tap("▲");
            Phone.WaitForText("5:30");
            // The last step's level slider is dragged to 20.
            var slider = TestApp.Find<Slider>(s => s.BindingContext is ScheduleDetailItem d && d.Seconds == 300);
            // The value is set on the UI loop between drag-started and drag-completed calls, so it
            // is applied the way a user's drag would be.
            Phone.Loop.Invoke(() =>
            {
                ((ISliderController)slider).SendDragStarted();
                slider.Value = 20;
                ((ISliderController)slider).SendDragCompleted();
            });
            Phone.Tap("icon F0C7");
            Phone.WaitFor(() => Item().TargetSeconds == 330, what: "the saved item");
            // The saved Program is a JSON array with steps at 0 and 300 seconds. The dragged level
            // is stored as loads on the second step, and hand-edited steps mark Value1 as Custom.
            var steps = JArray.Parse(Item().Program);
            Assert.Equal(new[] { 0, 300 }, steps.Select(x => (int)x["seconds"]));
            Assert.Equal(20, (int)steps[1]["loads"]);
            Assert.Equal("Custom", Item().Value1);

            Phone.Tap("Templates");
            Phone.WaitFor(() => Phone.TopPage is ScheduleTemplatePage, what: "the templates");
            Phone.WaitForText("Hills");
            Assert.Contains("Intervals", Phone.Screen);
            Assert.Contains(".svg", Phone.Screen);
            // Applying Hills replaces the edited steps: once saved, TemplateID is 1, the steps
            // start at 0, 30 and 60 seconds and the target goes back to 300.
            Phone.Tap("Hills");
            Phone.WaitFor(() => Phone.TopPage is ScheduleDetailPage, what: "the detail page again");
            Phone.WaitForText("5:00");
            Phone.Tap("icon F0C7");
            Phone.WaitFor(() => Item().TemplateID == 1, what: "the template saved");
            Assert.Equal(new[] { 0, 30, 60 }, JArray.Parse(Item().Program).Select(x => (int)x["seconds"]));
            Assert.Equal(300, Item().TargetSeconds);
        }

        /// <summary>
        /// Single throws unless exactly one item exists, so this helper fits only tests that add
        /// one machine.
        /// </summary>
        static ScheduleItem Item() => App.Database.GetScheduleItemsAsync(App.Database.GetMemberAsync().MemberID).Single();
    
        [Fact]
        public void RestingHeartRateIsMeasuredFromTheStrapForThreeMinutesAndUploaded()
        {
            using var app = new TestApp();
            SmartExercise.Open(app);
            Phone.Tap("icon F21E");
            Phone.WaitForText(Workout.Strap);
            Phone.Tap(Workout.Strap);
            Phone.WaitFor(() => SmartExercise.Page().HeartRate == 72, 20, "the strap's heart rate");

            Phone.Tap("Resting heart rate");
            Phone.WaitFor(() => Phone.TopPage is HrRestMeasurePage, what: "the measuring page");
            Phone.WaitForText("72");
            Phone.Tap("Start");
            // The limit of 200 covers the three-minute measurement, after which the Upload button
            // is rendered.
            Phone.WaitFor(() => Phone.Render().Contains("[Upload]"), 200, "the three minutes");
            Phone.Tap("Upload");
            var page = SmartExercise.Page();

            // The measured rate must reach the server profile, the local member record and the
            // schedule page, whose property is read on the UI loop.
            Assert.Equal(72, app.Server.Store.Find("member@rentavik.test").Profile.HrRest);
            Assert.Equal(72, App.Database.GetMemberAsync().HrRest);
            Phone.WaitFor(() => Phone.Loop.Invoke(() => page.HrRest) == 72, what: "the resting rate on the schedule page");
        }
    
        [Fact]
        public void PlayRunsTheMachinesOneAfterAnotherEachUnderItsOwnLogNumber()
        {
            using var app = new TestApp();
            SmartExercise.Open(app);
            SmartExercise.Add(SmartExercise.Bike);
            SmartExercise.Add(SmartExercise.Treadmill);
            foreach (var machine in new[] { SmartExercise.Bike, SmartExercise.Treadmill })
            {
                // Each item is shortened to its shortest, 30 seconds.
                SmartExercise.Edit(machine);
                // At 30 seconds per tap, nine ▼ taps take 5:00 down to 0:30, the shortest
                // duration.
                for (int i = 0; i < 9; i++)
                {
                    Phone.Tap("▼");
                }
                Phone.WaitForText("0:30");
                Phone.Tap("icon F0C7");
                Phone.WaitFor(() => Item(machine).TargetSeconds == 30, what: "the saved item");
                Phone.Tap("icon F060");
                SmartExercise.Page();
            }

            Phone.Tap("icon F04B");
            Phone.WaitFor(() => Phone.TopPage is ExercisePage, what: "the exercise page");
            // The bike's item leaves the schedule while the treadmill's is still on it, so the
            // items play in list order, one at a time.
            Phone.WaitFor(() => !Item(SmartExercise.Bike).OnSchedule, 60, "the bike's item done");
            Assert.True(Item(SmartExercise.Treadmill).OnSchedule);
            Phone.WaitForText("Next", 10);
            Phone.WaitFor(() => !Item(SmartExercise.Treadmill).OnSchedule, 90, "the treadmill's item done");

            // Two logs, each holding one machine name in play order, show that each item was
            // recorded under its own log number.
            var rows = App.Database.GetAllLogSeqByMember(App.Database.GetMemberAsync().MemberID).Select(seq => App.Database.GetExerciseDatasAsync(seq)).ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { SmartExercise.Bike, SmartExercise.Treadmill }, rows.Select(r => r.Select(x => x.MachineName).Distinct().Single()));
            Assert.Equal("#808080", Item(SmartExercise.Bike).BannerColor);
        }

        /// <summary>
        /// Picks one machine's item; Single throws if that machine has no item or more than one.
        /// </summary>
        static ScheduleItem Item(string machine) => App.Database.GetScheduleItemsAsync(App.Database.GetMemberAsync().MemberID).Single(x => x.Machine == machine);
    }
}
