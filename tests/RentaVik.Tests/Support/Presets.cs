using System;
using System.Linq;
using RentaVik.Host;
using RentaVik.ViewModels;
using RentaVik.Views;

namespace RentaVik.Tests
{
    /// <summary>
    /// Opens a mode's settings page as a person does: Home tile, the guide skipped for now, the machine (and the strap)
    /// picked on the devices page, play.
    /// </summary>
    public static class Presets
    {
        public static T Settings<T>(string mode, string machine, bool strap = false) where T : class
        {
            Phone.WaitForText(mode);
            Phone.Tap(mode);
            Phone.WaitFor(() => Phone.TopPage is IntroPage || Phone.TopPage is DevicesPage, what: "the guide or the devices page");
            if (Phone.Loop.Invoke(() => Phone.TopPage is IntroPage))
            {
                Phone.Answers.Enqueue("Remind me later");
                Phone.Tap("Skip");
                Phone.WaitFor(() => Phone.TopPage is DevicesPage, what: "the devices page");
            }
            var devices = Phone.Loop.Invoke(() => (DevicesPageViewModel)Phone.TopPage.BindingContext);
            Workout.Connect("icon F067", machine);
            Phone.WaitFor(() => devices.IsConnect, what: "the machine on the devices page");
            if (strap)
            {
                Workout.Connect("icon F21E", Workout.Strap);
                Phone.WaitFor(() => devices.HeartRate > 0, what: "the heart rate on the devices page");
            }
            Phone.Tap("icon F04B");
            Phone.WaitFor(() => Phone.TopPage?.BindingContext is T, what: typeof(T).Name);
            return Phone.Loop.Invoke(() => (T)Phone.TopPage.BindingContext);
        }

        /// <summary>Taps a button and picks the answer in the action sheet it opens.</summary>
        public static void Choose(string button, string answer)
        {
            Phone.Answers.Enqueue(answer);
            Phone.Tap(button);
            Phone.WaitFor(() => Phone.Answers.IsEmpty, what: $"the choice of {answer}");
        }
    }
}
