/*
 * Drives the app on a simulated phone through machine management: registering machines read from
 * simulated devices, deleting one, the details dialog, interval-intensity zones, spin-down and
 * firmware updates on both platforms. Each test builds a fresh TestApp, opens the machine list
 * with Machines.Open and registers devices by their advertised name before tapping through the
 * options menu. Results are checked three ways: in the rendered screen text, in the local database
 * through App.Database, and in the logs that Phone and ConsoleLog collect. The Android platform is
 * the default; the iOS test switches it and puts it back.
 */
using System.Linq;
using RentaVik.Consts;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Views;
using RentaVik.Models.Schedule;
using Xamarin.Forms;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class MachineTests
    {
        [Fact]
        public void RegisteredMachinesShowTheirNameTypeAndRangesReadFromTheDevice()
        {
            // Disposing the TestApp at the end of the test tears down the app, so no state carries
            // into the next test.
            using var app = new TestApp();
            Machines.Open(app);
            Machines.Register("RV Treadmill");
            Machines.Register("T-SoX Bike");
            Machines.Register("LanteVio Bike");

            var screen = Phone.Screen;
            // Each card renders the machine name, a newline, then the type indented by two spaces;
            // the type is the one BLEHelper derives from the device's answers.
            Assert.Contains("RV Treadmill\n  Treadmill", screen);
            Assert.Contains("T-SoX Bike\n  IndoorBike", screen);
            Assert.Contains("LanteVio Bike\n  IndoorBike", screen);
            var machines = App.Database.GetMachineModelsAsync().ToDictionary(m => m.MachineName);
            // The ranges are compared as int tuples, so any fraction in the stored values is
            // dropped before comparing.
            Assert.Equal((1, 16, 0, 15), ((int)machines["RV Treadmill"].MinSpeed, (int)machines["RV Treadmill"].MaxSpeed, (int)machines["RV Treadmill"].MinIncline, (int)machines["RV Treadmill"].MaxIncline));
            Assert.Equal((1, 32, 300), ((int)machines["T-SoX Bike"].MinLoad, (int)machines["T-SoX Bike"].MaxLoad, (int)machines["T-SoX Bike"].MaxWatt));
            // The vendor bike has no FTMS ranges, so its meter id, UUID kind and load range come
            // from the vendor protocol instead.
            Assert.Equal((64, "Short", 24), ((int)machines["LanteVio Bike"].MeterID, machines["LanteVio Bike"].UUIDType, (int)machines["LanteVio Bike"].MaxLoad));
        }

        [Fact]
        public void RemovingAMachineRemovesItAndItsScheduleItems()
        {
            using var app = new TestApp();
            Machines.Open(app);
            Machines.Register("RV Treadmill");
            Machines.Register("T-SoX Bike");
            // Each registered machine gets one schedule item for member m1, linked by name and
            // MachineGuid, so the deletion below can be checked against both tables.
            foreach (var machine in App.Database.GetMachineModelsAsync())
            {
                App.Database.InsertScheduleItemAsync(new ScheduleItem { FittvpID = machine.MachineName, MemberID = "m1", Machine = machine.MachineName, MachineGuid = machine.MachineGuid }).Wait();
            }

            Machines.Options("RV Treadmill");
            Assert.True(Phone.Tap("Delete machine"));
            // The card vanishing from the render is the only signal that the deletion has
            // finished, so the assertions wait for it.
            Phone.WaitFor(() => !Phone.Render().Contains("RV Treadmill"), what: "the card to go");

            lock (Phone.Log) Assert.Contains("[Alert] Confirm: Delete this machine?", Phone.Log.ToString());
            Assert.Contains("T-SoX Bike", Phone.Screen);
            Assert.Equal(new[] { "T-SoX Bike" }, App.Database.GetMachineModelsAsync().Select(m => m.MachineName));
            // Only the item pointing at the surviving machine is left for m1, which shows that
            // deleting a machine also removes its schedule items.
            Assert.Equal(new[] { "T-SoX Bike" }, App.Database.GetScheduleItemsAsync("m1").Select(s => s.Machine));
        }
    
        [Fact]
        public void MachineInfoShowsDeviceInformationSetsTheWheelAndLaunchesTheUpdaterOnAndroid()
        {
            using var app = new TestApp();
            Machines.Open(app);
            Machines.Register("T-SoX Bike");
            Machines.Options("T-SoX Bike");
            Assert.True(Phone.Tap("Machine details"));
            // This row label appears only once the device data has been read and shown.
            Phone.WaitForText("Wheel circumference (mm)");

            var screen = Phone.Screen;
            foreach (var value in new[] { "Simulated Fitness", "T-SoX", "SN-000002", "1.A", "2097mm", "[SpinDown]" })
            {
                Assert.Contains(value, screen);
            }
            // The server stand-in knows a newer release of the family 1A than 1A00000210: the firmware row is marked.
            Phone.WaitForText("Firmware version\n  icon F06A\n  00000210");

            // The queued answer is what the next text prompt receives, so it must be enqueued
            // before the row is tapped.
            Phone.Answers.Enqueue("2100");
            Assert.True(Phone.Tap("Wheel circumference (mm)"));
            Phone.WaitForText("2100mm");
            // The new circumference is kept in Preferences under WheelCircumference as well as
            // being shown.
            Assert.Equal(2100, Xamarin.Essentials.Preferences.Get("WheelCircumference", 0));

            Assert.True(Phone.Tap("Firmware version"));
            Phone.WaitFor(() => !Phone.Render().Contains("Wheel circumference"), what: "the dialog to close");
            lock (Phone.Log) Assert.Contains("[Platform] launch app com.valvinor.tsoxdfu", Phone.Log.ToString());
            // Launching the Android updater leaves no device connected on the adapter.
            Assert.Empty(Plugin.BLE.CrossBluetoothLE.Current.Adapter.ConnectedDevices);

            // A vendor-protocol machine has no FTMS feature to read: its details stay open.
            Assert.True(Phone.Tap("Close"));
            Machines.Register("LanteVio Bike");
            Machines.Options("LanteVio Bike");
            // The mark limits the log check to output from this second dialog, so text left by the
            // first one cannot satisfy it.
            var mark = ConsoleLog.Mark();
            Assert.True(Phone.Tap("Machine details"));
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("[Loading] hidden"), what: "the details to load");
            Assert.DoesNotContain("Could not read the device data.", ConsoleLog.Since(mark));
            foreach (var value in new[] { "Simulated Fitness", "LanteVio Recumbent", "1.0.5" })
            {
                Assert.Contains(value, Phone.Screen);
            }
        }
    
        [Fact]
        public void IntensityZonesAreKeptRisingAndSaved()
        {
            using var app = new TestApp();
            Machines.Open(app);
            Machines.Register("T-SoX Bike");
            Machines.Options("T-SoX Bike");
            Assert.True(Phone.Tap("Interval intensity"));
            // The dialog shows four sliders, one per zone in the order warm-up, low, medium, high,
            // and the test waits until all of them exist.
            Phone.WaitFor(() => Phone.Elements().OfType<Slider>().Count() == 4, what: "the sliders");

            // The slider values are set on the UI loop, because the sliders belong to the rendered
            // page.
            Phone.Loop.Invoke(() =>
            {
                var load = Phone.Elements().OfType<Slider>().Take(4).ToList();
                // Warm-up 6, low dragged below it, medium 12, high 20.
                load[0].Value = 6;
                load[1].Value = 3;
                load[2].Value = 12;
                load[3].Value = 20;
                ((ISliderController)load[1]).SendDragCompleted();
            });
            Assert.True(Phone.Tap("Save"));
            Phone.WaitFor(() => App.Database.GetMachineModelsAsync()[0].Load == "6,7,12,20", what: "the saved zones");
        }
    
        [Fact]
        public void SpinDownOfTheIndoorBikeReachesSuccess()
        {
            using var app = new TestApp();
            Machines.Open(app);
            Machines.Register("T-SoX Bike");
            // Spin-down needs the bike selected as the active machine, not only registered.
            Machines.Select(app.App, DeviceType.Machine, "T-SoX Bike");
            Machines.Options("T-SoX Bike");
            Assert.True(Phone.Tap("Machine details"));
            // The button may not be rendered yet, so the tap is retried until it succeeds.
            Phone.WaitFor(() => Phone.Tap("SpinDown"), what: "the spin-down button");
            Phone.WaitForText("Start pedalling");

            // Pedalling and then advancing the simulated clock is what moves the page on from
            // "Start pedalling"; stopping and advancing further lets the spin-down finish.
            Peripherals.IndoorBike.Pedal(40);
            Peripherals.Advance(1);
            Phone.WaitForText("Stop pedalling");
            Peripherals.IndoorBike.Pedal(0);
            Peripherals.Advance(12);
            Phone.WaitForText("Spin-down complete");
            Assert.IsType<SpinDownPage>(Phone.TopPage);
        }
    
        [Fact]
        public void FirmwareUpdateOnIPhoneRunsThroughTheDfuDialogToDone()
        {
            using var app = new TestApp();
            // Phone.Platform is shared across tests, so the finally block sets it back to Android
            // even when an assertion fails.
            Phone.Platform = "iOS";
            try
            {
                Machines.Open(app);
                Machines.Register("T-SoX Bike");
                Machines.Options("T-SoX Bike");
                Assert.True(Phone.Tap("Machine details"));
                Phone.WaitForText("Firmware version\n  icon F06A");
                Assert.True(Phone.Tap("Firmware version"));
                Phone.WaitForText("1A00000211: steadier resistance control.");
                Assert.Contains("New firmware available\nVersion：1A00000211", Phone.Screen);

                Assert.True(Phone.Tap("Download and Update"));
                Phone.WaitForText("Updated.", 20);
                Assert.Contains("[Done]", Phone.Screen);
                Assert.Contains("Progress = 100", Phone.Screen);
                // The bytes the bike received as firmware total 8192, which shows the transfer
                // completed.
                Assert.Equal(8192, Peripherals.IndoorBike.Update.Installed.Length);
            }
            finally
            {
                Phone.Platform = "Android";
            }
        }
    
        [Fact]
        public void TesterInstallsATestFirmwareOnAndroidThroughTheDfuDialog()
        {
            using var app = new TestApp();
            // Only a tester account reaches the "Select firmware" option, so this test signs in
            // before opening machine management from the drawer.
            app.SignIn("tester@rentavik.test", "Tester1234");
            Assert.True(Phone.Tap("icon F0C9"));
            Phone.WaitFor(() => Phone.Tap("Machine management"), what: "machine management");
            Machines.Register("T-SoX Bike");
            Machines.Options("T-SoX Bike");

            // The firmware name answers the prompt that "Select firmware" opens.
            Phone.Answers.Enqueue("T_SOX_AVG_3S_V1203");
            Assert.True(Phone.Tap("Select firmware"));
            Phone.WaitForText("T_SOX_AVG_3S_V1203: three-second averaging (test).");
            Assert.True(Phone.Tap("Download and Update"));
            Phone.WaitForText("Updated.", 20);
            Assert.Contains("State = Completed", Phone.Screen);
            Assert.Equal(8192, Peripherals.IndoorBike.Update.Installed.Length);

            // Machine details read the installed version from the machine.
            Assert.True(Phone.Tap("Done"));
            Phone.WaitFor(() => Phone.Tap("Machine details"), what: "the machine options");
            // After the update, the details show the version read back from the machine.
            Phone.WaitForText("Firmware version\n  T_SOX_AVG_3S_V1203");
        }
    }
}
