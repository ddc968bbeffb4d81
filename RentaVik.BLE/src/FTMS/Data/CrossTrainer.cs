/*
 * Holds one set of cross-trainer readings as plain settable values with no logic of its own; every
 * property is nullable, so a fresh instance has all readings null until they are set.
 */
namespace RentaVik.BLE.FTMS.Data
{
    public class CrossTrainer
    {
		private short? _istantaneousSpeed;
		private short? _averageSpeed;
		private int _totalDistance;
		private short? _stepPerMinute;
		private short? _averageStepRate;
		private short? _strideCount;
		private short? _inclination;
		private short? _rampAngleSetting;
		private short? _positiveElevationGain;
		private short? _negativeElevationGain;
		private short? _resistanceLevel;
		private short? _instantaneousPower;
		private short? _averagePower;
		private short? _totalEnergy;
		private short? _energyPerHour;
		private short? _energyPerMinute;
		private short? _heartRate;
		private short? _metabolicEquivalent;
		private short? _elapsedTime;
		private short? _remainingTime;

        /// <summary>
        /// Short readings are limited to −32768 through 32767; setting one from a wider value needs
        /// an explicit cast, which in an unchecked context wraps around, so 40000 becomes −25536.
        /// </summary>
        public short? InstantaneousSpeed { get; set; }
        public short? AverageSpeed { get; set; }
        /// <summary>
        /// TotalDistance alone is an int?, giving it a range up to 2,147,483,647 while still
        /// starting as null.
        /// </summary>
        public int? TotalDistance { get; set; }
        public short? StepPerMinute { get; set; }
        public short? AverageStepRate { get; set; }
        public short? StrideCount { get; set; }
        public short? Inclination { get; set; }
        public short? RampAngleSetting { get; set; }
        public short? PositiveElevationGain { get; set; }
        public short? NegativeElevationGain { get; set; }
        public short? ResistanceLevel { get; set; }
        public short? InstantaneousPower { get; set; }
        public short? AveragePower { get; set; }
        public short? TotalEnergy { get; set; }
        public short? EnergyPerHour { get; set; }
        public short? EnergyPerMinute { get; set; }
        public short? HeartRate { get; set; }
        public short? MetabolicEquivalent { get; set; }
        public short? ElapsedTime { get; set; }
        public short? RemainingTime { get; set; }
    }
}
