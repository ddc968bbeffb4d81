// Simulated Bluetooth LE device (plain device stand-in, no real radio): an FTMS rower (Rower Data 0x2AD1).
using System;

namespace RentaVik.Host.Peripherals
{
    public class FtmsRower : FtmsMachine
    {
        public FtmsRower(string address, string name) : base(address, name, "RW-200", "1.3.0", "1.0", 0x2AD1)
        {
        }

        /// <summary>The rower's stroke rate while started, strokes per minute.</summary>
        public double StrokeRate { get; set; } = 24;

        public double Strokes { get; private set; }

        /// <summary>Boat speed from stroke rate and resistance.</summary>
        public override double Speed => Running ? StrokeRate * (0.28 + Resistance * 0.01) : 0;

        /// <summary>The target power while rowing (resistance follows it), else the usual rowing relation P = 2.8 v³ (v in m/s).</summary>
        public override double Power => Speed > 0 && TargetPower > 0 ? TargetPower : 2.8 * Math.Pow(Speed / 3.6, 3);

        protected override uint Features => (1u << 1) | (1u << 2) | (1u << 5) | (1u << 7) | (1u << 9) | (1u << 12) | (1u << 14);

        protected override uint TargetSettings => (1u << 2) | (1u << 3);

        protected override double[] ResistanceRange => new[] { 1.0, 16.0, 1.0 };

        protected override double[] PowerRange => new[] { 20.0, 500.0, 5.0 };

        protected override void Advance(double seconds)
        {
            if (Running)
            {
                Strokes += StrokeRate / 60 * seconds;
            }
            base.Advance(seconds);
        }

        /// <summary>Flags: total distance, pace, power, resistance, expended energy, elapsed time (stroke rate and count always).</summary>
        protected override byte[] EncodeData() => new Fields()
            .U16((1 << 2) | (1 << 3) | (1 << 5) | (1 << 7) | (1 << 8) | (1 << 11))
            .U8(Running ? StrokeRate * 2 : 0).U16(Strokes)
            .U24(Distance)
            .U16(Speed > 0 ? 500 / (Speed / 3.6) : 0)
            .S16(Power)
            .S16(Resistance)
            .U16(Energy).U16(KcalPerHour).U8(KcalPerHour / 60)
            .U16(Elapsed)
            .ToArray();
    }
}
