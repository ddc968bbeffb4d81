using System;
using System.IO;
using System.Reflection;
using RentaVik.Host;
using RentaVik.Host.Peripherals;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RentaVik.Tests
{
    /// <summary>
    /// Starts the program as the host does: backend stand-in, phone platform, then the app, on a fresh app-data folder.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        public Server.ServerInstance Server { get; }

        public App App { get; private set; }

        public TestApp()
        {
            var data = Path.Combine(Path.GetTempPath(), "rentavik-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Server = RentaVik.Server.ServerHost.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("RENTAVIK_SERVER", Server.Url);
            Phone.Start();
            // A fresh set of devices in range.
            Peripherals.AddAll();
            while (Phone.Answers.TryDequeue(out _)) { }
            Launch();
        }

        /// <summary>Starts the app again on the same data, as after the phone closed it.</summary>
        public void Launch()
        {
            // The app keeps one database connection per process; a new start opens the file anew.
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            App = Phone.StartApp();
            Phone.WaitFor(() => Phone.TopPage != null, what: "the first page");
        }

        public static T Find<T>(Func<T, bool> match = null) where T : Element =>
            Phone.Loop.Invoke(() => { foreach (var e in Phone.Elements()) if (e is T t && (match == null || match(t))) return t; return null; });

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
