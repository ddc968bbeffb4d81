/*
 * Extends the base sample with watt as a double plus integer resistance level and rpm, so each
 * fitness sample carries heart rate, time stamp, speed and these three.
 */
using Newtonsoft.Json;
using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.jalteNex
{
    public class Fitnesss_SamplingDatum : SamplingDatum
    {
        [JsonProperty(PropertyName = "watt")]
        public double watt { set; get; }

        [JsonProperty(PropertyName = "resistance_level")]
        public int resistance_level { set; get; }

        [JsonProperty(PropertyName = "rpm")]
        public int rpm { set; get; }
    }
}
