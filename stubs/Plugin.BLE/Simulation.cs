// Stand-in for Plugin.BLE (2.x API): the hook through which the host adds simulated peripherals.
// There is no real radio: a peripheral is "in range" while it is added here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.BLE.Simulation
{
    public class SimulatedPeripheral
    {
        public SimulatedPeripheral(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; set; }

        public int Rssi { get; set; } = -60;

        /// <summary>Service UUIDs put in the advertisement; scan filters are matched against these.</summary>
        public List<Guid> AdvertisedServiceUuids { get; } = new List<Guid>();

        public List<SimulatedService> Services { get; } = new List<SimulatedService>();
    }

    public class SimulatedService
    {
        public SimulatedService(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public List<SimulatedCharacteristic> Characteristics { get; } = new List<SimulatedCharacteristic>();
    }

    public class SimulatedCharacteristic
    {
        public SimulatedCharacteristic(Guid uuid)
        {
            Uuid = uuid;
        }

        internal event Action<byte[]> Notified;

        public Guid Uuid { get; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        public bool CanUpdate { get; set; }

        /// <summary>Answers a read; when null, a read returns Value.</summary>
        public Func<byte[]> OnRead { get; set; }

        /// <summary>Takes a write and tells whether it succeeded; when null, a write is stored in Value.</summary>
        public Func<byte[], bool> OnWrite { get; set; }

        public byte[] Value { get; set; }

        /// <summary>Sets Value and sends it, on the calling thread, to every app-side characteristic whose updates are started.</summary>
        public void Notify(byte[] value)
        {
            Value = value;
            Notified?.Invoke(value);
        }
    }

    /// <summary>The phone's radio: which peripherals are in range, and the Bluetooth on/off setting.</summary>
    public static class SimulatedRadio
    {
        private static readonly object Gate = new object();
        private static readonly List<SimulatedPeripheral> Peripherals = new List<SimulatedPeripheral>();
        private static volatile bool _isOn = true;

        /// <summary>Turning it off drops every link (DeviceConnectionLost) and raises StateChanged.</summary>
        public static bool IsOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                if (!value)
                {
                    foreach (var peripheral in InRange(true))
                    {
                        LoseLink(peripheral);
                    }
                }
                CrossBluetoothLE.Instance.RaiseStateChanged();
            }
        }

        public static void Add(SimulatedPeripheral peripheral)
        {
            lock (Gate)
            {
                if (!Peripherals.Contains(peripheral))
                {
                    Peripherals.Add(peripheral);
                }
            }
        }

        /// <summary>Takes the peripheral out of range; a link to it is lost.</summary>
        public static void Remove(SimulatedPeripheral peripheral)
        {
            lock (Gate)
            {
                Peripherals.Remove(peripheral);
            }
            LoseLink(peripheral);
        }

        /// <summary>Drops the app's link to the peripheral as a link loss (DeviceConnectionLost); it stays in range.</summary>
        public static void LoseLink(SimulatedPeripheral peripheral)
        {
            CrossBluetoothLE.Instance.Adapter.LoseLink(peripheral.Id);
        }

        internal static List<SimulatedPeripheral> InRange(bool evenWhenOff = false)
        {
            lock (Gate)
            {
                return _isOn || evenWhenOff ? Peripherals.ToList() : new List<SimulatedPeripheral>();
            }
        }

        internal static SimulatedPeripheral Find(Guid id) => InRange().FirstOrDefault(p => p.Id == id);
    }
}
