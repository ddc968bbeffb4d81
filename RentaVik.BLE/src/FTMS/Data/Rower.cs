/*
 * Holds one set of rower readings as plain settable values with no logic; every property except
 * TotalDistance is a nullable short that starts as null until set.
 */
namespace RentaVik.BLE.FTMS.Data
{
	public class Rower
    {
		private short? _strokeRate;
		private short? _strokeCount;
		private short? _averageStrokeRate;
		private int _totalDistance;
		private short? _instantaneousPace;
		private short? _averagePace;
		private short? _instantaneousPower;
		private short? _averagePower;
		private short? _resistanceLevel;
		private short? _totalEnergy;
		private short? _energyPerHour;
		private short? _energyPerMinute;
		private short? _heartRate;
		private short? _metabolicEquivalent;
		private short? _elapsedTime;
		private short? _remainingTime;

        public short? StrokeRate { get; set; }
        public short? StrokeCount { get; set; }
        public short? AverageStrokeRate { get; set; }
        /// <summary>
        /// As a plain int, TotalDistance starts at 0 rather than null, so callers cannot tell an
        /// unset distance from a zero one, unlike the nullable CrossTrainer and Treadmill versions.
        /// </summary>
        public int TotalDistance { get; set; }
        public short? InstantaneousPace { get; set; }
        public short? AveragePace { get; set; }
        public short? InstantaneousPower { get; set; }
        public short? AveragePower { get; set; }
        public short? ResistanceLevel { get; set; }
        public short? TotalEnergy { get; set; }
        public short? EnergyPerHour { get; set; }
        public short? EnergyPerMinute { get; set; }
        public short? HeartRate { get; set; }
        public short? MetabolicEquivalent { get; set; }
        public short? ElapsedTime { get; set; }
        public short? RemainingTime { get; set; }
    }
}
