// Stand-in for Plugin.BLE (2.x API): CrossBluetoothLE and its adapter, devices, services and
// characteristics. No real Bluetooth radio is used; they work over Plugin.BLE.Simulation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Simulation;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        internal static readonly BluetoothLE Instance = new BluetoothLE();

        public static IBluetoothLE Current => Instance;
    }

    internal sealed class BluetoothLE : IBluetoothLE
    {
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        /// <summary>
        /// Only On and Off come from the simulated radio here; Plugin.BLE also reports states such
        /// as TurningOn, TurningOff, Unauthorized and Unavailable.
        /// </summary>
        public bool IsOn => SimulatedRadio.IsOn;

        public BluetoothState State => IsOn ? BluetoothState.On : BluetoothState.Off;

        public Adapter Adapter { get; } = new Adapter();

        IAdapter IBluetoothLE.Adapter => Adapter;

        internal void RaiseStateChanged() => StateChanged?.Invoke(this, new BluetoothStateChangedArgs());
    }

    internal sealed class Adapter : IAdapter
    {
        /// <summary>How often an in-range peripheral advertises during a scan.</summary>
        private const int AdvertisingInterval = 500;

        private readonly object _gate = new object();
        private readonly Dictionary<Guid, Device> _devices = new Dictionary<Guid, Device>();
        private readonly List<Device> _connected = new List<Device>();
        private volatile object _scan;

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public event EventHandler<DeviceEventArgs> DeviceConnected;

        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning => _scan != null;

        public int ScanTimeout { get; set; } = 10000;

        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get
            {
                lock (_gate)
                {
                    return _connected.ToList<IDevice>();
                }
            }
        }

        public Task StartScanningForDevicesAsync(Guid[] serviceUuids, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            bool advertises(SimulatedPeripheral p) => serviceUuids == null || serviceUuids.Length == 0 || serviceUuids.Any(p.AdvertisedServiceUuids.Contains);
            return ScanAsync(advertises, deviceFilter, allowDuplicatesKey, cancellationToken);
        }

        public Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            return ScanAsync(p => true, deviceFilter, allowDuplicatesKey, cancellationToken);
        }

        public async Task StopScanningForDevicesAsync()
        {
            _scan = null;
        }

        /// <summary>
        /// The connect parameters are ignored and the token is checked only before connecting;
        /// Plugin.BLE passes AutoConnect to the Android GATT connection and gives up a connection
        /// still pending when the token is cancelled.
        /// </summary>
        public async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var known = (Device)device;
            var peripheral = Reach(known.Id);
            lock (_gate)
            {
                if (known.State == DeviceState.Connected)
                {
                    return;
                }
                known.Open(peripheral);
                _connected.Add(known);
            }
            DeviceConnected?.Invoke(this, new DeviceEventArgs(known));
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var device = GetDevice(Reach(deviceGuid));
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken);
            return device;
        }

        public async Task DisconnectDeviceAsync(IDevice device)
        {
            if (device is Device known && Drop(known))
            {
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs(known));
            }
        }

        internal void LoseLink(Guid id)
        {
            Device device;
            lock (_gate)
            {
                device = _connected.FirstOrDefault(d => d.Id == id);
            }
            if (device != null && Drop(device))
            {
                DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs(device));
            }
        }

        private async Task ScanAsync(Func<SimulatedPeripheral, bool> advertises, Func<IDevice, bool> deviceFilter, bool allowDuplicates, CancellationToken cancellationToken)
        {
            var scan = new object();
            lock (_gate)
            {
                if (_scan != null)
                {
                    Trace.Message("Adapter: already scanning.");
                    return;
                }
                _scan = scan;
            }
            var discovered = new HashSet<Guid>();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                while (true)
                {
                    foreach (var peripheral in SimulatedRadio.InRange().Where(advertises))
                    {
                        if (_scan != scan || cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        var device = GetDevice(peripheral);
                        // A connected peripheral no longer advertises.
                        if (device.State == DeviceState.Connected || (deviceFilter != null && !deviceFilter(device)))
                        {
                            continue;
                        }
                        device.Rssi = peripheral.Rssi;
                        DeviceAdvertised?.Invoke(this, new DeviceEventArgs(device));
                        if (discovered.Add(device.Id) || allowDuplicates)
                        {
                            DeviceDiscovered?.Invoke(this, new DeviceEventArgs(device));
                        }
                    }
                    long left = ScanTimeout - clock.ElapsedMilliseconds;
                    if (left <= 0)
                    {
                        break;
                    }
                    await Task.Delay((int)Math.Min(left, AdvertisingInterval), cancellationToken);
                    if (_scan != scan)
                    {
                        return;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                lock (_gate)
                {
                    if (_scan == scan)
                    {
                        _scan = null;
                    }
                }
            }
            ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
        }

        private static SimulatedPeripheral Reach(Guid id)
        {
            if (!SimulatedRadio.IsOn)
            {
                throw new DeviceConnectionException(id, "Bluetooth is off.");
            }
            return SimulatedRadio.Find(id) ?? throw new DeviceConnectionException(id, $"Device {id} is not in range.");
        }

        private Device GetDevice(SimulatedPeripheral peripheral)
        {
            lock (_gate)
            {
                if (!_devices.TryGetValue(peripheral.Id, out var device))
                {
                    _devices[peripheral.Id] = device = new Device(peripheral);
                }
                else if (device.State != DeviceState.Connected)
                {
                    device.Peripheral = peripheral;
                }
                return device;
            }
        }

        private bool Drop(Device device)
        {
            lock (_gate)
            {
                if (!_connected.Remove(device))
                {
                    return false;
                }
                device.Close();
                return true;
            }
        }
    }

    internal sealed class Device : IDevice
    {
        /// <summary>Services found when the link is made; null while disconnected.</summary>
        private volatile List<Service> _services;

        internal Device(SimulatedPeripheral peripheral)
        {
            Peripheral = peripheral;
            Rssi = peripheral.Rssi;
        }

        internal SimulatedPeripheral Peripheral { get; set; }

        public Guid Id => Peripheral.Id;

        public string Name => Peripheral.Name;

        public int Rssi { get; internal set; }

        public DeviceState State { get; private set; }

        public async Task<IService> GetServiceAsync(Guid id)
        {
            var services = _services ?? throw new InvalidOperationException($"Device '{Name}' is not connected.");
            return services.FirstOrDefault(s => s.Id == id);
        }

        public async Task<bool> UpdateRssiAsync()
        {
            if (State != DeviceState.Connected)
            {
                return false;
            }
            Rssi = Peripheral.Rssi;
            return true;
        }

        public void Dispose()
        {
            // Nothing native is held.
        }

        internal void Open(SimulatedPeripheral peripheral)
        {
            Peripheral = peripheral;
            Rssi = peripheral.Rssi;
            _services = peripheral.Services.Select(s => new Service(this, s)).ToList();
            State = DeviceState.Connected;
        }

        internal void Close()
        {
            State = DeviceState.Disconnected;
            foreach (var characteristic in _services.SelectMany(s => s.Characteristics))
            {
                characteristic.Detach();
            }
            _services = null;
        }
    }

    internal sealed class Service : IService
    {
        internal Service(Device device, SimulatedService service)
        {
            Id = service.Id;
            Characteristics = service.Characteristics.Select(c => new Characteristic(device, c)).ToList();
        }

        public Guid Id { get; }

        internal List<Characteristic> Characteristics { get; }

        public async Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Characteristics.FirstOrDefault(c => c.Id == id);

        public async Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() => Characteristics.ToList<ICharacteristic>();

        public void Dispose()
        {
            // Nothing native is held.
        }
    }

    internal sealed class Characteristic : ICharacteristic
    {
        private readonly Device _device;
        private readonly SimulatedCharacteristic _peer;
        private readonly object _gate = new object();
        private bool _updating;

        internal Characteristic(Device device, SimulatedCharacteristic peer)
        {
            _device = device;
            _peer = peer;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        internal Guid Id => _peer.Uuid;

        public string Uuid => _peer.Uuid.ToString();

        public byte[] Value { get; private set; }

        public bool CanRead => _peer.CanRead;

        public async Task<byte[]> ReadAsync()
        {
            Check(_peer.CanRead, "read");
            Value = Copy(_peer.OnRead != null ? _peer.OnRead() : _peer.Value);
            return Value;
        }

        public async Task<bool> WriteAsync(byte[] data)
        {
            Check(_peer.CanWrite, "written");
            if (_peer.OnWrite != null)
            {
                return _peer.OnWrite(Copy(data));
            }
            _peer.Value = Copy(data);
            return true;
        }

        public async Task StartUpdatesAsync()
        {
            Check(_peer.CanUpdate, "subscribed to");
            lock (_gate)
            {
                if (!_updating)
                {
                    _updating = true;
                    _peer.Notified += OnNotified;
                }
            }
        }

        public async Task StopUpdatesAsync()
        {
            Detach();
        }

        internal void Detach()
        {
            lock (_gate)
            {
                if (_updating)
                {
                    _updating = false;
                    _peer.Notified -= OnNotified;
                }
            }
        }

        private void OnNotified(byte[] value)
        {
            Value = Copy(value);
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }

        private void Check(bool supported, string action)
        {
            if (_device.State != DeviceState.Connected)
            {
                throw new InvalidOperationException($"Device '{_device.Name}' is not connected.");
            }
            if (!supported)
            {
                throw new InvalidOperationException($"Characteristic {Uuid} cannot be {action}.");
            }
        }

        private static byte[] Copy(byte[] value) => value == null ? null : (byte[])value.Clone();
    }
}
