/*
 * Extends the base record with warm-up and cool-down phases around a target workload, each setting
 * being a notifying property that starts at a preset default.
 */
using System;

namespace RentaVik.Models.ExParam
{
    public class ExParam_ExTest : ExParam
    {
        /// <summary>
        /// TimeSpan arguments are hours, minutes, seconds, so both warm-up and cool-down durations
        /// start at three minutes.
        /// </summary>
        private TimeSpan _warmUpTime = new TimeSpan(0, 3, 0);
        public TimeSpan WarmUpTime
        {
            get => _warmUpTime;
            set => SetProperty(ref _warmUpTime, value);
        }
        private TimeSpan _coolDownTime = new TimeSpan(0, 3, 0);
        public TimeSpan CoolDownTime
        {
            get => _coolDownTime;
            set => SetProperty(ref _coolDownTime, value);
        }
        /// <summary>
        /// TargetWatt has no initializer, so it starts at 0, unlike the cadence, stroke and phase
        /// watt settings.
        /// </summary>
        private int _targetWatt;
        public int TargetWatt
        {
            get => _targetWatt;
            set => SetProperty(ref _targetWatt, value);
        }
        /// <summary>
        /// TargetCadence starts at 60 and TargetStroke at 24; IsRower is a separate flag beside
        /// both.
        /// </summary>
        private int _targetCadence = 60;
        public int TargetCadence
        {
            get => _targetCadence;
            set => SetProperty(ref _targetCadence, value);
        }
        private int _targetStroke = 24;
        public int TargetStroke
        {
            get => _targetStroke;
            set => SetProperty(ref _targetStroke, value);
        }
        /// <summary>
        /// Warm-up and cool-down watts both start at 30.
        /// </summary>
        private int _warmUpWatt = 30;
        public int WarmUpWatt
        {
            get => _warmUpWatt;
            set => SetProperty(ref _warmUpWatt, value);
        }
        private int _coolDownWatt = 30;
        public int CoolDownWatt
        {
            get => _coolDownWatt;
            set => SetProperty(ref _coolDownWatt, value);
        }
        /// <summary>
        /// IsRower has no initializer, so it starts false.
        /// </summary>
        private bool _isRower;
        public bool IsRower
        {
            get => _isRower;
            set => SetProperty(ref _isRower, value);
        }
    }
}
