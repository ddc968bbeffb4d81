/*
 * Unpacks the 32-bit machine features word into read-only flags, one per measurement the machine
 * reports. The constructor spreads the word into bits once and copies indexes 0–16 into fields.
 * Higher bits are ignored, and the flags never change after construction.
 */
using System.Collections;

namespace RentaVik.BLE.FTMS.Features
{
    public class FitnessMachine
    {
        private bool _averageSpeed;
        private bool _cadence;
        private bool _totalDistance;
        private bool _inclination;
        private bool _elevationGain;
        private bool _pace;
        private bool _stepCount;
        private bool _resistanceLevel;
        private bool _strideCount;
        private bool _expendedEnergy;
        private bool _heartRateMeasurement;
        private bool _metabolicEquivalent;
        private bool _elapsedTime;
        private bool _remainingTime;
        private bool _powerMeasurement;
        private bool _forceOnBeltAndPowerOutput;
        private bool _userDataRetention;

        /// <summary>
        /// Receives the first four bytes of the feature value from FitnessMachineFeature. Example:
        /// status 0x4402 sets bits 1, 10 and 14, so Cadence, HeartRateMeasurement and
        /// PowerMeasurement are true and every other flag is false.
        /// </summary>
        public FitnessMachine(int status)
        {
            BitArray bits = status.ToBitArray();

            _averageSpeed = bits[0];
            _cadence = bits[1];
            _totalDistance = bits[2];
            _inclination = bits[3];
            _elevationGain = bits[4];
            _pace = bits[5];
            _stepCount = bits[6];
            _resistanceLevel = bits[7];
            _strideCount = bits[8];
            _expendedEnergy = bits[9];
            _heartRateMeasurement = bits[10];
            _metabolicEquivalent = bits[11];
            _elapsedTime = bits[12];
            _remainingTime = bits[13];
            _powerMeasurement = bits[14];
            _forceOnBeltAndPowerOutput = bits[15];
            // Bit 16 comes from the third byte of the word, so the full int is needed here, not
            // only its low 16 bits.
            _userDataRetention = bits[16];
        }

        public bool AverageSpeed => _averageSpeed;

        public bool Cadence => _cadence;

        public bool TotalDistance => _totalDistance;

        public bool Inclination => _inclination;

        public bool ElevationGain => _elevationGain;

        public bool Pace => _pace;

        public bool StepCount => _stepCount;

        public bool ResistanceLevel => _resistanceLevel;

        public bool StrideCount => _strideCount;

        public bool ExpendedEnergy => _expendedEnergy;

        public bool HeartRateMeasurement => _heartRateMeasurement;

        public bool MetabolicEquivalent => _metabolicEquivalent;

        public bool ElapsedTime => _elapsedTime;

        public bool RemainingTime => _remainingTime;

        public bool PowerMeasurement => _powerMeasurement;

        public bool ForceOnBeltAndPowerOutput => _forceOnBeltAndPowerOutput;

        public bool UserDataRetention => _userDataRetention;
    }
}
