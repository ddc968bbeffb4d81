/*
 * Holds one set of treadmill readings as plain settable values with no logic of its own; every
 * property is nullable, so a new instance has all readings null until they are assigned.
 */
namespace RentaVik.BLE.FTMS.Data
{
    public class Treadmill
    {
        private short? _istantaneousSpeed;
        private short? _averageSpeed;
        private int _totalDistance;
        private short? _inclination;
        private short? _rampAngleSetting;
        private short? _positiveElevationGain;
        private short? _negativeElevationGain;
        private short? _instantaneousPace;
        private short? _averagePace;
        private short? _totalEnergy;
        private short? _energyPerHour;
        private short? _energyPerMinute;
        private short? _heartRate;
        private short? _metabolicEquivalent;
        private short? _elapsedTime;
        private short? _remainingTime;
        private short? _forceOnBelt;
        private short? _powerOutput;
        private int _steps;

        /// <summary>
        /// Nullable short readings cover −32768 through 32767; larger values must be cast in, and
        /// an unchecked cast of 33000 wraps to −32536.
        /// </summary>
        public short? InstantaneousSpeed{ get; set; }
        public short? AverageSpeed { get; set; }
        /// <summary>
        /// TotalDistance uses int? for a range up to 2,147,483,647 while still allowing null for a
        /// distance that was never set.
        /// </summary>
        public int? TotalDistance { get; set; }
        public short? Inclination { get; set; }
        public short? RampAngleSetting { get; set; }
        public short? PositiveElevationGain { get; set; }
        public short? NegativeElevationGain { get; set; }
        public short? InstantaneousPace { get; set; }
        public short? AveragePace { get; set; }
        public short? TotalEnergy { get; set; }
        public short? EnergyPerHour { get; set; }
        public short? EnergyPerMinute { get; set; }
        public short? HeartRate { get; set; }
        public short? MetabolicEquivalent { get; set; }
        public short? ElapsedTime { get; set; }
        public short? RemainingTime { get; set; }
        public short? ForceOnBelt { get; set; }
        public short? PowerOutput { get; set; }
        /// <summary>
        /// Steps, like TotalDistance, is an int?, so counts above 32767 fit where a short would
        /// overflow.
        /// </summary>
        public int? Steps { get; set; }

    }
}
