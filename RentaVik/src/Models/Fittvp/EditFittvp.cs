/*
 * Wraps a group ID, an event time and a list of Fittvp entries in one JSON object; Data stays null
 * and is written as null unless a caller sets it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RentaVik.Models.Fittvp
{
    public class EditFittvp
    {
        [JsonProperty(PropertyName = "group_id")]
        public String GroupId { set; get; }

        [JsonProperty(PropertyName = "event_time")]
        public DateTime EventTime { set; get; }

        [JsonProperty(PropertyName = "data")]
        public List<Fittvp> Data { set; get; }
    }
}
