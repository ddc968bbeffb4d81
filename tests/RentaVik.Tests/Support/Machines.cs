using System.Linq;
using Prism.Ioc;
using Prism.Services.Dialogs;
using RentaVik.Consts;
using RentaVik.Dialogs.Views;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using RentaVik.Models.Machine;
using RentaVik.Views;
using Xamarin.Forms;
using Xunit;

namespace RentaVik.Tests
{
    /// <summary>Machine management as a person reaches it, and registering a machine in range.</summary>
    public static class Machines
    {
        /// <summary>Signed in, Home drawer -> Machine management.</summary>
        public static void Open(TestApp app)
        {
            app.SignIn();
            Assert.True(Phone.Tap("icon F0C9"));
            Phone.WaitFor(() => Phone.Tap("Machine management"), what: "the drawer's machine management");
            Phone.WaitFor(() => Phone.TopPage is MachinesPage, what: "machine management");
        }

        /// <summary>"+" on Machine management, then the device in the list; the person confirms.</summary>
        public static void Register(string name)
        {
            Phone.WaitFor(() => Phone.Tap("icon F067"), what: "the add button");
            Phone.WaitForText(name);
            Phone.WaitFor(() => Phone.Tap(name), what: name);
            Phone.WaitFor(() => !Phone.Elements().OfType<DeviceListDialog>().Any() && Phone.Render().Contains(name), 15, $"the card of {name}");
        }

        /// <summary>The device list a workout page opens (DeviceListDialog of this type); the person taps the device and confirms.</summary>
        public static void Select(App app, DeviceType type, string name)
        {
            // The page that opens the list has stopped any scan still running from an earlier page.
            Plugin.BLE.CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync().Wait();
            Phone.Loop.Invoke(() => app.Container.Resolve<IDialogService>().ShowDialog("DeviceListDialog", new DialogParameters { { "deviceType", type } }, null));
            // The row is tapped on the device's id, which only the list shows.
            var id = Peripherals.All.First(d => d.Peripheral.Name == name).Peripheral.Id.ToString();
            Phone.WaitForText(id);
            Assert.True(Phone.Tap(id));
            Phone.WaitFor(() => !Phone.Elements().OfType<DeviceListDialog>().Any(), what: "the device list to close");
        }

        /// <summary>The "..." button on a machine's card: its options.</summary>
        public static void Options(string name)
        {
            var more = TestApp.Find<Button>(b => b.CommandParameter is MachineModel m && m.MachineName == name);
            Phone.Loop.Invoke(() => ((IButtonController)more).SendClicked());
            Phone.WaitFor(() => Phone.Elements().OfType<OptionDialog>().Any(), what: "the machine options");
        }
    }
}
