// Simulated Bluetooth LE device (plain device stand-in, no real radio): a heart-rate strap (Heart Rate service 0x180D,
// measurement 0x2A37 notified once per second of its clock).
namespace RentaVik.Host.Peripherals
{
    public class HeartRateStrap : SimDevice
    {
        private readonly Plugin.BLE.Simulation.SimulatedCharacteristic _measurement;

        public HeartRateStrap(string address, string name) : base(address, name)
        {
            var service = AddService(Uuid16(0x180D), true);
            _measurement = Add(service, Uuid16(0x2A37), notify: true);
            Add(service, Uuid16(0x2A38), () => new byte[] { 0x01 }); // body sensor location: chest
            AddDeviceInformation("Simulated Fitness", "HR-10", "SN-" + address.Substring(6), () => "1.0.0", "1.0");
        }

        /// <summary>The wearer's heart rate, beats per minute.</summary>
        public int BeatsPerMinute { get; set; } = 72;

        /// <summary>Energy expended since the strap was put on, kJ (a rough estimate from the heart rate).</summary>
        public double Energy { get; private set; }

        protected override void Advance(double seconds)
        {
            Energy += (BeatsPerMinute - 60) * 0.0018 * seconds;
            // Flags: 8-bit value, sensor contact supported and detected, energy expended present.
            _measurement.Notify(new Fields().U8(0x0E).U8(BeatsPerMinute).U16(Energy).ToArray());
        }
    }
}
