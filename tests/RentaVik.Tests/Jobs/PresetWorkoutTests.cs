/*
 * Each test signs in, opens a workout's settings page for a simulated machine through
 * Presets.Settings, and sets values with Presets.Choose and Phone.PickTime. After tapping Start it
 * follows the run through ExercisePageViewModel.EPData and the simulated bike or heart-rate strap.
 * Results are read from the local App.Database for member RV000005 and from the server store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Models.Schedule;
using RentaVik.ViewModels;
using RentaVik.Views;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class PresetWorkoutTests
    {
        const string Bike = "T-SoX Bike", Rower = "RV Rower";

        /// <summary>
        /// Waits up to 20 for the exercise page, then reads its view model on the UI loop, as the
        /// other page reads here do.
        /// </summary>
        static ExercisePageViewModel Exercise()
        {
            Phone.WaitFor(() => Phone.TopPage is ExercisePage, 20, "the exercise page");
            return Phone.Loop.Invoke(() => (ExercisePageViewModel)Phone.TopPage.BindingContext);
        }

        /// <summary>Rows of the running test's stages (not warm-up) stored at this heart rate.</summary>
        static int StageRows(int heartRate) =>
            App.Database.GetAllLogSeqByMember("RV000005").SelectMany(App.Database.GetExerciseDatasAsync).Count(r => r.Status != "B" && r.Heartrate == heartRate);

        [Fact]
        public void IntervalDrivesTheBikeThroughItsLowAndHighPhases()
        {
            using var app = new TestApp();
            app.SignIn();
            var settings = Presets.Settings<SettingIntervalPageViewModel>("Interval training", Bike);
            Presets.Choose("High intensity level", "60%");
            Presets.Choose("Low intensity level", "20%");
            // The first two time pickers are set to 6 s; with 2 loops this gives 2 × (6 + 6) = 24
            // s, checked next.
            Phone.PickTime(1, TimeSpan.FromSeconds(6));
            Phone.PickTime(2, TimeSpan.FromSeconds(6));
            Presets.Choose("Loops", "2");
            Phone.WaitForText("24 s");
            Presets.Choose("Save", "Save as new record");
            Phone.WaitFor(() => App.Database.GetExParam_IntervalsAsync("RV000005", false).Count == 1, what: "the saved preset");

            Phone.Tap("Start");
            var exercise = Exercise();
            // The program the settings page built for the first schedule, stored as JSON: one step
            // every 6 s.
            var steps = JsonConvert.DeserializeObject<List<UtilityProgram>>(settings.Schedules[0].Program);
            Assert.Equal(new[] { 0, 6, 12, 18 }, steps.Select(s => s.Seconds));
            // The phases are waited for in order, each by the bike's resistance matching its
            // step's load together with the phase label.
            Phone.WaitFor(() => Peripherals.IndoorBike.Resistance == steps[0].Loads && exercise.EPData.PhaseText == "Low intensity", 20, "the low phase");
            Phone.WaitFor(() => Peripherals.IndoorBike.Resistance == steps[1].Loads && exercise.EPData.PhaseText == "High intensity", 20, "the high phase");
            Phone.WaitFor(() => Peripherals.IndoorBike.Resistance == steps[2].Loads && exercise.EPData.PhaseText == "Low intensity", 20, "the second low phase");
            Phone.WaitFor(() => Peripherals.IndoorBike.Resistance == steps[3].Loads && exercise.EPData.PhaseText == "High intensity", 20, "the second high phase");
            Assert.True(steps[1].Loads > steps[0].Loads);
            Phone.WaitFor(() => exercise.IsEnd, 20, "the summary");
            // After the run the list asked for with true also holds exactly one entry.
            Assert.Single(App.Database.GetExParam_IntervalsAsync("RV000005", true));
        }

        [Fact]
        public void ConstantPowerHoldsTheTargetAndEndsAfter30SecondsBelowTheCadence()
        {
            using var app = new TestApp();
            app.SignIn();
            Presets.Settings<SettingWattModePageViewModel>("Constant power", Bike);
            Presets.Choose("Target power", "120");
            Presets.Choose("Target RPM", "60");
            Presets.Choose("Total time", "5");
            Phone.WaitForText("00:05:00");

            Phone.Tap("Start");
            var exercise = Exercise();
            // Both the bike's target and the shown power must reach 120 before the slowdown
            // begins.
            Phone.WaitFor(() => Peripherals.IndoorBike.TargetPower == 120 && exercise.EPData.Watt == 120, 20, "the bike held at 120 W");
            var bike = Peripherals.IndoorBike;
            // A cadence of 10 is under the target RPM of 60; the end should follow about 30 s
            // later, and 25 to 45 s is allowed.
            bike.Pedal(10);
            var slow = DateTime.Now;
            Phone.WaitFor(() => exercise.IsEnd, 60, "the early end");
            Assert.InRange((DateTime.Now - slow).TotalSeconds, 25, 45);
            // The target power stays set through the early end.
            Assert.Equal(120, bike.TargetPower);
        }

        [Fact]
        public void ConstantPowerRefusesATreadmillWithoutAWattRangeOnTheDevicesPage()
        {
            using var app = new TestApp();
            app.SignIn();
            // Marked before the page opens, so only messages from this test count.
            var mark = ConsoleLog.Mark();
            // Play leaves the devices page on screen.
            Presets.Settings<DevicesPageViewModel>("Constant power", "RV Treadmill");
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("[Toast] This treadmill is not supported."), what: "the refusal");
            Assert.IsType<DevicesPage>(Phone.TopPage);
        }

        [Fact]
        public void FitnessTestAsksTheRpeEachStageAndRatesTheVo2MaxThenUploadsAsATest()
        {
            using var app = new TestApp();
            app.SignIn();
            // The strap reads 110 bpm from the start; stage rows are told apart by heart rate, so
            // the change to 150 marks the rows that follow.
            Peripherals.HeartRate.BeatsPerMinute = 110;
            Presets.Settings<SettingExerciseTestPageViewModel>("Fitness test", Bike, strap: true);
            Phone.PickTime(1, TimeSpan.FromSeconds(5));
            Phone.PickTime(2, TimeSpan.FromSeconds(5));
            Phone.WaitForText("610 s");

            Phone.Tap("Start");
            var exercise = Exercise();
            Phone.WaitFor(() => Phone.Elements().OfType<Dialogs.Views.RPEDialog>().Any(), 20, "the RPE question of stage 1");
            Assert.Equal("Test", exercise.EPData.PhaseText);
            Phone.WaitFor(() => StageRows(110) >= 2, 15, "stage rows at 110 bpm");
            Peripherals.HeartRate.BeatsPerMinute = 150;
            Phone.WaitFor(() => StageRows(150) >= 2, 15, "stage rows at 150 bpm");
            // Answering 20 on the RPE dialog leads to the cool-down.
            Phone.Tap("20");
            Phone.WaitFor(() => exercise.EPData.PhaseText == "Cool-down", 10, "the forced cool-down");
            Phone.WaitFor(() => Phone.Elements().OfType<Dialogs.Views.VO2MaxDialog>().Any(), 20, "the VO2max result");
            var result = Phone.Loop.Invoke(() => (Dialogs.ViewModels.VO2MaxDialogViewModel)Phone.Elements().OfType<Dialogs.Views.VO2MaxDialog>().First().BindingContext);
            Assert.True(result.VO2Max > 0);
            // The rating is one of six names and is also shown on screen.
            Assert.Contains(result.Performance, new[] { "Very Poor", "Poor", "Fair", "Good", "Excellent", "Superior" });
            Assert.Contains(result.Performance, Phone.Screen);
            Phone.Tap("Confirm");

            Phone.Tap("Upload");
            Phone.WaitForText("Uploaded.", 20);
            // Exactly one workout reached the server, and it is marked as a test.
            var test = Assert.Single(app.Server.Store.Workouts.Values);
            Assert.True(test.IsTest);
            // Its strength field holds four comma-separated values, and its first row's Moc
            // carries the VO2max that was shown.
            Assert.Equal(4, test.Strength.Split(',').Length);
            Assert.Equal(result.VO2Max, test.Rows[0].Moc);
        }

        [Fact]
        public void SavedAndRecentPresetsLoadRenameAndDelete()
        {
            using var app = new TestApp();
            app.SignIn();
            Presets.Settings<SettingIntervalPageViewModel>("Interval training", Bike);
            // Three loops, read back after loading as ExParam.Loop together with a total of 270.
            Presets.Choose("Loops", "3");
            Presets.Choose("Save", "Save as new record");
            Phone.WaitFor(() => App.Database.GetExParam_IntervalsAsync("RV000005", false).Count == 1, what: "the saved preset");
            Phone.Tap("Load parameters");
            Phone.WaitFor(() => Phone.TopPage is ExParameterPage, what: "the presets page");
            Phone.WaitForText("Interval training");
            // The list line uses a full-width colon.
            Assert.Contains("Loops：3", Phone.Screen);

            // The menu choice and the new title are queued before the icon tap that asks for them.
            Phone.Answers.Enqueue("Rename");
            Phone.Answers.Enqueue("Hill repeats");
            Phone.Tap("icon F141");
            Phone.WaitForText("Hill repeats");
            Assert.Equal("Hill repeats", App.Database.GetExParam_IntervalsAsync("RV000005", false)[0].Title);

            // Tapping the preset loads it into its settings page.
            Phone.Tap("Hill repeats");
            Phone.WaitFor(() => Phone.TopPage is SettingIntervalPage, what: "the preset in its settings page");
            var loaded = Phone.Loop.Invoke(() => (SettingIntervalPageViewModel)Phone.TopPage.BindingContext);
            Assert.Equal(3, loaded.ExParam.Loop);
            Assert.Equal(270, loaded.TotalTime);

            Phone.Tap("Load parameters");
            Phone.WaitFor(() => Phone.TopPage is ExParameterPage, what: "the presets page again");
            Phone.WaitForText("Hill repeats");
            // The same icon, answered with Delete record this time.
            Phone.Answers.Enqueue("Delete record");
            Phone.Tap("icon F141");
            Phone.WaitFor(() => !Phone.Screen.Contains("Hill repeats"), what: "the preset to go");
            Assert.Empty(App.Database.GetExParam_IntervalsAsync("RV000005", false));
        }
    }
}
