/*
 * Json.NET maps one exercise-test sample with member ID, elapsed time, heart rate, watt, loads and
 * rpm as ints, raising no change notification.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class ExerciseTestData : BindableBase
    {
        [JsonProperty(PropertyName = "memberID")]
        public string MemberID { get; set; }

        /// <summary>
        /// The property is named Time but is bound to the statusSeconds key.
        /// </summary>
        [JsonProperty(PropertyName = "statusSeconds")]
        public int Time { get; set; }

        [JsonProperty(PropertyName = "heartRate")]
        public int HR { get; set; }

        [JsonProperty(PropertyName = "watt")]
        public int Watt { get; set; }

        [JsonProperty(PropertyName = "loads")]
        public int Loads { get; set; }

        [JsonProperty(PropertyName = "rpm")]
        public int RPM { get; set; }
    }
}
