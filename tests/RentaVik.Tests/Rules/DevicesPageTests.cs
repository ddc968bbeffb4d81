/*
 * Connects the simulated bike, cuts its radio link, switches auto-connect on from the devices page
 * and goes home. It then checks that opening the devices page again reconnects the saved bike by
 * itself. Each visit gets a fresh Workout.Devices() handle.
 */
using Plugin.BLE.Simulation;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Views;
using Xamarin.Essentials;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class DevicesPageTests
    {
        [Fact]
        public void WithAutoConnectOnTheSavedMachineIsConnectedAgainWhenTheDevicesPageOpens()
        {
            using var app = new TestApp();
            var devices = Workout.Devices();
            Workout.Connect("icon F067", "T-SoX Bike");
            Phone.WaitFor(() => devices.IsConnect, what: "the bike");
            Phone.Tap("icon F060");
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");
            // After the link is lost, the next devices page shows no connected machine.
            SimulatedRadio.LoseLink(Peripherals.IndoorBike.Peripheral);

            devices = Workout.Devices();
            Phone.WaitForText("No machine is connected.");
            Phone.Tap("icon F127");
            // The toggle is checked through the stored "AutoConnect" preference.
            Phone.WaitFor(() => Preferences.Get("AutoConnect", false), what: "auto-connect on");
            Phone.Tap("icon F060");
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");

            devices = Workout.Devices();
            Phone.WaitFor(() => devices.IsConnect, what: "the bike connected again");
            Assert.Contains("T-SoX Bike", Phone.Screen);
            Assert.Contains("icon F0C1", Phone.Screen);
        }
    }
}
