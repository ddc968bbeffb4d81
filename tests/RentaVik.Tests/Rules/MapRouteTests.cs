/*
 * Gives the map page view model a bike's load and watt ranges and checks the level or target watt
 * it sets for each slope grade and difficulty. It also checks the grade text the page shows.
 */
using Prism.Ioc;
using RentaVik.Host;
using RentaVik.Models.Machine;
using RentaVik.ViewModels;
using Xunit;

namespace RentaVik.Tests.Rules
{
    /// <summary>The load the map mode sets for a segment's slope grade and the difficulty.</summary>
    public class MapRouteTests
    {
        [Fact]
        public void EachPercentUphillAddsTheDifficultyInMachineStepsOverTheMinimumUpToTheMaximum()
        {
            using var app = new TestApp();
            var bike = new MachineModel { MinLoad = 1, MaxLoad = 32, MIncreLoad = 1, MinWatt = 25, MaxWatt = 400, MIncreWatt = 5 };
            // (watt mode, grade %, difficulty, the load set)
            var cases = new[] { (false, -6.0, 3, 1), (false, 4.0, 3, 13), (false, 12.0, 3, 32), (true, -3.0, 1, 25), (true, 7.0, 2, 95), (true, 30.0, 3, 400) };
            foreach (var (watt, grade, difficulty, load) in cases)
            {
                // A fresh view model is resolved on the UI loop for every case, so no case sees
                // the load left by another.
                var map = Phone.Loop.Invoke(() => app.App.Container.Resolve<ExerciseMapPageViewModel>());
                map.SelectedMachine = bike;
                map.EPData.IsWattVisible = watt;
                map.AdjustBySlopeGrade(grade, difficulty);
                Assert.Equal(load, watt ? map.EPData.TargetWatt : map.EPData.Level);
                Assert.Equal($"{grade} %", map.EPData.SlopeGrade);
            }
        }
    }
}
