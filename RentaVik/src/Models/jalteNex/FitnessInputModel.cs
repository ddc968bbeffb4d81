/*
 * Extends Information with a nested workout_data object, serialized alongside the inherited
 * members.
 */
using Newtonsoft.Json;

using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.jalteNex
{
    public class FitnessInputModel: Information
    {
        [JsonProperty(PropertyName = "workout_data")]
        public Fitness_WorkoutData workout_data { get; set; }
    }
}
