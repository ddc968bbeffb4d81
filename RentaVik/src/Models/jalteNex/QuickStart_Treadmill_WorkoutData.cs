/*
 * Treadmill summary adding the machine's maximum incline and maximum speed as whole numbers plus a
 * sampling object.
 */
using RentaVik.Models.jalteNex.Entities;
using Newtonsoft.Json;

namespace RentaVik.Models.jalteNex
{
    public class QuickStart_Treadmill_WorkoutData : WorkoutData
    {
        [JsonProperty(PropertyName = "available_max_incline")]
        public int available_max_incline { set; get; }
        [JsonProperty(PropertyName = "available_max_speed_in_kmh")]
        public int available_max_speed_in_kmh { set; get; }
        /// <summary>
        /// sampling is null until set, while a new Treadmill_Sampling starts with an empty sample
        /// list.
        /// </summary>
        [JsonProperty(PropertyName = "sampling")]
        public Treadmill_Sampling sampling { set; get; }
    }
}
