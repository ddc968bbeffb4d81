// Stand-ins for the phone's own services that the app asks for through DependencyService: plain device stand-ins.
using System;
using System.IO;
using RentaVik.Services;
using Xamarin.Forms;

namespace RentaVik.Host
{
    public class DeviceServices : IGpsDependencyService, IBrightnessService, IAppLauncher, IUpdateFirmwareService, IUserDefaultService
    {
        public static DeviceServices Current { get; } = new DeviceServices();

        /// <summary>The screen brightness, 0..1.</summary>
        public float Brightness { get; set; } = 0.5f;

        /// <summary>Heart rate the paired watch reports.</summary>
        public Func<int> WatchHeartRate { get; set; } = () => 0;

        public static void Register()
        {
            DependencyService.RegisterSingleton<IGpsDependencyService>(Current);
            DependencyService.RegisterSingleton<IBrightnessService>(Current);
            DependencyService.RegisterSingleton<IAppLauncher>(Current);
            DependencyService.RegisterSingleton<IUpdateFirmwareService>(Current);
            DependencyService.RegisterSingleton<IUserDefaultService>(Current);
        }

        public bool IsGpsEnable() => true;

        public void OpenSettings() => Phone.Print("[Platform] open location settings");

        public float GetBrightness() => Brightness;

        public void SetBrightness(float brightness)
        {
            Brightness = brightness;
            Phone.Print($"[Platform] brightness {brightness:0.##}");
        }

        public void LaunchApp(string packageName) => Phone.Print("[Platform] launch app " + packageName);

        public string DownloadFile(Stream downloadStream, string Filename)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "firmware");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Filename);
            using (var file = File.Create(path))
            {
                downloadStream.CopyTo(file);
            }
            Phone.Print("[Platform] firmware saved " + path);
            return path;
        }

        public int GetHeartRate() => WatchHeartRate();
    }
}
