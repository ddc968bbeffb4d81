using System.Linq;
using RentaVik.Dialogs.Views;
using RentaVik.Host;
using RentaVik.Models;
using RentaVik.Models.HealthCloudNet;
using RentaVik.ViewModels;
using RentaVik.Views;

namespace RentaVik.Tests
{
    /// <summary>Machine management as a person reaches it, and registering a machine in range.</summary>
    public static class Machines
    {
        /// <summary>Home drawer -> Machine management.</summary>
        public static void Open()
        {
            Phone.WaitForText("Quick start");
            Phone.Loop.Invoke(() => ((MainPageViewModel)Phone.TopPage.BindingContext).SCItemTappedCommand
                .Execute(new PickerItem { Value = (int)ShorcutItemEnum.MachineManagement }));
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
    }
}
