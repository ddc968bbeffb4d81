/*
 * Maps a JSON error body with an "error" object holding an integer "code" and a text "message"
 * onto Error_CY wrapping an Error.
 */
using Newtonsoft.Json;

namespace RentaVik.Models
{
    [JsonObject]
    public class Error_CY
    {
        [JsonProperty(PropertyName = "error")]
        public Error Error { get; set; }
    }

	[JsonObject]
    public class Error
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
