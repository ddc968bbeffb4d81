/*
 * Holds one set of indoor-bike readings as plain settable values with no logic; apart from
 * TotalDistance every property is a nullable short and starts as null.
 */
namespace RentaVik.BLE.FTMS.Data
{
    public class IndoorBike
    {
		private short? _istantaneousSpeed;
		private short? _averageSpeed;
		private short? _instantaneousCadence;
		private short? _averageCadence;
		private int _totalDistance;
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

        public short? InstantaneousSpeed { get; set; }
        public short? AverageSpeed { get; set; }
        public short? InstantaneousCadence { get; set; }
        public short? AverageCadence { get; set; }
        /// <summary>
        /// TotalDistance is a non-nullable int, so it reads 0 on a new instance and cannot be left
        /// unset; a real zero and a reading never set look the same.
        /// </summary>
        public int TotalDistance { get; set; }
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
