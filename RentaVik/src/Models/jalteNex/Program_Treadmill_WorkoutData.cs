/*
 * Treadmill summary plus a program name and target time; target_time_mins is whole minutes while
 * the inherited duration_in_seconds is seconds.
 */
using Newtonsoft.Json;

namespace RentaVik.Models.jalteNex
{
    public class Program_Treadmill_WorkoutData : QuickStart_Treadmill_WorkoutData
    {
        [JsonProperty(PropertyName = "program")]
        public string program { get; set; }

        [JsonProperty(PropertyName = "target_time_mins")]
        public int target_time_mins { get; set; }
    }
}
