/*
 * Treadmill sample: the base heart rate, time stamp and speed plus an integer incline.
 */
using Newtonsoft.Json;
using RentaVik.Models.jalteNex.Entities;

namespace RentaVik.Models.jalteNex
{
    public class Treadmill_SamplingDatum : SamplingDatum
    {
        [JsonProperty(PropertyName = "incline")]
        public int incline { set; get; }
    }
}
