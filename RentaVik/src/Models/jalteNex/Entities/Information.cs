/*
 * Common header fields of a workout upload, serialized with Newtonsoft; the two treadmill input
 * models derive from it and add a workout_data object.
 */
using Newtonsoft.Json;
using System;

namespace RentaVik.Models.jalteNex.Entities
{
    public class Information
    {
        [JsonProperty(PropertyName = "protocol")]
        public string protocol { set; get; } = "BLE";

        [JsonProperty(PropertyName = "workout_source")]
        public string workout_source { set; get; }

        [JsonProperty(PropertyName = "workout_version")]
        public int workout_version { set; get; }

        [JsonProperty(PropertyName = "meter_id")]
        public int meter_id { set; get; }

        [JsonProperty(PropertyName = "client_id")]
        public int client_id { set; get; }

        [JsonProperty(PropertyName = "start_time_interval_since1970")]
        public Int64 start_time_interval_since1970 { set; get; }

        [JsonProperty(PropertyName = "end_time_interval_since1970")]
        public Int64 end_time_interval_since1970 { set; get; }

        [JsonProperty(PropertyName = "os")]
        public string os { set; get; }

        [JsonProperty(PropertyName = "os_version")]
        public string os_version { set; get; }

        [JsonProperty(PropertyName = "mobile_device_model")]
        public string mobile_device_model { set; get; }
    }
}
