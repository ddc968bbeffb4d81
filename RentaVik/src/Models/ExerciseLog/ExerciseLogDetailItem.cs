/*
 * Maps one exercise-log detail JSON object through Json.NET key names into nested models. A key
 * missing from the JSON leaves its property null, and the auto-properties raise no change
 * notification.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class ExerciseLogDetailItem : BindableBase
    {
        [JsonProperty(PropertyName = "heartRateTime")]
        public HeartRateTimeModel HeartRateTime { get; set; }

        [JsonProperty(PropertyName = "heartRateZone")]
        public HeartRateZoneModel HeartRateZone { get; set; }

        [JsonProperty(PropertyName = "workout")]
        public WorkoutModel Workout { get; set; }

        [JsonProperty(PropertyName = "detail")]
        public ObservableCollection<HWChartData> Detail { get; set; }
    }
}
