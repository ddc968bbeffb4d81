using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using RentaVik.Host;
using RentaVik.ViewModels;
using RentaVik.Views;
using Xamarin.Essentials;

namespace RentaVik.Tests
{
    /// <summary>
    /// A workout started as a person starts one: Home, a mode, the devices page, the machine and the strap picked
    /// from their lists, play.
    /// </summary>
    public static class Workout
    {
        public const string Strap = "RV HR Strap";

        /// <summary>Opens the devices page of a mode from Home.</summary>
        public static DevicesPageViewModel Devices(string mode = "Quick start")
        {
            Phone.WaitForText(mode);
            Phone.Tap(mode);
            Phone.WaitFor(() => Phone.TopPage is DevicesPage, what: "the devices page");
            return Phone.Loop.Invoke(() => (DevicesPageViewModel)Phone.TopPage.BindingContext);
        }

        /// <summary>Quick start on the machine (and the strap), played; returns the exercise page's view model.</summary>
        public static ExercisePageViewModel QuickStart(string machine, bool strap = true)
        {
            var devices = Devices();
            Connect("icon F067", machine);
            Phone.WaitFor(() => devices.IsConnect, what: "the machine on the devices page");
            if (strap)
            {
                Connect("icon F21E", Strap);
                Phone.WaitFor(() => devices.HeartRate > 0, what: "the heart rate on the devices page");
            }
            Phone.Tap("icon F04B");
            Phone.WaitFor(() => Phone.TopPage is ExercisePage, what: "the exercise page");
            var exercise = Phone.Loop.Invoke(() => (ExercisePageViewModel)Phone.TopPage.BindingContext);
            Phone.WaitFor(() => !string.IsNullOrEmpty(exercise.EPData.TotalTime), 20, "the workout clock");
            return exercise;
        }

        /// <summary>Ends the workout as a person does: the finish button and its question, or the belt stopped on a treadmill.</summary>
        public static void End(ExercisePageViewModel exercise)
        {
            if (Phone.Loop.Invoke(() => exercise.EPData.IsInclineVisible))
            {
                Host.Peripherals.Peripherals.Treadmill.Belt(0);
            }
            else
            {
                Phone.Tap("Finish workout");
            }
            Phone.WaitFor(() => exercise.IsEnd, 20, "the summary");
        }

        /// <summary>Opens a device list from the devices page and taps the device (the connect question is accepted).</summary>
        public static void Connect(string button, string device)
        {
            var devices = Phone.Loop.Invoke(() => (DevicesPageViewModel)Phone.TopPage.BindingContext);
            Phone.Tap(button);
            Phone.WaitForText(device);
            Phone.Tap(device);
            Phone.WaitFor(() => devices.Available, 20, "the device list to close");
        }

        /// <summary>The workouts the server holds for the signed-in member (its log list, first page).</summary>
        public static JArray ServerLogs(TestApp app)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            return JArray.Parse(client.GetStringAsync(app.Server.Url + "/api/circuit/1").GetAwaiter().GetResult());
        }
    }
}
