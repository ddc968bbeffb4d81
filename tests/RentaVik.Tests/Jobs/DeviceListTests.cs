/*
 * The tests use the simulated Bluetooth peripherals. The first connects one device of each kind
 * through Machines.Select, then reads Preferences and the adapter's connected devices. The second
 * opens DeviceListDialog for heart-rate devices through Prism's dialog service and taps the strap
 * with the radio switched off.
 */
using System.Linq;
using Plugin.BLE;
using Plugin.BLE.Simulation;
using Prism.Ioc;
using RentaVik.Consts;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using Xamarin.Essentials;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class DeviceListTests
    {
        [Fact]
        public void MachineHeartRateStrapAndSpeedCadenceSensorAreConnectedAndRemembered()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            Machines.Select(app.App, DeviceType.Machine, "RV Treadmill");
            Machines.Select(app.App, DeviceType.HeartRate, "RV HR Strap");
            Machines.Select(app.App, DeviceType.Speed_Cadence_Sensor, "RV Speed Cadence");

            // Each kind keeps the chosen peripheral's id as text under its own key.
            Assert.Equal(Peripherals.Treadmill.Peripheral.Id.ToString(), Preferences.Get("MachineGuid", ""));
            Assert.Equal(Peripherals.HeartRate.Peripheral.Id.ToString(), Preferences.Get("HRDGuid", ""));
            Assert.Equal(Peripherals.SpeedCadence.Peripheral.Id.ToString(), Preferences.Get("CSCDGuid", ""));
            // Names are sorted, so the check holds whatever order the three connected in.
            Assert.Equal(new[] { "RV HR Strap", "RV Speed Cadence", "RV Treadmill" },
                CrossBluetoothLE.Current.Adapter.ConnectedDevices.Select(d => d.Name).OrderBy(n => n));
        }

        [Fact]
        public void WithBluetoothOffTheListTellsToTurnItOn()
        {
            using var app = new TestApp();
            var mark = ConsoleLog.Mark();
            Phone.WaitForText("Quick start");
            CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().Wait();
            // Shown on the UI loop, as any dialog must be.
            Phone.Loop.Invoke(() => app.App.Container.Resolve<Prism.Services.Dialogs.IDialogService>().ShowDialog("DeviceListDialog",
                new Prism.Services.Dialogs.DialogParameters { { "deviceType", DeviceType.HeartRate } }, null));
            var strap = Peripherals.HeartRate.Peripheral.Id.ToString();
            // The list shows devices by id, and only heart-rate ones: the treadmill's id must be
            // absent.
            Phone.WaitForText(strap);
            Assert.DoesNotContain(Peripherals.Treadmill.Peripheral.Id.ToString(), Phone.Screen);
            try
            {
                // The radio switch is static state, so it is put back on in finally even when an
                // assertion fails, and later tests find it on.
                SimulatedRadio.IsOn = false;
                Assert.True(Phone.Tap(strap));
                Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("[Toast] Bluetooth is off. Please turn on Bluetooth."), what: "the message");
                // A refused connection leaves nothing connected.
                Assert.Empty(CrossBluetoothLE.Current.Adapter.ConnectedDevices);
            }
            finally
            {
                SimulatedRadio.IsOn = true;
            }
        }
    }
}
