/*
 * Extends the base record with a high and a low intensity level, a duration for each and a repeat
 * count, all starting at preset defaults and raising change notifications.
 */
using System;

namespace RentaVik.Models.ExParam
{
    public class ExParam_Interval : ExParam
    {
        /// <summary>
        /// HighIntensity starts at 50 and LowIntensity at 10.
        /// </summary>
        private int _highIntensity = 50;
        public int HighIntensity
        {
            get => _highIntensity;
            set => SetProperty(ref _highIntensity, value);
        }
        private int _lowIntensity = 10;
        public int LowIntensity
        {
            get => _lowIntensity;
            set => SetProperty(ref _lowIntensity, value);
        }
        /// <summary>
        /// The high phase starts at one minute and the low phase at 30 seconds, since TimeSpan
        /// arguments are hours, minutes, seconds.
        /// </summary>
        private TimeSpan _highIntensityTime = new TimeSpan(0,1,0);
        public TimeSpan HighIntensityTime
        {
            get => _highIntensityTime;
            set => SetProperty(ref _highIntensityTime, value);
        }
        private TimeSpan _lowIntensityTime = new TimeSpan(0, 0, 30);
        public TimeSpan LowIntensityTime
        {
            get => _lowIntensityTime;
            set => SetProperty(ref _lowIntensityTime, value);
        }
        /// <summary>
        /// Loop starts at 1; the setter accepts any int.
        /// </summary>
        private int _loop = 1;
        public int Loop
        {
            get => _loop;
            set => SetProperty(ref _loop, value);
        }
    }
}
