/*
 * Describes one exercise machine as exchanged in JSON and stored in a local SQLite table. For
 * load, incline, speed and watt it holds a default, a current text value, a minimum, a maximum and
 * an increment step. The numbers are nullable, so a setting missing from the JSON reads as null
 * rather than zero. MachineGuid, MachineType and UUIDType are JSON-ignored, so these three never
 * come from or go to the JSON. MachineGuid is the SQLite primary key.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using SQLite;

namespace RentaVik.Models.Machine
{
    public class MachineModel
    {
        [JsonProperty(PropertyName = "groupID")]
        public string GroupID { get; set; }
        [JsonProperty(PropertyName = "machineID")]
        public string MachineID { get; set; }
        [JsonProperty(PropertyName = "machineName")]
        public string MachineName { get; set; }
        [JsonProperty(PropertyName = "deviceID")]
        public int DeviceID { get; set; }
        [JsonProperty(PropertyName = "meterID")]
        public byte? MeterID { get; set; }
        [JsonProperty(PropertyName = "defaultLoad")]
        public byte? DefaultLoad { get; set; }
        /// <summary>
        /// Under Newtonsoft's default DefaultValueHandling this attribute changes nothing, so a
        /// missing load still deserializes to null, not an empty string.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "load")]
        public string Load { get; set; }
        [JsonProperty(PropertyName = "minLoad")]
        public byte? MinLoad { get; set; }
        [JsonProperty(PropertyName = "maxLoad")]
        public byte? MaxLoad { get; set; }
        [JsonProperty(PropertyName = "mincreLoad")]
        public double? MIncreLoad { get; set; }
        [JsonProperty(PropertyName = "defaultIncline")]
        public byte? DefaultIncline { get; set; }
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "incline")]
        public string Incline { get; set; }
        [JsonProperty(PropertyName = "minIncline")]
        public byte? MinIncline { get; set; }
        [JsonProperty(PropertyName = "maxIncline")]
        public byte? MaxIncline { get; set; }
        [JsonProperty(PropertyName = "mincreIncline")]
        public double? MIncreIncline { get; set; }
        /// <summary>
        /// HasIncline is a nullable byte rather than a bool, so the JSON carries it as a number.
        /// </summary>
        [JsonProperty(PropertyName = "hasIncline")]
        public byte? HasIncline { get; set; }
        [JsonProperty(PropertyName = "defaultSpeed")]
        public Int16? DefaultSpeed { get; set; }
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "speed")]
        public string Speed { get; set; }
        [JsonProperty(PropertyName = "minSpeed")]
        public Int16? MinSpeed { get; set; }
        [JsonProperty(PropertyName = "maxSpeed")]
        public Int16? MaxSpeed { get; set; }
        [JsonProperty(PropertyName = "mincreSpeed")]
        public double? MIncreSpeed { get; set; }
        [JsonProperty(PropertyName = "defaultWatt")]
        public Int16? DefaultWatt { get; set; }
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty(PropertyName = "watt")]
        public string Watt { get; set; }
        [JsonProperty(PropertyName = "minWatt")]
        public Int16? MinWatt { get; set; }
        [JsonProperty(PropertyName = "maxWatt")]
        public Int16? MaxWatt { get; set; }
        /// <summary>
        /// Unlike the other increments, which are doubles, the watt step is a whole-number Int16.
        /// </summary>
        [JsonProperty(PropertyName = "mincreWatt")]
        public Int16? MIncreWatt { get; set; }

        /// <summary>
        /// A Guid defaults to Guid.Empty, so each row needs a distinct value assigned before insert
        /// to stay unique as the primary key.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
        public Guid MachineGuid { get; set; }

        [JsonIgnore]
        public string MachineType { get; set; }
        [JsonIgnore]
        public string UUIDType { get; set; }
    }
}
