/*
 * Tests preset-workout rules: database calculations over ExerciseData rows, and two runs through
 * the preset settings pages. The calculations are VO2max from fitness-test stage samples and
 * interval watts from rated samples. The runs check how many recent interval presets are kept, and
 * that a fitness test without a heart-rate rise is discarded.
 */
using System;
using System.Linq;
using RentaVik.Host;
using RentaVik.Models.Exercise;
using RentaVik.Models.ExParam;
using RentaVik.ViewModels;
using RentaVik.Views;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class PresetWorkoutTests
    {
        /// <summary>
        /// Inserts one sample for member RV000005 at the current time. Status holds the stage ("1"
        /// to "4") or another mark such as "B" or "E".
        /// </summary>
        static void Row(int logSeq, int heartRate, int watt, string status, int rpe = 6) =>
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = logSeq, MemberID = "RV000005", LogTime = DateTime.Now, Heartrate = heartRate, Watt = watt, Status = status, RPE = rpe }).Wait();

        [Fact]
        public void Vo2MaxTakesTheStageSamplesNearest110And150AndIsZeroWithoutStageSamples()
        {
            using var app = new TestApp();
            // Log 7 has two stage samples plus two rows outside the stages.
            Row(7, 112, 1000, "1");
            Row(7, 149, 1500, "2");
            Row(7, 150, 3000, "E");
            Row(7, 110, 9000, "B");
            Row(8, 150, 1500, "B");
            Row(8, 110, 1000, "E");

            // 43 + (43 / 31) / (149 / 112) * (190 - 149)
            Assert.Equal(85.7, App.Database.CountVO2Max(7, 190, 75));
            // Log 8 has only "B" and "E" rows, so no stage sample is left and the result is 0.
            Assert.Equal(0, App.Database.CountVO2Max(8, 190, 75));
        }

        [Fact]
        public void IntervalWattsTakeRatedSamplesNearTheReserveMarksAndRiseBy2AtLeast()
        {
            using var app = new TestApp();
            Row(7, 84, 800, "1");
            Row(7, 108, 700, "2");
            // This sample's heart rate of 108 matches, but its RPE of 0 keeps it out.
            Row(7, 108, 5000, "2", rpe: 0);
            Row(7, 132, 1200, "3");
            Row(7, 162, 1500, "4");

            // The second chosen sample, 700, is not above 800, so it becomes 800 + 2. The 5000
            // sample is skipped.
            Assert.Equal("800,802,1200,1500", App.Database.CountIntervalWatt(7, 180, 60));
        }

        [Fact]
        public void StartingKeepsTheTenNewestRecentPresets()
        {
            using var app = new TestApp();
            app.SignIn();
            // Ten history presets already exist before a new one is started.
            for (int i = 0; i < 10; i++)
            {
                App.Database.InsertExParam_IntervalAsync(new ExParam_Interval { MemberID = "RV000005", IsHistory = true, Title = $"run {i}" }).Wait();
            }
            Presets.Settings<SettingIntervalPageViewModel>("Interval training", "T-SoX Bike");
            Phone.Tap("Start");
            Phone.WaitFor(() => Phone.TopPage is ExercisePage, 20, "the exercise page");

            var recent = App.Database.GetExParam_IntervalsAsync("RV000005", true);
            Assert.Equal(10, recent.Count);
            // Starting a new one drops the oldest, "run 0", so the count stays at ten.
            Assert.DoesNotContain(recent, p => p.Title == "run 0");
            Assert.Contains(recent, p => p.Title == "run 1");
            // No preset is kept outside the history.
            Assert.Empty(App.Database.GetExParam_IntervalsAsync("RV000005", false));
            var exercise = Phone.Loop.Invoke(() => (ExercisePageViewModel)Phone.TopPage.BindingContext);
            Phone.WaitForText("Finish workout", 20);
            Phone.Tap("Finish workout");
            Phone.WaitFor(() => exercise.IsEnd, 20, "the summary");
        }

        [Fact]
        public void AFitnessTestWithoutAHeartRateRiseKeepsNoData()
        {
            using var app = new TestApp();
            app.SignIn();
            // The strap stays at 150 bpm for the whole test, so the heart rate never rises between
            // stages.
            Host.Peripherals.Peripherals.HeartRate.BeatsPerMinute = 150;
            Presets.Settings<SettingExerciseTestPageViewModel>("Fitness test", "T-SoX Bike", strap: true);
            // Both stages are set to 3 seconds.
            Phone.PickTime(1, TimeSpan.FromSeconds(3));
            Phone.PickTime(2, TimeSpan.FromSeconds(3));
            Phone.Tap("Start");
            Phone.WaitFor(() => Phone.Elements().OfType<Dialogs.Views.RPEDialog>().Any(), 20, "the RPE question of stage 1");
            Phone.Tap("20");
            Phone.WaitForText("Not enough data", 20);
            // All rows the test logged are deleted, and no VO2max dialog is shown.
            Phone.WaitFor(() => App.Database.GetAllLogSeqByMember("RV000005").Count == 0, what: "the test's rows to go");
            Assert.DoesNotContain(Phone.Elements(), e => e is Dialogs.Views.VO2MaxDialog);
        }
    }
}
