// Simulated Bluetooth LE device (plain device stand-in, no real radio): an FTMS cross trainer (Cross Trainer Data 0x2ACE).
namespace RentaVik.Host.Peripherals
{
    public class FtmsCrossTrainer : FtmsMachine
    {
        public FtmsCrossTrainer(string address, string name) : base(address, name, "CT-300", "1.1.2", "1.0", 0x2ACE)
        {
        }

        /// <summary>The user's steps per minute while started.</summary>
        public double StepRate { get; set; } = 60;

        public double Steps { get; private set; }

        public override double Speed => Running ? StepRate * 0.15 : 0;

        public override double Power => TargetPower > 0 && Running ? TargetPower : Running ? Resistance * StepRate * 0.2 : 0;

        protected override uint Features => (1u << 2) | (1u << 6) | (1u << 7) | (1u << 9) | (1u << 12) | (1u << 14);

        protected override uint TargetSettings => (1u << 2) | (1u << 3);

        protected override double[] ResistanceRange => new[] { 1.0, 20.0, 1.0 };

        protected override double[] PowerRange => new[] { 10.0, 350.0, 5.0 };

        protected override void Advance(double seconds)
        {
            if (Running)
            {
                Steps += StepRate / 60 * seconds;
            }
            base.Advance(seconds);
        }

        /// <summary>Flags (24 bits): total distance, step rate, resistance, power, expended energy, elapsed time.</summary>
        protected override byte[] EncodeData() => new Fields()
            .U24((1 << 2) | (1 << 3) | (1 << 7) | (1 << 8) | (1 << 10) | (1 << 13))
            .U16(Speed * 100)
            .U24(Distance)
            .U16(Running ? StepRate : 0).U16(Elapsed > 0 ? Steps / (Elapsed / 60) : 0)
            .S16(Resistance)
            .S16(Power)
            .U16(Energy).U16(KcalPerHour).U8(KcalPerHour / 60)
            .U16(Elapsed)
            .ToArray();
    }
}
