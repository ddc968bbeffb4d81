/*
 * Extends the base record with a target watt, rpm and stroke, a rower flag and a total duration,
 * each a notifying property.
 */
using System;

namespace RentaVik.Models.ExParam
{
    public class ExParam_Power : ExParam
    {
        /// <summary>
        /// TargetWatt has no initializer, so it starts at 0.
        /// </summary>
        private int _targetWatt;
        public int TargetWatt
        {
            get => _targetWatt;
            set => SetProperty(ref _targetWatt, value);
        }
        /// <summary>
        /// TargetRPM starts at 60 and TargetStroke at 24, the same values ExParam_ExTest uses for
        /// its cadence and stroke.
        /// </summary>
        private int _targetRPM = 60;
        public int TargetRPM
        {
            get => _targetRPM;
            set => SetProperty(ref _targetRPM, value);
        }
        private int _targetStroke = 24;
        public int TargetStroke
        {
            get => _targetStroke;
            set => SetProperty(ref _targetStroke, value);
        }
        private bool _isRower;
        public bool IsRower
        {
            get => _isRower;
            set => SetProperty(ref _isRower, value);
        }

        /// <summary>
        /// TotalTime starts at one minute (hours, minutes, seconds).
        /// </summary>
        private TimeSpan _totalTime = new TimeSpan(0, 1, 0);
        public TimeSpan TotalTime
        {
            get => _totalTime;
            set => SetProperty(ref _totalTime, value);
        }
    }
}
