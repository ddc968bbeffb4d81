// Stand-in for Xamarin.Essentials device facts: the platform comes from Xamarin.Forms' RuntimePlatform set by the host,
// the network is online and every permission is granted. There is no real phone behind it.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;

        public static string VersionString => Version.ToString();

        // The phone's system version (a current release of its platform), not the version of the machine running the stand-in.
        public static Version Version => Device.RuntimePlatform == Device.iOS ? new Version(17, 0) : new Version(14, 0);

        public static DevicePlatform Platform => new DevicePlatform(Device.RuntimePlatform);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        internal DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform(Device.Android);

        public static DevicePlatform iOS { get; } = new DevicePlatform(Device.iOS);

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class VersionTracking
    {
        // Version "1.2.3.40" of the app assembly reads as version "1.2.3", build "40".
        public static string CurrentVersion => AppVersion.ToString(3);

        public static string CurrentBuild => AppVersion.Revision.ToString();

        static Version AppVersion => Application.Current.GetType().Assembly.GetName().Version;
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public enum NetworkAccess
    {
        Internet
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission =>
            Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission =>
            Task.FromResult(PermissionStatus.Granted);

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public enum PermissionStatus
    {
        Granted
    }
}
