// Stand-in for Plugin.BLE (2.x API): the contracts the app calls. No real Bluetooth radio is used;
// the devices behind them are the simulated peripherals of Plugin.BLE.Simulation.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        event EventHandler<BluetoothStateChangedArgs> StateChanged;

        bool IsOn { get; }

        BluetoothState State { get; }

        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceAdvertised;

        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        event EventHandler<DeviceEventArgs> DeviceConnected;

        event EventHandler<DeviceEventArgs> DeviceDisconnected;

        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        event EventHandler ScanTimeoutElapsed;

        bool IsScanning { get; }

        /// <summary>Scan length in milliseconds.</summary>
        int ScanTimeout { get; set; }

        IReadOnlyList<IDevice> ConnectedDevices { get; }

        Task StartScanningForDevicesAsync(Guid[] serviceUuids, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);
    }

    /// <summary>
    /// Plugin.BLE's IDevice also offers GetServicesAsync, AdvertisementRecords, NativeDevice and
    /// RequestMtuAsync, which this contract leaves out.
    /// </summary>
    public interface IDevice : IDisposable
    {
        Guid Id { get; }

        string Name { get; }

        int Rssi { get; }

        DeviceState State { get; }

        /// <summary>Null when the device has no such service.</summary>
        Task<IService> GetServiceAsync(Guid id);

        Task<bool> UpdateRssiAsync();
    }

    public interface IService : IDisposable
    {
        Guid Id { get; }

        /// <summary>Null when the service has no such characteristic.</summary>
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);

        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();
    }

    /// <summary>
    /// Plugin.BLE's ICharacteristic also has a Guid Id, Properties, CanWrite and CanUpdate, which
    /// this contract leaves out.
    /// </summary>
    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>The characteristic's GUID in its string form.</summary>
        string Uuid { get; }

        byte[] Value { get; }

        bool CanRead { get; }

        Task<byte[]> ReadAsync();

        Task<bool> WriteAsync(byte[] data);

        Task StartUpdatesAsync();

        Task StopUpdatesAsync();
    }
}
