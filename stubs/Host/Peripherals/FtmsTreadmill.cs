// Simulated Bluetooth LE device (plain device stand-in, no real radio): an FTMS treadmill (Treadmill Data 0x2ACD).
using System;

namespace RentaVik.Host.Peripherals
{
    public class FtmsTreadmill : FtmsMachine
    {
        public FtmsTreadmill(string address, string name) : base(address, name, "TR-100", "2.0.4", "1.0", 0x2ACD)
        {
        }

        private int _countdown;

        /// <summary>The person sets the belt on the machine to this speed (km/h); 0 stops the belt, ending the run.</summary>
        public void Belt(double speed)
        {
            lock (Gate)
            {
                Running = speed > 0;
                if (Running)
                {
                    TargetSpeed = speed;
                }
            }
        }

        /// <summary>Started from the app, the machine counts down three seconds first: the belt speed is set, no time runs yet.</summary>
        protected override byte Control(byte op, byte[] request)
        {
            if (op == StartResume && !Running)
            {
                _countdown = 3;
            }
            return base.Control(op, request);
        }

        protected override void Advance(double seconds)
        {
            if (_countdown > 0)
            {
                _countdown--;
                Data.Notify(EncodeData());
                return;
            }
            base.Advance(seconds);
        }

        /// <summary>The belt runs at the set speed while started.</summary>
        public override double Speed => Running ? TargetSpeed : 0;

        public override double Power => 0;

        /// <summary>About 1 kcal per kg and km on the flat for a 70 kg runner, more uphill.</summary>
        protected override double KcalPerHour => 70 * Speed * (1 + Inclination / 10);

        protected override uint Features => (1u << 2) | (1u << 3) | (1u << 9) | (1u << 12);

        protected override uint TargetSettings => (1u << 0) | (1u << 1);

        protected override double[] SpeedRange => new[] { 1.0, 16.0, 0.1 };

        protected override double[] InclinationRange => new[] { 0.0, 15.0, 0.5 };

        /// <summary>Flags: total distance, inclination and ramp angle, expended energy, elapsed time (instantaneous speed always).</summary>
        protected override byte[] EncodeData() => new Fields()
            .U16((1 << 2) | (1 << 3) | (1 << 7) | (1 << 10))
            .U16(Speed * 100)
            .U24(Distance)
            .S16(Inclination * 10).S16(Math.Atan(Inclination / 100) * 180 / Math.PI * 10)
            .U16(Energy).U16(KcalPerHour).U8(KcalPerHour / 60)
            .U16(Elapsed)
            .ToArray();
    }
}
