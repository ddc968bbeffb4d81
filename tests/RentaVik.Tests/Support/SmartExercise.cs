using System.Linq;
using RentaVik.Host;
using RentaVik.ViewModels;
using RentaVik.Views;

namespace RentaVik.Tests
{
    /// <summary>The smart exercise as a person reaches it: signed in with two registered machines, Home -> Smart exercise.</summary>
    public static class SmartExercise
    {
        public const string Treadmill = "RV Treadmill";
        public const string Bike = "T-SoX Bike";

        /// <summary>Signs in, registers the treadmill and the bike, goes home and opens the schedule page (guide skipped).</summary>
        public static DevicesSEPageViewModel Open(TestApp app)
        {
            Machines.Open(app);
            Machines.Register(Treadmill);
            Machines.Register(Bike);
            Phone.Back();
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "home");
            Phone.Tap("Smart exercise");
            Phone.WaitFor(() => Phone.TopPage is IntroPage, what: "the guide");
            Phone.Answers.Enqueue("Remind me later");
            Phone.Tap("Skip");
            return Page();
        }

        public static DevicesSEPageViewModel Page()
        {
            Phone.WaitFor(() => Phone.TopPage is DevicesSEPage, what: "the schedule page");
            return Phone.Loop.Invoke(() => (DevicesSEPageViewModel)Phone.TopPage.BindingContext);
        }

        /// <summary>"+" on the schedule page, then the machine's card on the machine list.</summary>
        public static void Add(string machine)
        {
            Phone.WaitFor(() => Phone.Tap("icon F067"), what: "the add button");
            Phone.WaitFor(() => Phone.TopPage is MachinesPage, what: "the machine list");
            Phone.WaitForText(machine);
            Phone.Tap(machine);
            Page();
            Phone.WaitForText(machine);
        }

        /// <summary>Swipes the machine's card and taps its edit button: the item's detail page.</summary>
        public static void Edit(string machine)
        {
            Phone.Swipe(machine);
            Phone.Tap("icon F0AD");
            Phone.WaitFor(() => Phone.TopPage is ScheduleDetailPage, what: "the item's detail page");
        }

        public static string[] Items(DevicesSEPageViewModel page) =>
            Phone.Loop.Invoke(() => page.Schedules.Select(x => x.Machine).ToArray());
    }
}
