/*
 * One timed step as JSON: a second count plus optional byte settings, each of which
 * NullValueHandling.Ignore leaves out of the output while it is null.
 */
using Newtonsoft.Json;

namespace RentaVik.Models.Fittvp
{
    /// <summary>
    /// Second is always written, as 0 if unset; a step that sets only Watt = 100 with Second = 30
    /// serializes as {"second":30,"watt":100}, and each byte caps its value at 255.
    /// </summary>
    public class ProgramsData
    {
        //秒
        [JsonProperty(PropertyName = "second")]
        public int Second { set; get; }

        //阻力
        [JsonProperty(PropertyName = "resistance_level", NullValueHandling = NullValueHandling.Ignore)]
        public byte? ResistanceLevel { set; get; }

        //功率
        [JsonProperty(PropertyName = "watt", NullValueHandling = NullValueHandling.Ignore)]
        public byte? Watt { set; get; }

        //踏頻
        [JsonProperty(PropertyName = "rpm", NullValueHandling = NullValueHandling.Ignore)]
        public byte? RPM { set; get; }

        //速度
        [JsonProperty(PropertyName = "speed", NullValueHandling = NullValueHandling.Ignore)]
        public byte? Speed { set; get; }

        //坡度
        [JsonProperty(PropertyName = "incline", NullValueHandling = NullValueHandling.Ignore)]
        public byte? Incline { set; get; }
    }
}
