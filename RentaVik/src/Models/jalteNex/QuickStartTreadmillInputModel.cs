/*
 * Information header fields with a quick-start treadmill workout_data object; same shape as the
 * program model, without program fields.
 */
using Newtonsoft.Json;
using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.jalteNex
{
    public class QuickStartTreadmillInputModel : Information
    {
        [JsonProperty(PropertyName = "workout_data")]
        public QuickStart_Treadmill_WorkoutData workout_data { set; get; }
    }
}
