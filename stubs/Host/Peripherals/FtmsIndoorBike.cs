// Simulated Bluetooth LE device (plain device stand-in, no real radio): an FTMS indoor bike (Indoor Bike Data 0x2AD2)
// with spin-down calibration, wheel circumference setting and a firmware update service (the installed image's version
// becomes its firmware revision).
using System;

namespace RentaVik.Host.Peripherals
{
    public class FtmsIndoorBike : FtmsMachine
    {
        // Spin-down: the flywheel must be brought above the high target speed, then left to coast below the low one.
        private const double SpinDownHigh = 35, SpinDownLow = 10, CoastPerSecond = 3;
        private const string Hardware = "1.A";
        private double? _riderSpeed;
        private double _flywheel;
        private int _spinDown;
        private double _coastTime;

        public FtmsIndoorBike(string address, string name) : base(address, name, "T-SoX", "00000210", Hardware, 0x2AD2)
        {
            // A release version is the hardware revision without its dot and then the firmware revision, as the app
            // forms it; another (a test build) is reported whole.
            var family = Hardware.Replace(".", "");
            Update = new DfuTarget(this, version => Firmware = version.StartsWith(family) ? version.Substring(family.Length) : version);
        }

        public DfuTarget Update { get; }

        /// <summary>The rider pedals to this speed (km/h); 0 stops pedalling. Unset, the rider pedals at 25 km/h while started.</summary>
        public void Pedal(double speed)
        {
            lock (Gate)
            {
                _riderSpeed = speed;
            }
        }

        public override double Speed => _flywheel;

        /// <summary>Cadence from the flywheel speed, rpm.</summary>
        public double Cadence => _riderSpeed == 0 ? 0 : _flywheel * 2.8;

        public override double Power => Cadence == 0 ? 0 : TargetPower > 0 ? TargetPower : Math.Max(Resistance, 1) * Cadence * 0.25;

        protected override uint Features => (1u << 1) | (1u << 2) | (1u << 7) | (1u << 9) | (1u << 12) | (1u << 14);

        protected override uint TargetSettings => (1u << 2) | (1u << 3) | (1u << 14) | (1u << 15);

        protected override double[] ResistanceRange => new[] { 1.0, 32.0, 1.0 };

        protected override double[] PowerRange => new[] { 25.0, 400.0, 5.0 };

        protected override void Advance(double seconds)
        {
            var pedalled = _riderSpeed ?? (Running ? 25 : 0);
            var before = _flywheel;
            _flywheel = pedalled >= _flywheel ? pedalled : Math.Max(pedalled, _flywheel - CoastPerSecond * seconds);
            if (_spinDown == 1 && _flywheel >= SpinDownHigh)
            {
                _spinDown = 4;
                _coastTime = 0;
                Status.Notify(new byte[] { 0x14, 0x04 });
            }
            else if (_spinDown == 4 && _flywheel > before && before < SpinDownHigh)
            {
                _spinDown = 0;
                Status.Notify(new byte[] { 0x14, 0x03 });
            }
            else if (_spinDown == 4 && _flywheel < before)
            {
                _coastTime += seconds;
                if (_flywheel <= SpinDownLow)
                {
                    _spinDown = 0;
                    // The status carries the measured coast-down time in ms after the status code.
                    Status.Notify(new Fields().U8(0x14).U8(0x02).U16(_coastTime * 1000).ToArray());
                }
            }
            base.Advance(seconds);
        }

        protected override byte Control(byte op, byte[] request)
        {
            if (op != SpinDownControl)
            {
                return base.Control(op, request);
            }
            if (request.Length < 2 || (request[1] != 1 && request[1] != 2))
            {
                return InvalidParameter;
            }
            if (request[1] == 2)
            {
                _spinDown = 0;
                return Success;
            }
            _spinDown = 1;
            ControlPoint.Notify(new Fields().U8(0x80).U8(op).U8(Success).U16(SpinDownLow * 100).U16(SpinDownHigh * 100).ToArray());
            Status.Notify(new byte[] { 0x14, 0x01 });
            return 0;
        }

        /// <summary>Flags: cadence, total distance, resistance, power, expended energy, elapsed time (speed always).</summary>
        protected override byte[] EncodeData() => new Fields()
            .U16((1 << 2) | (1 << 4) | (1 << 5) | (1 << 6) | (1 << 8) | (1 << 11))
            .U16(Speed * 100)
            .U16(Cadence * 2)
            .U24(Distance)
            .S16(Resistance)
            .S16(Power)
            .U16(Energy).U16(KcalPerHour).U8(KcalPerHour / 60)
            .U16(Elapsed)
            .ToArray();
    }
}
