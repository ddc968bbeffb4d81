/*
 * Maps one exercise-log list entry from JSON, with Json.NET matching each attribute's key. The
 * auto-properties never call SetProperty, so setting one after deserialization raises no
 * PropertyChanged even though the class derives from BindableBase.
 */
using Prism.Mvvm;
using Newtonsoft.Json;

namespace RentaVik.Models.ExerciseLog
{
    public class ExerciseLogItem : BindableBase
    {
        [JsonProperty(PropertyName = "logTime")]
        public string LogTime { get; set; }

        [JsonProperty(PropertyName = "logSeq")]
        public int LogSeq { get; set; }

        [JsonProperty(PropertyName = "machineName")]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "targetSeconds")]
        public int TargetSeconds { get; set; }

        [JsonProperty(PropertyName = "statusSeconds")]
        public int StatusSeconds { get; set; }

        [JsonProperty(PropertyName = "distance")]
        public int Distance { get; set; }

        [JsonProperty(PropertyName = "calories")]
        public int Calories { get; set; }

        [JsonProperty(PropertyName = "mets")]
        public float METs { get; set; }

        [JsonProperty(PropertyName = "hrAverage")]
        public int HRAverage { get; set; }

        [JsonProperty(PropertyName = "hrMax")]
        public int HRMax { get; set; }

        [JsonProperty(PropertyName = "hrRest")]
        public int HRRest { get; set; }

        /// <summary>
        /// The JSON key here differs from the property name. Renaming the property keeps the wire
        /// format, but changing the key string breaks the mapping.
        /// </summary>
        [JsonProperty(PropertyName = "moc")]
        public double VO2Max { get; set; }

        [JsonProperty(PropertyName = "point")]
        public int Point { get; set; }

        /// <summary>
        /// This property carries no JsonProperty attribute, so Json.NET's default mapping reads and
        /// writes it under its own property name.
        /// </summary>
        public bool IsExerciseTest { get; set; }
    }
}
