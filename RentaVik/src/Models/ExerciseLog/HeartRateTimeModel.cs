/*
 * Json.NET maps five int fields, one per JSON key, under lowercase property names that match the
 * keys exactly.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class HeartRateTimeModel : BindableBase
    {
        [JsonProperty(PropertyName = "danger")]
        public int danger { get; set; }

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
