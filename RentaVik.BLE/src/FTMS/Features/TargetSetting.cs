/*
 * Unpacks the 32-bit target setting word, which says which targets the machine accepts, into
 * read-only flags. The constructor copies indexes 0–16 once, and higher bits are ignored.
 */
using System.Collections;

namespace RentaVik.BLE.FTMS.Features
{
    public class TargetSetting
    {
        private bool _speed;
        private bool _inclination;
        private bool _resistance;
        private bool _power;
        private bool _heartRate;
        private bool _expendedEnergyConfiguration;
        private bool _stepNumberConfiguration;
        private bool _strideNumberConfiguration;
        private bool _distanceConfiguration;
        private bool _trainingTimeConfiguration;
        private bool _timeinTwoHeartRateZonesConfiguration;
        private bool _timinThreeHeartRateZonesConfiguration;
        private bool _timeinFiveHeartRateZonesConfiguration;
        private bool _indoorBikeSimulationParameters;
        private bool _wheelCircumferenceConfiguration;
        private bool _spinDownControl;
        private bool _cadenceConfiguration;

        /// <summary>
        /// Receives bytes 4–7 of the feature value from FitnessMachineFeature. Example: status
        /// 0x800C sets bits 2, 3 and 15, so Resistance, Power and SpinDownControl are true. FTMSEx
        /// builds command bytes for these three settings, so the flags can be checked before the
        /// commands are sent.
        /// </summary>
        public TargetSetting(int status)
        {
            BitArray bits = status.ToBitArray();

            _speed = bits[0];
            _inclination = bits[1];
            _resistance = bits[2];
            _power = bits[3];
            _heartRate = bits[4];
            _expendedEnergyConfiguration = bits[5];
            _stepNumberConfiguration = bits[6];
            _strideNumberConfiguration = bits[7];
            _distanceConfiguration = bits[8];
            _trainingTimeConfiguration = bits[9];
            _timeinTwoHeartRateZonesConfiguration = bits[10];
            _timinThreeHeartRateZonesConfiguration = bits[11];
            _timeinFiveHeartRateZonesConfiguration = bits[12];
            _indoorBikeSimulationParameters = bits[13];
            _wheelCircumferenceConfiguration = bits[14];
            _spinDownControl = bits[15];
            // Bit 16 lies in the third byte, so the full int is needed here, not only its low 16
            // bits.
            _cadenceConfiguration = bits[16];
        }

        public bool Speed => _speed;

        public bool Inclination => _inclination;

        public bool Resistance => _resistance;

        public bool Power => _power;

        public bool HeartRate => _heartRate;

        public bool ExpendedEnergyConfiguration => _expendedEnergyConfiguration;

        public bool StepNumberConfiguration => _stepNumberConfiguration;

        public bool StrideNumberConfiguration => _strideNumberConfiguration;

        public bool DistanceConfiguration => _distanceConfiguration;

        public bool TrainingTimeConfiguration => _trainingTimeConfiguration;

        public bool TimeinTwoHeartRateZonesConfiguration => _timeinTwoHeartRateZonesConfiguration;

        public bool TiminThreeHeartRateZonesConfiguration => _timinThreeHeartRateZonesConfiguration;

        public bool TimeinFiveHeartRateZonesConfiguration => _timeinFiveHeartRateZonesConfiguration;

        public bool IndoorBikeSimulationParameters => _indoorBikeSimulationParameters;

        public bool WheelCircumferenceConfiguration => _wheelCircumferenceConfiguration;

        public bool SpinDownControl => _spinDownControl;

        public bool CadenceConfiguration => _cadenceConfiguration;
    }
}
