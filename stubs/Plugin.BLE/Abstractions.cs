// Stand-in for Plugin.BLE (2.x API): plain types, event arguments and extensions the app uses.
// No real Bluetooth radio is used.
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Only two states here; Plugin.BLE's DeviceState also has Connecting and Limited.
    /// </summary>
    public enum DeviceState
    {
        Disconnected,
        Connected,
    }

    public enum BluetoothState
    {
        On,
        Off,
    }

    public struct ConnectParameters
    {
        public ConnectParameters(bool autoConnect, bool forceBleTransport)
        {
            AutoConnect = autoConnect;
            ForceBleTransport = forceBleTransport;
        }

        public bool AutoConnect { get; }

        public bool ForceBleTransport { get; }
    }

    /// <summary>A scan given these options looks at every advertising peripheral.</summary>
    public class ScanFilterOptions
    {
    }

    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(Guid deviceId, string message) : base(message)
        {
            DeviceId = deviceId;
        }

        public Guid DeviceId { get; }
    }

    public static class Trace
    {
        /// <summary>
        /// Prints to the console here; Plugin.BLE hands the message to its settable
        /// TraceImplementation and shows nothing while that is unset.
        /// </summary>
        public static void Message(string format, params object[] args)
        {
            Console.WriteLine("[BLE] " + (args == null || args.Length == 0 ? format : string.Format(format, args)));
        }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public DeviceEventArgs(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; }
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        public DeviceErrorEventArgs(IDevice device) : base(device)
        {
        }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; }
    }

    public class BluetoothStateChangedArgs : System.EventArgs
    {
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    public static class GuidExtension
    {
        /// <summary>Bytes as hex pairs joined by dashes, e.g. "0A-FF".</summary>
        public static string ToHexString(this byte[] bytes)
        {
            return bytes == null ? string.Empty : BitConverter.ToString(bytes);
        }
    }
}
