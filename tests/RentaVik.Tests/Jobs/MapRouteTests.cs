/*
 * One ride over the Big Ben route on the simulated indoor bike. The map settings page is opened, a
 * route is chosen, and the bike is pedalled until the view model reports the end. The test then
 * checks the pin's last position, the distance, the loads stored in time order and the bike's
 * resistance, and finally tries both orientation buttons.
 */
using System.Linq;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.ViewModels;
using Xamarin.Forms.Maps;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class MapRouteTests
    {
        [Fact]
        public void ARouteRiddenOnTheBikeMovesThePinSetsTheLoadBySlopeAndEndsWithTheSummary()
        {
            using var app = new TestApp();
            app.SignIn();
            // Settings returns the page's view model, which is later read for IsStart, IsEnd and
            // EPData.
            var map = Presets.Settings<ExerciseMapPageViewModel>("Map my route", "T-SoX Bike");
            Phone.WaitForText("Select route");
            // Without a route the start button stays disabled: nothing starts.
            Phone.Tap("Start exercise");
            Assert.False(map.IsStart);

            Presets.Choose("Select route", "Big Ben");
            var myMap = TestApp.Find<Map>();
            Phone.WaitFor(() => myMap.Pins.Count == 1, what: "the route on the map");
            // The route is drawn as one polyline of five points, with one pin.
            Assert.Equal(5, ((Polyline)myMap.MapElements.Single()).Geopath.Count);
            // The bike stands still until the ride has started, then turns at 54.
            Peripherals.IndoorBike.Pedal(0);
            // Answers to the two choices that the start asks for, queued before the tap.
            Phone.Answers.Enqueue("Resistance mode");
            Phone.Answers.Enqueue("Normal");
            Phone.Tap("Start exercise");
            Phone.WaitFor(() => map.IsStart, what: "the ride");
            Phone.WaitForText("Gentle slope -> Moderate slope -> Downhill");
            Peripherals.IndoorBike.Pedal(54);

            Phone.WaitFor(() => map.IsEnd, 40, "the summary at the route's end");
            Phone.WaitForText("Summary");
            // The pin reaches the route's last point, where the ride ends.
            Assert.Equal(-0.121712, Phone.Loop.Invoke(() => myMap.Pins[0].Position.Longitude));
            // TotalDistance must reach at least 150 over the route.
            Assert.True(map.EPData.TotalDistance >= 150);
            // Flat rides at level 1; 5 % and 10 % on normal add two levels a percent.
            var seq = App.Database.GetAllLogSeqByMember("RV000005").Single();
            var levels = App.Database.GetExerciseDatasAsync(seq).OrderBy(r => r.Statusseconds).Select(r => r.Loads).Where(l => l > 0).Distinct();
            // At two levels a percent: 1 + 5 × 2 = 11 and 1 + 10 × 2 = 21. Zero loads are left out
            // and repeats merged, so each level appears once.
            Assert.Equal(new[] { 1, 11, 21 }, levels);
            // The last level also reached the simulated bike.
            Assert.Equal(21, Peripherals.IndoorBike.Resistance);

            // One icon turns the phone to landscape, the other turns it back.
            Phone.Tap("icon F279");
            Assert.True(Phone.Landscape);
            Phone.Tap("icon F3CF");
            Assert.False(Phone.Landscape);
        }
    }
}
