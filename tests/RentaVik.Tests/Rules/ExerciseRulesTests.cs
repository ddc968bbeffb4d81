/*
 * Runs quick-start workouts on simulated machines and a simulated heart-rate strap, and checks the
 * values the exercise page derives from them. It covers rower and cross-trainer units, METs and
 * calories by heart-rate zone, and how a treadmill workout ends. Every check polls, because
 * readings reach the page over time. Each test starts its own TestApp and ends its workout.
 */
using System;
using System.Linq;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Views;
using Xunit;

namespace RentaVik.Tests.Rules
{
    /// <summary>The rules the live workout values rest on, seen on the exercise page.</summary>
    public class ExerciseRulesTests
    {
        [Fact]
        public void RowerAndCrossTrainerDataAreReadInTheirFtmsUnits()
        {
            using var app = new TestApp();
            var rowing = Workout.QuickStart("RV Rower", strap: false);
            Phone.WaitFor(() => rowing.EPData.StrokeCount >= 2 && rowing.EPData.TotalDistance > 0, 20, "strokes and distance");
            var rower = Peripherals.Rower;
            Phone.WaitForText("24 spm");
            Assert.Contains($"Strokes {rowing.EPData.StrokeCount}", Phone.Screen);
            // The page's count may trail the simulator's fractional total: 5.6 strokes allows 4 to
            // 6.
            Assert.InRange(rowing.EPData.StrokeCount, (int)rower.Strokes - 1, (int)Math.Round(rower.Strokes));
            // Distance is the rower's own total, not speed times time.
            Assert.InRange(rowing.EPData.TotalDistance, (int)rower.Distance - 8, (int)rower.Distance);
            // Pace is seconds per 500 m from speed in km/h. For example, 9 km/h is 2.5 m/s, which
            // gives 200 s.
            Assert.Equal((int)Math.Round(500 / (rower.Speed / 3.6)), rowing.EPData.Pace);
            Assert.DoesNotContain("km/h", Phone.Screen);
            Workout.End(rowing);
            Phone.Tap("icon F060");
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");

            var training = Workout.QuickStart("RV Cross Trainer", strap: false);
            Phone.WaitForText("9.0 km/h");
            Phone.Tap("icon F067");
            // After the tap the machine reports level 1, and the shown watt must match the
            // machine's power at that level.
            Phone.WaitFor(() => Peripherals.CrossTrainer.Resistance == 1, what: "level 1 on the cross trainer");
            Phone.WaitFor(() => training.EPData.Watt == (int)Peripherals.CrossTrainer.Power && Phone.Screen.Contains("Level 1"), what: "power at level 1");
            Workout.End(training);
        }

        [Fact]
        public void MetsAndCaloriesCountOnlyInTheTrainingZonesWhileEveryZoneCountsItsSeconds()
        {
            using var app = new TestApp();
            app.SignIn();
            // The member: resting 66 bpm, maximum 220 - age, MoC 35, 55 kg.
            var rest = 66;
            var max = Xamarin.Essentials.Preferences.Get("HrMax", 0);
            // Puts the heart rate halfway into the reserve. With a maximum of 190 this is 66 + 124
            // / 2 = 128, which falls in zone 2.
            Peripherals.HeartRate.BeatsPerMinute = rest + (max - rest) / 2;
            var exercise = Workout.QuickStart("T-SoX Bike");
            Phone.WaitFor(() => Zone(exercise, 2) >= 3, 20, "three seconds in the medium zone");
            var hrr = (double)(Peripherals.HeartRate.BeatsPerMinute - rest) / (max - rest);
            // Each second in the zone adds 35 × reserve fraction / 60 / 3.5 METs. At a fraction of
            // 0.5 that is about 0.083. The range below allows for the per-second value being
            // rounded to two places.
            var mets = 35 * hrr / 60 / 3.5;
            Assert.InRange(exercise.EPData.TotalMETs, Zone(exercise, 2) * (Math.Round(mets, 2) - 0.01), Zone(exercise, 2) * (mets + 0.01));
            // Calories per zone second are checked as that second's METs × 3.5 × 55 kg / 200,
            // compared to one decimal.
            Assert.Equal(Math.Round(exercise.EPData.TotalMETs / Zone(exercise, 2) * 3.5 * 55 / 200, 1), Math.Round(exercise.EPData.TotalCalories / Zone(exercise, 2), 1));

            Peripherals.HeartRate.BeatsPerMinute = max;
            Phone.WaitFor(() => Zone(exercise, 4) >= 2, 20, "two seconds in the danger zone");
            var danger = exercise.EPData.TotalMETs;
            Peripherals.HeartRate.BeatsPerMinute = rest + 5;
            Phone.WaitFor(() => Zone(exercise, 0) >= 2, 20, "two seconds in the warm-up zone");
            // Warm-up seconds add no METs, although zone 0 goes on counting its own seconds.
            Assert.Equal(danger, exercise.EPData.TotalMETs);
            // The heart rate is set directly from medium to maximum and then to rest + 5, so zones
            // 1 and 3 are never entered.
            Assert.Equal(0, Zone(exercise, 1) + Zone(exercise, 3));
            Assert.Contains($"Warm-up\n  {Zone(exercise, 0)} s", Phone.Screen);
            Workout.End(exercise);
        }

        /// <summary>
        /// Zone counts are read on the UI loop.
        /// </summary>
        static int Zone(ViewModels.ExercisePageViewModel exercise, int zone) => Phone.Loop.Invoke(() => exercise.HRZoneData[zone].Value);

        [Fact]
        public void ATreadmillWorkoutEndsWhenTheBeltStopsNotFromTheFinishButton()
        {
            using var app = new TestApp();
            app.SignIn();
            var run = Workout.QuickStart("RV Treadmill", strap: false);
            Phone.WaitForText("1.0 km/h");
            Peripherals.Treadmill.Belt(5.4);
            Phone.WaitForText("5.4 km/h");
            // On a treadmill the finish button does not end the workout: the clock is still seen
            // moving afterwards.
            Phone.Tap("Finish workout");
            var time = run.EPData.TotalTime;
            Phone.WaitFor(() => run.EPData.TotalTime != time, what: "the clock running on");
            Assert.False(run.IsEnd);

            // Stopping the belt is what brings up the summary.
            Peripherals.Treadmill.Belt(0);
            Phone.WaitFor(() => run.IsEnd, 10, "the summary");
            Phone.WaitForText("Summary");
            Assert.Contains("0.0 km/h", Phone.Screen);
            // Speeds are kept in tenths of a km/h.
            Assert.Contains(App.Database.GetExerciseDatasAsync(App.Database.GetAllLogSeqByMember("RV000005").Single()), r => r.Speed == 54);
        }
    }
}
