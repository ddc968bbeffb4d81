/*
 * Base sample with an int heart rate, an Int64 time stamp and a speed in km/h; the treadmill and
 * fitness sample classes extend it with more fields.
 */
using Newtonsoft.Json;
using System;

namespace RentaVik.Models.jalteNex.Entities
{
    public class SamplingDatum
    {
        [JsonProperty(PropertyName = "heartrate")]
        public int heartrate { set; get; }

        [JsonProperty(PropertyName = "time_stamp")]
        public Int64 time_stamp { set; get; }

        [JsonProperty(PropertyName = "speed_in_kmh")]
        public double speed_in_kmh { set; get; }
    }
}
