/*
 * One JSON entry holding an ID, an order, a device type and three string fields.
 */
using System;
using Newtonsoft.Json;

namespace RentaVik.Models.Fittvp
{
    public class Fittvp
    {
        [JsonProperty(PropertyName = "fittvp_Id")]
        public String FittvpId { set; get; }

        [JsonProperty(PropertyName = "order")]
        public byte Order { set; get; }

        [JsonProperty(PropertyName = "device_type")]
        public int DeviceType { set; get; }

        [JsonProperty(PropertyName = "target_seconds")]
        public String TargetSeconds { set; get; }

        [JsonProperty(PropertyName = "mets")]
        public String Mets { set; get; }

        [JsonProperty(PropertyName = "program")]
        public String Program { set; get; }
    }
}
