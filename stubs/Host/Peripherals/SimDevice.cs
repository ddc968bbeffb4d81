// Simulated Bluetooth LE devices (plain device stand-ins, no real radio): the common part of each device and a
// little-endian field writer for the frames they send.
using System;
using System.Collections.Generic;
using System.Text;
using Plugin.BLE.Simulation;

namespace RentaVik.Host.Peripherals
{
    public abstract class SimDevice
    {
        protected readonly object Gate = new object();

        /// <param name="address">The device's 48-bit address (12 hex digits); the id is formed from it as Plugin.BLE on Android does.</param>
        protected SimDevice(string address, string name)
        {
            Peripheral = new SimulatedPeripheral(Guid.Parse("00000000-0000-0000-0000-" + address), name);
        }

        public SimulatedPeripheral Peripheral { get; }

        /// <summary>Advances the device's own clock: what it measures and notifies for that span.</summary>
        public void Tick(double seconds)
        {
            lock (Gate)
            {
                Advance(seconds);
            }
        }

        protected abstract void Advance(double seconds);

        public static Guid Uuid16(int id) => Guid.Parse($"0000{id:X4}-0000-1000-8000-00805F9B34FB");

        protected SimulatedService AddService(Guid id, bool advertised = false)
        {
            var service = new SimulatedService(id);
            Peripheral.Services.Add(service);
            if (advertised)
            {
                Peripheral.AdvertisedServiceUuids.Add(id);
            }
            return service;
        }

        protected SimulatedCharacteristic Add(SimulatedService service, Guid uuid, Func<byte[]> read = null, Func<byte[], bool> write = null, bool notify = false)
        {
            var characteristic = new SimulatedCharacteristic(uuid)
            {
                CanRead = read != null,
                OnRead = read == null ? (Func<byte[]>)null : () => { lock (Gate) { return read(); } },
                CanWrite = write != null,
                OnWrite = write == null ? (Func<byte[], bool>)null : data => { lock (Gate) { return write(data); } },
                CanUpdate = notify,
            };
            service.Characteristics.Add(characteristic);
            return characteristic;
        }

        /// <summary>Device Information service (0x180A): manufacturer, model, serial, firmware and hardware revision strings.</summary>
        protected void AddDeviceInformation(string manufacturer, string model, string serial, Func<string> firmware, string hardware)
        {
            var service = AddService(Uuid16(0x180A));
            Add(service, Uuid16(0x2A29), () => Encoding.UTF8.GetBytes(manufacturer));
            Add(service, Uuid16(0x2A24), () => Encoding.UTF8.GetBytes(model));
            Add(service, Uuid16(0x2A25), () => Encoding.UTF8.GetBytes(serial));
            Add(service, Uuid16(0x2A26), () => Encoding.UTF8.GetBytes(firmware()));
            Add(service, Uuid16(0x2A27), () => Encoding.UTF8.GetBytes(hardware));
        }
    }

    /// <summary>Builds a frame field by field, little-endian as Bluetooth LE defines.</summary>
    public sealed class Fields
    {
        private readonly List<byte> _bytes = new List<byte>();

        public Fields U8(double value) { _bytes.Add((byte)Clamp(value, 0, byte.MaxValue)); return this; }

        public Fields U16(double value) => Int((long)Clamp(value, 0, ushort.MaxValue), 2);

        public Fields S16(double value) => Int((long)Clamp(value, short.MinValue, short.MaxValue), 2);

        public Fields U24(double value) => Int((long)Clamp(value, 0, 0xFFFFFF), 3);

        public Fields U32(double value) => Int((long)Clamp(value, 0, uint.MaxValue), 4);

        public byte[] ToArray() => _bytes.ToArray();

        private Fields Int(long value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                _bytes.Add((byte)(value >> (8 * i)));
            }
            return this;
        }

        private static double Clamp(double value, double min, double max) => Math.Round(Math.Max(min, Math.Min(max, value)));
    }
}
