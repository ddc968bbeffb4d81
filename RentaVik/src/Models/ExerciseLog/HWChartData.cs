/*
 * Json.NET maps each chart point: heart rate and watt as ints, and time as object.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class HWChartData : BindableBase
    {
        [JsonProperty(PropertyName = "time")]
        public object Time { get; set; }

        [JsonProperty(PropertyName = "hr")]
        public int HR { get; set; }


        [JsonProperty(PropertyName = "watt")]
        public int Watt { get; set; }
    }
}
