/*
 * Wraps the sampling_data JSON array. The list starts empty, so a missing key leaves an empty list
 * rather than null.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace RentaVik.Models.jalteNex
{
    public class Fintess_Sampling
    {
        [JsonProperty(PropertyName = "sampling_data")]
        public List<Fitnesss_SamplingDatum> sampling_data { get; set; } = new List<Fitnesss_SamplingDatum>();
    }
}
