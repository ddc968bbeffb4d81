/*
 * Maps a JSON payload that holds per-venue point balances, an image string and an employee flag.
 * Each Point pairs a venue name with its point count.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace RentaVik.Models.Member
{
    public class QRModel
    {
        [JsonProperty(PropertyName = "points")]
        public ObservableCollection<Point> Points { get; set; }
        [JsonProperty(PropertyName = "image")]
        public string Image { get; set; }
        [JsonProperty(PropertyName = "employee")]
        public bool Employee { get; set; }
    }

    public class Point
    {
        [JsonProperty(PropertyName = "venue_name")]
        public string Venue_Name { get; set; }
        [JsonProperty(PropertyName = "points")]
        public int Points { get; set; }
    }
}
