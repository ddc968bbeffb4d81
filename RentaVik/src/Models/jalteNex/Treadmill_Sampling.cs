/*
 * Wraps treadmill samples under sampling_data; the list is created with the object, so callers can
 * add samples without a null check.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RentaVik.Models.jalteNex
{
    public class Treadmill_Sampling
    {
        [JsonProperty(PropertyName = "sampling_data")]
        public List<Treadmill_SamplingDatum> sampling_data { set; get; } = new List<Treadmill_SamplingDatum>();
    }
}
