/*
 * Runs whole workouts against simulated machines and a heart-rate strap. It checks that live
 * values reach the exercise screen, that level and incline taps reach the machine, and what
 * becomes of the stored log when a workout ends. Workout.QuickStart returns the exercise whose
 * EPData the waits poll, and Workout.End stops it. Results are then checked in App.Database and in
 * the test server's logs; a signed-out run keeps no log.
 */
using System.Linq;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Views;
using Xamarin.Essentials;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class WorkoutTests
    {
        const string Bike = "T-SoX Bike", Treadmill = "RV Treadmill", VendorBike = "LanteVio Bike";

        static string Screen => Phone.Screen;

        [Fact]
        public void QuickStartShowsTheLiveDataOfTheBikesAndTheStrap()
        {
            using var app = new TestApp();
            app.SignIn();
            // The strap is set before the start, so the first rate shown is 125.
            Peripherals.HeartRate.BeatsPerMinute = 125;
            var exercise = Workout.QuickStart(Bike);
            // Both totals must have moved before the screen is compared, within a limit of 20.
            Phone.WaitFor(() => exercise.EPData.TotalMETs > 0 && exercise.EPData.TotalDistance > 5, 20, "METs and distance");

            var bike = Peripherals.IndoorBike;
            var screen = Screen;
            Assert.Contains("=== ExercisePage \"QuickStart\"", screen);
            Assert.Contains($"{bike.Speed:0.0} km/h", screen);
            Assert.Contains($"{(int)bike.Cadence} rpm", screen);
            Assert.Contains($"Level {bike.Resistance}", screen);
            // Power may differ from the bike's figure by one watt either way; the other values are
            // matched in the screen's own formats.
            Assert.InRange(exercise.EPData.Watt, bike.Power - 1, bike.Power + 1);
            Assert.Contains($"{exercise.EPData.Watt} W", screen);
            Assert.Contains("125 bpm", screen);
            // The elapsed line must start with 00 minutes, which holds only while the run is under
            // a minute.
            Assert.Matches(@"\n  00:\d\d\n", screen);
            Assert.Contains($"{exercise.EPData.TotalDistance} m", screen);
            Assert.Contains($"METs: {exercise.EPData.TotalMETs}", screen);
            Assert.Contains($"Calories: {exercise.EPData.TotalCalories} kcal", screen);

            // Changing the strap mid-run checks that the rate keeps updating after the first
            // reading.
            Peripherals.HeartRate.BeatsPerMinute = 140;
            Phone.WaitForText("140 bpm");
            Workout.End(exercise);
            Phone.Tap("icon F060");
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");

            // The vendor bike begins its workout on the app's own start (A0, Ready, A2) and reports live data.
            var ride = Workout.QuickStart(VendorBike, strap: false);
            Phone.WaitFor(() => ride.EPData.Speed > 0 && ride.EPData.Cadence > 0 && ride.EPData.Watt > 0, 20, "live data of the vendor bike");
            Assert.Contains($"{ride.EPData.Cadence} rpm", Screen);
            Assert.Contains($"{ride.EPData.Watt} W", Screen);
            Workout.End(ride);
            // After End the vendor machine must no longer report itself started.
            Assert.False(Peripherals.VendorMachine.Started);
        }

        [Fact]
        public void LevelAndInclineChangesReachTheMachineAndTheScreen()
        {
            using var app = new TestApp();
            var bike = Workout.QuickStart(Bike, strap: false);
            // The bike starts at level 0. Each F067 tap raises resistance by one and each F068 tap
            // lowers it, as read back from the simulated bike.
            Phone.WaitForText("Level 0");
            Phone.Tap("icon F067");
            Phone.Tap("icon F067");
            Phone.WaitFor(() => Peripherals.IndoorBike.Resistance == 2, what: "level 2 on the bike");
            Phone.Tap("icon F068");
            Phone.WaitFor(() => Peripherals.IndoorBike.Resistance == 1, what: "level 1 on the bike");
            Phone.WaitForText("Level 1");
            Workout.End(bike);
            Phone.Tap("icon F060");
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");

            var run = Workout.QuickStart(Treadmill, strap: false);
            Phone.WaitForText("0 %");
            Phone.Tap("icon F067");
            Phone.Tap("icon F067");
            Phone.WaitFor(() => Peripherals.Treadmill.Inclination == 2, what: "incline 2 on the treadmill");
            Phone.Tap("icon F068");
            Phone.WaitFor(() => Peripherals.Treadmill.Inclination == 1, what: "incline 1 on the treadmill");
            Phone.WaitForText("1 %");
            Phone.WaitForText("1.0 km/h");
            Workout.End(run);
        }

        [Fact]
        public void LevelChangesReachTheLanteVioBike()
        {
            using var app = new TestApp();
            var ride = Workout.QuickStart("LanteVio Bike", strap: false);
            // This bike starts at level 1, and its level is read back from the vendor machine's
            // Load.
            Phone.WaitForText("Level 1");
            Phone.Tap("icon F067");
            Phone.WaitFor(() => Peripherals.VendorMachine.Load == 2, what: "level 2 on the machine");
            Phone.WaitForText("Level 2");
            Phone.Tap("icon F068");
            Phone.WaitFor(() => Peripherals.VendorMachine.Load == 1, what: "level 1 on the machine");
            Workout.End(ride);
        }

        [Fact]
        public void FinishingUploadsTheWorkoutAndClearsItsLocalRows()
        {
            using var app = new TestApp();
            app.SignIn();
            var exercise = Workout.QuickStart(Bike);
            Phone.WaitFor(() => exercise.EPData.TotalDistance > 10, 20, "some distance");
            Workout.End(exercise);
            // The rows are read before the upload, which is expected to delete them; Single
            // requires exactly one log for this member.
            var seq = App.Database.GetAllLogSeqByMember("RV000005").Single();
            var rows = App.Database.GetExerciseDatasAsync(seq);
            Phone.WaitForText("Summary");
            Phone.Tap("Upload");
            Phone.WaitForText("Uploaded.", 20);

            var logs = Workout.ServerLogs(app);
            Assert.Equal(Bike, (string)Assert.Single(logs)["machineName"]);
            // The single server log must carry the largest elapsed seconds and the largest
            // distance among the local rows.
            Assert.Equal(rows.Max(r => r.Statusseconds), (int)logs[0]["statusSeconds"]);
            Assert.Equal(rows.Max(r => r.Distance), (int)logs[0]["distance"]);
            Assert.Empty(App.Database.GetAllLogSeqByMember("RV000005"));
        }

        [Fact]
        public void AWorkoutLeftPendingWhileTheServerIsDownIsUploadedFromHomeLater()
        {
            using var app = new TestApp();
            app.SignIn();
            var exercise = Workout.QuickStart(Bike);
            Phone.WaitFor(() => exercise.EPData.TotalDistance > 10, 20, "some distance");
            Workout.End(exercise);
            // With the server stopped the upload fails. The wait ends once the upload dialog has
            // closed and the exercise is Available again, and the log must still be kept locally.
            app.Server.StopAsync().GetAwaiter().GetResult();
            Phone.Tap("Upload");
            Phone.WaitFor(() => !Phone.Elements().OfType<Dialogs.Views.UploadExDialog>().Any() && exercise.Available, 20, "the failed upload");
            Assert.Contains("[Upload]", Screen);
            Phone.Tap("icon F060");
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");
            Assert.Single(App.Database.GetAllLogSeqByMember("RV000005"));

            // The restarted host is a new instance, stopped in finally so it shuts down even when
            // an assertion fails.
            var server = RentaVik.Server.ServerHost.RestartAsync(app.Server).GetAwaiter().GetResult();
            try
            {
                // The F0EE icon on home uploads the pending log and disappears once nothing is
                // left.
                Phone.Tap("icon F0EE");
                Phone.WaitFor(() => App.Database.GetAllLogSeqByMember("RV000005").Count == 0, 20, "the upload from home");
                Assert.Single(Workout.ServerLogs(app));
                Phone.WaitFor(() => !Screen.Contains("icon F0EE"), what: "the upload icon to go");
            }
            finally
            {
                server.StopAsync().GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void AModeShowsItsIntroGuideUntilItIsSkippedForGood()
        {
            using var app = new TestApp();
            app.SignIn();
            Phone.Tap("Interval training");
            Phone.WaitFor(() => Phone.TopPage is IntroPage, what: "the guide");
            Phone.WaitForText("1/2");
            // Remind me later answers the prompt raised by Skip and leaves IntroState at 0, so the
            // guide shows again next time.
            Phone.Answers.Enqueue("Remind me later");
            Phone.Tap("Skip");
            Phone.WaitFor(() => Phone.TopPage is DevicesPage, what: "the devices page");
            Assert.Equal(0, Preferences.Get("IntroState", 0));
            Phone.Back();
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");

            Phone.Tap("Interval training");
            Phone.WaitFor(() => Phone.TopPage is IntroPage, what: "the guide again");
            // Paging to 2/2 and tapping Done sets IntroState to 2, after which the mode opens
            // straight on the devices page.
            Phone.Tap("icon F178");
            Phone.WaitForText("2/2");
            Phone.Tap("Done");
            Phone.WaitFor(() => Phone.TopPage is DevicesPage, what: "the devices page");
            Assert.Equal(2, Preferences.Get("IntroState", 0));
            Phone.Back();
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");
            Phone.Tap("Interval training");
            Phone.WaitFor(() => Phone.TopPage is DevicesPage, what: "the devices page without the guide");
        }

        [Fact]
        public void SignedOutQuickStartRunsAndKeepsNothing()
        {
            using var app = new TestApp();
            var exercise = Workout.QuickStart(Bike);
            Phone.WaitFor(() => exercise.EPData.TotalDistance > 5, 20, "some distance");
            Assert.Contains("bpm", Screen);
            Workout.End(exercise);
            // Signed out, no Upload button appears and no log is kept, so GetLastestExLogSeq
            // returns -1.
            Assert.DoesNotContain("[Upload]", Screen);
            Assert.Equal(-1, App.Database.GetLastestExLogSeq());
        }
    }
}
