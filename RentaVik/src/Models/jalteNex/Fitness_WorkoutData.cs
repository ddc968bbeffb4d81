/*
 * Adds interval settings to the shared workout summary: target rpm, resistance level and duration
 * for a high-intensity phase and a rest phase, a finished-cycle count and an available maximum
 * resistance level.
 */
using Newtonsoft.Json;
using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.jalteNex
{
    public class Fitness_WorkoutData : WorkoutData
    {
        [JsonProperty(PropertyName = "finished_cycles")]
        public int finished_cycles { set; get; }

        [JsonProperty(PropertyName = "high_intensity_target_rpm")]
        public int high_intensity_target_rpm { set; get; }

        /// <summary>
        /// Both phase durations are whole seconds, matching duration_in_seconds in the base
        /// summary.
        /// </summary>
        [JsonProperty(PropertyName = "high_intensity_duration_in_seconds")]
        public int high_intensity_duration_in_seconds { set; get; }

        [JsonProperty(PropertyName = "high_intensity_resistance_level")]
        public int high_intensity_resistance_level { set; get; }

        /// <summary>
        /// available_max_resistance_level sits beside the two per-phase resistance levels as a
        /// separate int.
        /// </summary>
        [JsonProperty(PropertyName = "available_max_resistance_level")]
        public int available_max_resistance_level { set; get; }

        [JsonProperty(PropertyName = "rest_time_target_rpm")]
        public int rest_time_target_rpm { set; get; }

        [JsonProperty(PropertyName = "rest_time_resistance_level")]
        public int rest_time_resistance_level { set; get; }

        [JsonProperty(PropertyName = "rest_time_duration_in_seconds")]
        public int rest_time_duration_in_seconds { set; get; }

        /// <summary>
        /// sampling is nested under the sampling key and written as null while unset.
        /// </summary>
        [JsonProperty(PropertyName = "sampling")]
        public Fintess_Sampling sampling { get; set; }
    }
}
