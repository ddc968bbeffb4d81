/*
 * Exercise-log scenarios. Workouts are uploaded as per-second rows built by Workouts.Rows, and the
 * log page is opened from the drawer. The tests check the cards, paging and filters, the detail
 * page's figures and charts, and the delete, upload and share actions. Cards counts the 'Actual
 * time: ' labels, one per card. Uploads run in the order the actions are passed to OpenLogs.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RentaVik.Host;
using RentaVik.Models.ExerciseLog;
using RentaVik.Views;
using Telerik.XamarinForms.Chart;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class ExerciseLogTests
    {
        /// <summary>
        /// Base time of every workout. Workout(day) adds whole days, so a higher day gives a newer
        /// card.
        /// </summary>
        static readonly DateTime Start = new DateTime(2026, 11, 1, 7, 0, 0);

        static int Cards() => Regex.Matches(Phone.Screen, "Actual time: ").Count;

        /// <summary>Signs in, uploads the workouts, then opens Home drawer -> Exercise log.</summary>
        static void OpenLogs(TestApp app, params Action[] uploads)
        {
            app.SignIn("member@rentavik.test", "Member1234");
            foreach (var upload in uploads)
            {
                upload();
            }
            Assert.True(Phone.Tap("icon F0C9"));
            Assert.True(Phone.Tap("Exercise log"));
            // The wait ends on either at least one card on the log page or the empty-list message,
            // so tests with no logs also get through.
            Phone.WaitFor(() => Phone.TopPage is ExerciseLogPage && Cards() > 0 || Phone.Screen.Contains("No exercise logs"), what: "the logs");
        }

        /// <summary>
        /// Each workout lasts the given seconds, and every row's heart rate is 100 + day; day 3,
        /// for example, gives 103 bpm.
        /// </summary>
        static Action Workout(int day, int seconds = 60) => () => Workouts.Upload(Workouts.Rows(Start.AddDays(day), seconds, s => 100 + day));

        /// <summary>
        /// Console text printed since offset from, read while holding the log's lock.
        /// </summary>
        static string Printed(int from) { lock (Phone.Log) return Phone.Log.ToString().Substring(from); }

        [Fact]
        public void BrowseLogsShowsTheUploadedWorkoutsAndScrollingLoadsTheNextPage()
        {
            using var app = new TestApp();
            // Day i lasts 60 + i seconds. The newest, day 24, lasts 84 s, shown as 01:24, with
            // heart rate 124.
            OpenLogs(app, Enumerable.Range(0, 25).Select(i => Workout(i, 60 + i)).ToArray());
            // The first page holds 20 cards, days 24 down to 5, so day 4 is absent until the
            // scroll loads the remaining five.
            Assert.Equal(20, Cards());
            var screen = Phone.Screen;
            Assert.Matches(@"2026-11-25 07:00:00\s+Indoor bike[\s\S]*?588 m\s+8 kcal\s+1.4 METs[\s\S]*?Target time: 01:24\s+Actual time: 01:24\s+Avg HR: 124 bpm\s+Max HR: 124 bpm", screen);
            Assert.DoesNotContain("2026-11-05 07:00:00", screen);

            Phone.Scroll();
            Phone.WaitFor(() => Cards() == 25, what: "the second page");
            screen = Phone.Screen;
            // After paging, the newest card appears only once, so the second page did not repeat
            // the first.
            Assert.Single(Regex.Matches(screen, "2026-11-25 07:00:00"));
            Assert.Contains("2026-11-01 07:00:00", screen);

            // Back from the fitness tests, the list starts again at the first page and pages on.
            Phone.Answers.Enqueue("Fitness test");
            Assert.True(Phone.Tap("icon F56C"));
            Phone.WaitForText("No exercise logs");
            Assert.True(Phone.Tap("icon F56C"));
            Phone.WaitFor(() => Cards() == 20, what: "the first page again");
            Phone.Scroll();
            Phone.WaitFor(() => Cards() == 25, what: "the second page again");
        }

        [Fact]
        public void FitnessTestLogsShowVo2MaxAndTheDetailRatesIt()
        {
            using var app = new TestApp();
            // An ordinary workout and a fitness test with VO2max 42.5 are uploaded. The test's
            // other two values appear on its card as resting HR 60 and as 55 beside icon F615.
            OpenLogs(app, Workout(0), () => Workouts.UploadTest(Workouts.Rows(Start.AddDays(1), 90, s => 90 + s), 42.5, 60, 55));
            // Only the ordinary workout is a card in the default list; the test appears under the
            // Fitness test filter.
            Assert.Equal(1, Cards());
            Phone.Answers.Enqueue("Fitness test");
            Assert.True(Phone.Tap("icon F56C"));
            Phone.WaitForText("VO2max: 42.5");
            var screen = Phone.Screen;
            Assert.Matches(@"2026-11-02 07:00:00\s+Fitness test\s+630 m\s+Resting HR: 60 bpm\s+VO2max: 42.5\s+icon F615\s+55\s+Target time: 01:30\s+Actual time: 01:30", screen);
            // The F428 icon, the one the upload test taps, is not on the fitness-test card.
            Assert.DoesNotContain("icon F428", screen);

            // A woman of 36: 42.5 is between the bands 37.5 and 45.8.
            Assert.True(Phone.Tap("Fitness test"));
            Phone.WaitForText("Excellent");
            Assert.IsType<ExerciseLogDetailPage>(Phone.TopPage);
            Phone.WaitFor(() => Phone.Elements().OfType<RadCartesianChart>().Any(c => c.StyleId == "hwChart"), what: "the test chart");
            var chart = TestApp.Find<RadCartesianChart>(c => c.StyleId == "hwChart");
            // The 90-second test gives 91 points: a leading 0, then one per second, where HR 90 +
            // s gives 91 and 92 first.
            Assert.Equal(91, chart.Series[5].ItemsSource.Cast<HWChartData>().Count());
            Assert.Equal(new[] { 0, 91, 92 }, chart.Series[5].ItemsSource.Cast<HWChartData>().Take(3).Select(d => d.HR));
        }

        [Fact]
        public void LogDetailShowsAveragesMaximaZoneTimesAndTheChart()
        {
            using var app = new TestApp();
            // Member Tsai: 36 years, resting HR 66, so the zones start at 90, 113, 137 and 166 bpm.
            int[] hr = { 80, 100, 125, 150, 175 };
            int[] seconds = { 10, 20, 30, 25, 15 };
            // The 100 rows are filled zone by zone: 10, 20, 30, 25 and 15 seconds at 80, 100, 125,
            // 150 and 175 bpm. Watt is ten times the power shown, 100 W for the first 50 rows and
            // 200 W after, and cadence cycles from 60 to 80.
            OpenLogs(app, () =>
            {
                var rows = Workouts.Rows(Start, 100, s => 0);
                int i = 0;
                for (int zone = 0; zone < 5; zone++)
                {
                    for (int k = 0; k < seconds[zone]; k++, i++)
                    {
                        rows[i].Heartrate = hr[zone];
                        rows[i].Watt = (i < 50 ? 100 : 200) * 10;
                        rows[i].RPM = 60 + i % 21;
                    }
                }
                Workouts.Upload(rows);
            }, () => Workouts.Upload(Workouts.Rows(Start.AddDays(1), 601, s => 120, machine: "Rower")));
            Assert.True(Phone.Tap("Indoor bike"));
            // Averages traced: power (50×100 + 50×200)/100 = 150 W; heart rate (800 + 2000 + 3750
            // + 3750 + 2625)/100 = 129.25, shown as 129.
            Phone.WaitForText("Avg power: 150 W");
            var screen = Phone.Screen;
            Assert.Contains("Max power: 200 W", screen);
            Assert.Contains("Avg HR: 129 bpm", screen);
            Assert.Contains("Max HR: 175 bpm", screen);
            Assert.Contains("Avg speed: 25 km/h", screen);
            Assert.Contains("Max cadence: 80 rpm", screen);

            var zones = TestApp.Find<RadCartesianChart>(c => c.Series.FirstOrDefault() is BarSeries);
            // The zone bars hold the seconds spent at each heart rate, in the order the rows were
            // filled.
            Assert.Equal(new double[] { 10, 20, 30, 25, 15 }, zones.Series[0].ItemsSource.Cast<CategoricalData>().Select(c => c.Value));
            var chart = TestApp.Find<RadCartesianChart>(c => c.StyleId == "hwChart");
            Assert.True(chart.IsVisible);
            Assert.Equal(new[] { 90, 23, 24, 29 }, chart.Series.Take(4).Select(s => (int)s.ItemsSource.Cast<CategoricalData>().Last().Value));
            var points = chart.Series[4].ItemsSource.Cast<HWChartData>().ToList();
            Assert.Equal(101, points.Count);
            // 101 points, one more than the rows, start with a 0 point. The watt values read back
            // as the shown power, 100 and then 200.
            Assert.Equal(new[] { 0, 100, 200 }, new[] { points[0], points[1], points[100] }.Select(p => p.Watt));

            // Over ten minutes the chart loads only when asked.
            Phone.Back();
            Assert.True(Phone.Tap("Rower"));
            Phone.WaitForText("Avg HR: 120 bpm");
            Assert.True(Phone.Tap("Load chart"));
            Phone.WaitFor(() => Phone.Elements().OfType<RadCartesianChart>().Any(c => c.StyleId == "hwChart"), what: "the loaded chart");
            // 601 rows plus the leading point make 602.
            Assert.Equal(602, TestApp.Find<RadCartesianChart>(c => c.StyleId == "hwChart").Series[5].ItemsSource.Cast<HWChartData>().Count());
        }

        [Fact]
        public void DeleteLogAfterConfirmRemovesTheCardAndTheLastOneLeavesNoLogs()
        {
            using var app = new TestApp();
            OpenLogs(app, Workout(0), Workout(1));
            // Cancel keeps both cards. The next tap has no queued answer, and the card count is
            // then expected to drop.
            Phone.Answers.Enqueue("Cancel");
            Assert.True(Phone.Tap("icon F00D"));
            Phone.WaitFor(() => { lock (Phone.Log) return Phone.Log.ToString().Contains("Delete this exercise log? [Confirm/Cancel] -> Cancel"); });
            Assert.Equal(2, Cards());

            Assert.True(Phone.Tap("icon F00D"));
            Phone.WaitFor(() => Cards() == 1, what: "one card");
            // The day-0 card remains, so the tap reached the newest card's delete icon.
            Assert.Contains("2026-11-01 07:00:00", Phone.Screen);
            Assert.True(Phone.Tap("icon F00D"));
            Phone.WaitForText("No exercise logs");
            Assert.Equal(0, Cards());
        }

        [Fact]
        public void UploadToTheActivityServiceLinksOnceThenReportsTheDuplicate()
        {
            using var app = new TestApp();
            OpenLogs(app, Workout(0));
            int from = Phone.Log.Length;
            Assert.True(Phone.Tap("icon F428"));
            Phone.WaitFor(() => Printed(from).Contains("[Toast] Uploaded."), what: "the upload");
            // The first upload stores a Strava expiry time, which must be non-zero afterwards. A
            // second upload of the same workout gets the duplicate message.
            Assert.NotEqual(0, Xamarin.Essentials.Preferences.Get("Strava_ExpireTime", 0L));

            from = Phone.Log.Length;
            Assert.True(Phone.Tap("icon F428"));
            Phone.WaitFor(() => Printed(from).Contains("[Toast] This workout has already been uploaded."), what: "the duplicate");
        }

        [Fact]
        public void ShareLogHandsTheLinkToTheSystemShare()
        {
            using var app = new TestApp();
            OpenLogs(app, Workout(0));
            int from = Phone.Log.Length;
            Assert.True(Phone.Tap("icon F1E0"));
            // The share request prints its title and link to the console, and that line is what
            // the wait looks for.
            Phone.WaitFor(() => Printed(from).Contains("[Share] Share workout https://fitlink.example/"), what: "the share");
        }
    }
}
