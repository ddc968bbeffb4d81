/*
 * Maps the workout summary inside an exercise-log detail object from JSON. Most numbers are
 * non-nullable, so a key absent from the JSON leaves 0, and an explicit JSON null cannot convert
 * to int and makes Json.NET fail. Mets and distance are doubles, while speed, watt, loads and rpm
 * statistics are ints, so any fractional part is not accepted there.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.ExerciseLog
{
    public class WorkoutModel : BindableBase
    {
        [JsonProperty(PropertyName = "logTime")]
        public string LogTime { get; set; }

        [JsonProperty(PropertyName = "machineName")]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "targetSeconds")]
        public int TargetSeconds { get; set; }

        [JsonProperty(PropertyName = "statusSeconds")]
        public int StatusSeconds { get; set; }

        [JsonProperty(PropertyName = "mets")]
        public double Mets { get; set; }

        [JsonProperty(PropertyName = "calories")]
        public int Calories { get; set; }

        [JsonProperty(PropertyName = "distance")]
        public double Distance { get; set; }

        /// <summary>
        /// Time500 and Stroke are nullable. For them a JSON null or a missing key gives null rather
        /// than 0, so consumers must check HasValue before using them.
        /// </summary>
        [JsonProperty(PropertyName = "time500")]
        public int? Time500 { get; set; }

        [JsonProperty(PropertyName = "stroke")]
        public int? Stroke { get; set; }

        /// <summary>
        /// The heart-rate average and maximum are non-nullable ints, so a missing value reads as 0
        /// and cannot be told apart from a real zero.
        /// </summary>
        [JsonProperty(PropertyName = "hrAverage")]
        public int HrAverage { get; set; }

        [JsonProperty(PropertyName = "hrMax")]
        public int HrMax { get; set; }

        [JsonProperty(PropertyName = "speedAverage")]
        public int SpeedAverage { get; set; }

        [JsonProperty(PropertyName = "speedMax")]
        public int SpeedMax { get; set; }

        [JsonProperty(PropertyName = "wattAverage")]
        public int WattAverage { get; set; }

        [JsonProperty(PropertyName = "wattMax")]
        public int WattMax { get; set; }

        [JsonProperty(PropertyName = "loadsAverage")]
        public int LoadsAverage { get; set; }

        [JsonProperty(PropertyName = "loadsMax")]
        public int LoadsMax { get; set; }

        [JsonProperty(PropertyName = "rpmAverage")]
        public int RPMAverage { get; set; }

        [JsonProperty(PropertyName = "rpmMax")]
        public int RPMMax { get; set; }
    }
}
