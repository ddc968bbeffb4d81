// Simulated Bluetooth LE device (plain device stand-in, no real radio): a speed and cadence sensor (Cycling Speed and
// Cadence service 0x1816, measurement 0x2A5B): cumulative wheel and crank revolutions with their event times.
namespace RentaVik.Host.Peripherals
{
    public class SpeedCadenceSensor : SimDevice
    {
        private readonly Plugin.BLE.Simulation.SimulatedCharacteristic _measurement;
        private double _clock, _wheel, _crank, _wheelEvent, _crankEvent;

        public SpeedCadenceSensor(string address, string name) : base(address, name)
        {
            var service = AddService(Uuid16(0x1816), true);
            _measurement = Add(service, Uuid16(0x2A5B), notify: true);
            Add(service, Uuid16(0x2A5C), () => new Fields().U16(0x03).ToArray()); // features: wheel and crank revolution data
            AddDeviceInformation("Simulated Fitness", "SC-20", "SN-" + address.Substring(6), () => "1.0.0", "1.0");
        }

        /// <summary>The bike's speed, km/h.</summary>
        public double Speed { get; set; } = 20;

        /// <summary>The rider's cadence, rpm.</summary>
        public double Cadence { get; set; } = 80;

        /// <summary>Wheel circumference, m.</summary>
        public double Wheel { get; set; } = 2.096;

        protected override void Advance(double seconds)
        {
            // A revolution's event time is when the last whole revolution was completed.
            var wheel = _wheel + Speed / 3.6 / Wheel * seconds;
            var crank = _crank + Cadence / 60 * seconds;
            if ((int)wheel > (int)_wheel)
            {
                _wheelEvent = _clock + seconds - (wheel - (int)wheel) / (Speed / 3.6 / Wheel);
            }
            if ((int)crank > (int)_crank)
            {
                _crankEvent = _clock + seconds - (crank - (int)crank) / (Cadence / 60);
            }
            _clock += seconds;
            _wheel = wheel;
            _crank = crank;
            _measurement.Notify(new Fields().U8(0x03)
                .U32((long)_wheel).U16((long)(_wheelEvent * 1024) % 65536)
                .U16((long)_crank % 65536).U16((long)(_crankEvent * 1024) % 65536)
                .ToArray());
        }
    }
}
