/*
 * Holds the same keys as the heart-rate time model except danger: four int fields mapped by
 * Json.NET.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class HeartRateZoneModel: BindableBase
    {
        [JsonProperty(PropertyName = "high")]
        public int high { get; set; }

        [JsonProperty(PropertyName = "medium")]
        public int medium { get; set; }

        [JsonProperty(PropertyName = "low")]
        public int low { get; set; }

        [JsonProperty(PropertyName = "bottom")]
        public int bottom { get; set; }
    }
}
