/*
 * Adds the bike to the smart exercise schedule, drags two sliders on its detail page and saves. It
 * then checks the stored program, which holds only the points where the load changes. Last, it
 * reopens the page and checks that the program is read back as rows every 30 seconds, with METs
 * per row that add up to the item's total.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using RentaVik.Host;
using RentaVik.Models.Schedule;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class ScheduleRulesTests
    {
        /// <summary>
        /// Single throws unless the member has exactly one schedule item, so the test depends on
        /// adding only the bike.
        /// </summary>
        static ScheduleItem Item() => App.Database.GetScheduleItemsAsync(App.Database.GetMemberAsync().MemberID).Single();

        static void Drag(int seconds, int value)
        {
            // The slider is the one bound to the row at this many seconds.
            var slider = TestApp.Find<Slider>(s => s.BindingContext is ScheduleDetailItem d && d.Seconds == seconds);
            Phone.Loop.Invoke(() =>
            {
                ((ISliderController)slider).SendDragStarted();
                // The value is set between the drag-started and drag-completed events, as a finger
                // drag would raise them.
                slider.Value = value;
                ((ISliderController)slider).SendDragCompleted();
            });
        }

        [Fact]
        public void StepsAreStoredAsChangePointsReadBackEveryThirtySecondsAndTheirMetsAddUp()
        {
            using var app = new TestApp();
            SmartExercise.Open(app);
            SmartExercise.Add(SmartExercise.Bike);
            var machine = App.Database.GetMachineModelsAsync().Single(m => m.MachineName == SmartExercise.Bike);
            // Load is a comma-separated list of load bands; the test uses indexes 0 and 2, so it
            // needs at least three bands.
            var bands = machine.Load.Split(',').Select(int.Parse).ToArray();
            SmartExercise.Edit(SmartExercise.Bike);
            // A drag sets its step and every later one: a low first minute, then the top band from 60 s.
            Drag(0, bands[0]);
            Drag(60, bands[2]);
            Phone.Tap("icon F0C7");
            // Waits, because the save reaches the database only after the tap.
            Phone.WaitFor(() => JArray.Parse(Item().Program).Count == 2, what: "the saved steps");
            var steps = JArray.Parse(Item().Program);
            Assert.Equal(new[] { (0, bands[0]), (60, bands[2]) }, steps.Select(x => ((int)x["seconds"], (int)x["loads"])));

            Phone.Tap("icon F060");
            SmartExercise.Page();
            SmartExercise.Edit(SmartExercise.Bike);
            var detail = Phone.Loop.Invoke(() => (ScheduleDetailPageViewModel)Phone.TopPage.BindingContext);
            var rows = Phone.Loop.Invoke(() => detail.ScheduleDetailList.Select(r => (r.Seconds, r.Value1, r.METs)).ToList());
            // Ten rows at 0, 30, …, 270 seconds.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 30), rows.Select(r => r.Seconds));
            // Worked case: the rows at 0 and 30 keep bands[0], and the eight rows from 60 to 270
            // take bands[2].
            Assert.Equal(new[] { bands[0], bands[0] }.Concat(Enumerable.Repeat(bands[2], 8)), rows.Select(r => r.Value1));
            // The top band is worth the most per step, and the item's METs are the steps' sum.
            Assert.True(rows[9].METs > rows[0].METs);
            // The row sum is rounded to one decimal before it is compared with the item's METs.
            Assert.Equal(Math.Round(rows.Sum(r => r.METs), 1), Phone.Loop.Invoke(() => detail.ScheduleItem.METs));
        }
    }
}
