/*
 * Summary fields shared by workouts, serialized under snake_case keys; the treadmill and fitness
 * workout classes inherit them and add machine-specific fields and a sampling object.
 */
using Newtonsoft.Json;

namespace RentaVik.Models.jalteNex.Entities
{
    public class WorkoutData
    {
        [JsonProperty(PropertyName = "workout_type")]
        public string workout_type { set; get; }

        [JsonProperty(PropertyName = "duration_in_seconds")]
        public int duration_in_seconds { set; get; }
        [JsonProperty(PropertyName = "distance_in_km")]
        public double distance_in_km { set; get; }
        /// <summary>
        /// calories_source and heartrate_source are int codes kept apart from the calories and
        /// avg_heart_rate values.
        /// </summary>
        [JsonProperty(PropertyName = "calories_source")]
        public int calories_source { set; get; }
        [JsonProperty(PropertyName = "calories")]
        public int calories { set; get; }
        [JsonProperty(PropertyName = "bai")]
        public int bai { set; get; }
        /// <summary>
        /// Pace is whole seconds per km while avg_speed_in_kmh is a double; the fields are
        /// independent, so a caller fills both, e.g. 12 km/h matches 3600 / 12 = 300 seconds per
        /// km.
        /// </summary>
        [JsonProperty(PropertyName = "avg_pace_in_seconds_per_km")]
        public int avg_pace_in_seconds_per_km { set; get; }
        [JsonProperty(PropertyName = "avg_speed_in_kmh")]
        public double avg_speed_in_kmh { set; get; }
        [JsonProperty(PropertyName = "avg_heart_rate")]
        public int avg_heart_rate { set; get; }
        [JsonProperty(PropertyName = "self_rating")]
        public int self_rating { set; get; }
        /// <summary>
        /// user_comment is, with workout_type, one of only two string fields here and is written as
        /// null when unset.
        /// </summary>
        [JsonProperty(PropertyName = "user_comment")]
        public string user_comment { set; get; }
        [JsonProperty(PropertyName = "heartrate_source")]
        public int heartrate_source { set; get; }
    }
}
