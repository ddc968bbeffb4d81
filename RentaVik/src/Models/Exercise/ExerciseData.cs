/*
 * One exercise log entry, serialized with Newtonsoft under explicit JSON keys, so renaming a C#
 * property leaves the wire format unchanged.
 */
using Newtonsoft.Json;
using System;

namespace RentaVik.Models.Exercise
{
    public class ExerciseData
    {
        [JsonProperty(PropertyName = "machineID")]
        public string MachineID { set; get; }

        /// <summary>
        /// JsonIgnore keeps DeviceID and Workout_Type out of the JSON in both directions, so after
        /// deserialization they hold their defaults.
        /// </summary>
        [JsonIgnore]
        public int DeviceID { get; set; }

        [JsonProperty(PropertyName = "logTime")]
        public DateTime LogTime { set; get; }

        [JsonProperty(PropertyName = "memberID")]
        public string MemberID { set; get; }

        [JsonProperty(PropertyName = "logSeq")]
        public int LogSeq { set; get; }

        [JsonProperty(PropertyName = "epID")]
        public int EPID { set; get; }

        /// <summary>
        /// Keys are written exactly as given, mixing lowercase ones such as targetseconds and
        /// statusseconds with uppercase RPM and RPE, so a receiver that matches keys by exact case
        /// must use these spellings.
        /// </summary>
        [JsonProperty(PropertyName = "targetseconds")]
        public int Targetseconds { set; get; }

        [JsonProperty(PropertyName = "statusseconds")]
        public int Statusseconds { set; get; }

        [JsonProperty(PropertyName = "heartrate")]
        public int Heartrate { set; get; }

        [JsonProperty(PropertyName = "speed")]
        public int Speed { set; get; }

        [JsonProperty(PropertyName = "stroke")]
        public int Stroke { set; get; }

        [JsonProperty(PropertyName = "distance")]
        public int Distance { set; get; }

        [JsonProperty(PropertyName = "calories")]
        public int Calories { set; get; }

        [JsonProperty(PropertyName = "pulse")]
        public int Pulse { set; get; }

        [JsonProperty(PropertyName = "watt")]
        public int Watt { set; get; }

        [JsonProperty(PropertyName = "loads")]
        public int Loads { set; get; }

        [JsonProperty(PropertyName = "RPM")]
        public int RPM { set; get; }

        [JsonProperty(PropertyName = "time500")]
        public int Time500 { set; get; }

        [JsonProperty(PropertyName = "incline")]
        public int Incline { set; get; }

        [JsonProperty(PropertyName = "totalMets")]
        public float TotalMets { set; get; }

        [JsonProperty(PropertyName = "machineName")]
        public string MachineName { set; get; }

        [JsonProperty(PropertyName = "RPE")]
        public int RPE { set; get; }

        [JsonProperty(PropertyName = "status")]
        public string Status { set; get; }

        [JsonProperty(PropertyName = "moc")]
        public double VO2Max { set; get; }

        [JsonProperty(PropertyName = "hrRest")]
        public int HRRest { set; get; }

        [JsonProperty(PropertyName = "lastsynctime")]
        public DateTime Lastsynctime { set; get; }

        [JsonProperty(PropertyName = "hr")]
        public int HR { set; get; }

        [JsonIgnore]
        public string Workout_Type { set; get; }
    }
}
