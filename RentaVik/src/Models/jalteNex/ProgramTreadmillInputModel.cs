/*
 * Combines the Information header fields with a workout_data object holding the program treadmill
 * summary, all in one JSON object.
 */
using Newtonsoft.Json;
using RentaVik.Models.jalteNex;
using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.jalteNex
{
    public class ProgramTreadmillInputModel : Information
    {
        [JsonProperty(PropertyName = "workout_data")]
        public Program_Treadmill_WorkoutData workout_data { set; get; }
    }
}
