using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Navigation;
using RentaVik.Host;
using RentaVik.Models.ExerciseLog;
using RentaVik.Models.Member;
using RentaVik.Services;
using RentaVik.ViewModels;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class ExerciseLogDetailTests
    {
        /// <summary>The rating of a fitness test's VO2max for the member in the database.</summary>
        static string Rating(double vo2Max) => Phone.Loop.Invoke(() =>
        {
            var vm = new ExerciseLogDetailPageViewModel(null, new AppService());
            vm.Initialize(new NavigationParameters { { "SelectedItem", new ExerciseLogItem { IsExerciseTest = true, VO2Max = vo2Max, LogSeq = 1 } } });
            return vm.Performance;
        });

        [Fact]
        public void Vo2MaxIsRatedByTheBandsOfTheMembersAgeAndGender()
        {
            using var app = new TestApp();
            // A woman of 25: bands 28.6, 34.6, 40.6, 46.5, 56.0; a value on a bound belongs to the band above it.
            App.Database.InsertMemberDataAsync(new Member { MemberID = "RV000005", Birth = DateTime.Today.AddYears(-25).AddDays(-1), Gender = 0 }).Wait();
            Assert.Equal("Very Poor", Rating(28.5));
            Assert.Equal("Fair", Rating(34.6));
            Assert.Equal("Good", Rating(46.4));
            Assert.Equal("Superior", Rating(56.0));

            // A man of 45: bands 30.5, 35.7, 40.3, 46.7, 55.6.
            var member = App.Database.GetMemberAsync();
            member.Birth = DateTime.Today.AddYears(-45).AddDays(-1);
            member.Gender = 1;
            App.Database.UpdateMemberDatasAsync(member).Wait();
            Assert.Equal("Excellent", Rating(46.7));
            Assert.Equal("Poor", Rating(34.6));
        }

        [Fact]
        public void ChartsStackZoneBandsAndFitTheSamplesToTheTargetTime()
        {
            var vm = new ExerciseLogDetailPageViewModel(null, null);
            var time = vm.AddHRTimeData(new HeartRateTimeModel { bottom = 1, low = 2, medium = 3, high = 4, danger = 5 });
            Assert.Equal(new double[] { 1, 2, 3, 4, 5 }, time.Select(c => c.Value));

            // Bands are thicknesses over seconds 0..target, so stacked they reach each threshold.
            vm.AddHRZoneData(3, new HeartRateZoneModel { bottom = 100, low = 120, medium = 140, high = 170 });
            Assert.Equal(4, vm.HRZoneBottom.Count);
            Assert.Equal(new double[] { 100, 20, 20, 30 }, new[] { vm.HRZoneBottom, vm.HRZonwLow, vm.HRZoneMedium, vm.HRZoneHigh }.Select(z => z[3].Value));

            // Missing seconds are padded with zeros, the axis grows to the highest watt.
            var detail = new ExerciseLogDetailItem
            {
                Workout = new WorkoutModel { TargetSeconds = 4 },
                Detail = new ObservableCollection<HWChartData> { new HWChartData { Time = 1, HR = 90, Watt = 250 }, new HWChartData { Time = 2, HR = 95, Watt = 150 } }
            };
            vm.AddChartData(detail);
            Assert.Equal(new[] { "0", "1", "2", "3", "4" }, vm.ChartDatas.Select(d => d.Time.ToString()));
            Assert.Equal(new[] { 0, 90, 95, 0, 0 }, vm.ChartDatas.Select(d => d.HR));
            Assert.Equal(250, vm.YAxisMaximum);

            // Samples past the target time are dropped; fitness-test watts arrive x10.
            vm.HeadData = new ExerciseLogItem { TargetSeconds = 1 };
            vm.AddChartData(new ObservableCollection<ExerciseTestData> { new ExerciseTestData { Time = 1, HR = 100, Watt = 3000 }, new ExerciseTestData { Time = 2, HR = 101, Watt = 3100 } });
            Assert.Equal(new[] { 0, 300 }, vm.ChartDatas.Select(d => d.Watt));
            Assert.Equal(300, vm.YAxisMaximum);
        }
    }
}
