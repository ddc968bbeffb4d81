using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Prism.Services.Dialogs;
using RentaVik.Dialogs.Views;
using RentaVik.Host;
using RentaVik.Models.Exercise;
using Xamarin.Essentials;

namespace RentaVik.Tests
{
    /// <summary>
    /// The partner workout upload (UploadExDialogViewModel.PostWorkoutAsync_CY), which nothing in the app calls:
    /// called on an open upload dialog with the rows of one session. The app never stores the partner JWT ("Jwt");
    /// the signed-in access token stands in for it.
    /// </summary>
    public static class PartnerUpload
    {
        public static List<ExerciseData> Rows(int deviceID, string type, int seconds) =>
            Enumerable.Range(1, seconds).Select(s => new ExerciseData
            {
                DeviceID = deviceID, Workout_Type = type, LogSeq = 1, LogTime = new DateTime(2026, 3, 1, 8, 0, s),
                Targetseconds = 600, Statusseconds = s, Heartrate = 100 + s, Speed = 80, Incline = s % 3, Watt = 90 + s,
                Loads = 4 + s % 2, RPM = 60 + s, Distance = s * 3, Calories = s / 2, TotalMets = s / 10f
            }).ToList();

        /// <summary>Posts the rows and returns the request's last path segment and the workout the server kept.</summary>
        public static (string Kind, JObject Kept) Post(TestApp app, List<ExerciseData> rows)
        {
            Preferences.Set("Jwt", Preferences.Get("Token", ""));
            Phone.Loop.Invoke(() => app.App.Container.Resolve<IDialogService>().ShowDialog("UploadExDialog",
                new DialogParameters { { "logSeqList", new List<int>() } }, null));
            Phone.WaitFor(() => TestApp.Find<UploadExDialog>() != null, what: "the upload dialog");
            var vm = Phone.Loop.Invoke(() => TestApp.Find<UploadExDialog>().BindingContext);
            var post = vm.GetType().GetMethod("PostWorkoutAsync_CY", BindingFlags.NonPublic | BindingFlags.Instance);
            var response = Phone.Loop.Invoke(() => (Task<HttpResponseMessage>)post.Invoke(vm, new object[] { rows })).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return (response.RequestMessage.RequestUri.Segments.Last(), JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()));
        }
    }
}
