/*
 * A plain data class, not change-notifying, that holds one measurement record spanning many kinds
 * of readings. Almost every field is nullable, so a record can carry only the readings that apply
 * to it and leave the rest null. Json.NET reads each property by its own name, except IdNumber,
 * which is bound to the Idno key. The numeric widths matter for maintenance: saturation,
 * respiration and most heart-rate summary values are byte?, which holds 0 to 255. The abnormal
 * heart-rate count and the total-count fields are short?, and the ratio and per-hour fields are
 * float?.
 */
using Newtonsoft.Json;
using System;

namespace RentaVik.Models.Jalrorix
{
    public class Jalrorix
    {
        /// <summary>
        /// The property name differs from the JSON key, so renaming the property is harmless, but
        /// changing the key string breaks the mapping.
        /// </summary>
        [JsonProperty(PropertyName = "Idno")]
        public string IdNumber { get; set; }
        /// <summary>
        /// UpdateTime is the only non-nullable DateTime. A record without it deserializes with
        /// DateTime.MinValue instead of null.
        /// </summary>
        public DateTime UpdateTime { get; set; }
        public string VitalCode { get; set; }
        public string SubjectId { get; set; }
        public DateTime? OriginalTime { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string UnitName { get; set; }
        public string Site { get; set; }
        public string SiteName { get; set; }
        public string Station { get; set; }
        public string DataType { get; set; }
        public string Serino { get; set; }
        public int? Diastolic { get; set; }
        public int? Systolic { get; set; }
        public int? Pulse { get; set; }
        public string Afib { get; set; }
        public string GluType { get; set; }
        public int? Glucose { get; set; }
        public float? Height { get; set; }
        public float? Weight { get; set; }
        public float? BMI { get; set; }
        public int? Cholesterol { get; set; }
        public int? WaistSize { get; set; }
        public string JsonGeneratedBy { get; set; }
        public int? EcgSamplingRate { get; set; }
        public int? HR { get; set; }
        public double? QRS { get; set; }
        public double? ST { get; set; }
        public double? PR { get; set; }
        public double? QT { get; set; }
        public double? QTc { get; set; }
        public string SeverityLevel { get; set; }
        /// <summary>
        /// Json.NET writes a byte array as a base64 string and reads one back from base64.
        /// </summary>
        public byte[] Graphic { get; set; }
        public string MeasurementResult { get; set; }
        public string Token { get; set; }
        public int? Bodyfat { get; set; }
        public double? UricAcid { get; set; }
        public int? Dailystep { get; set; }
        public DateTime? Getuptime { get; set; }
        public int? Sleepduration { get; set; }
        public int? Lengthofsleep { get; set; }
        public int? Sleepfeel { get; set; }
        public string Sport { get; set; }
        public int? Movementtime { get; set; }
        public string ImageArray { get; set; }
        public string Situation { get; set; }
        public int? Water { get; set; }
        public string SortType { get; set; }
        public string Drugs { get; set; }
        public string DeviceID { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceDetails { get; set; }
        public string SubjectDetails { get; set; }
        /// <summary>
        /// These byte? fields accept only 0 to 255. A JSON value outside that range cannot convert,
        /// and Json.NET rejects the record instead of clipping the value.
        /// </summary>
        public byte? maxSaO2 { get; set; }
        public byte? minSaO2 { get; set; }
        public byte? averSaO2 { get; set; }
        public byte? saO2RangeLower { get; set; }
        public byte? saO2RangeUpper { get; set; }
        public byte? saO2AbnormaCount { get; set; }
        public float? saO2AbnormaRatio { get; set; }
        public byte? maxRespirationRate { get; set; }
        public byte? minRespirationRate { get; set; }
        public byte? averRespirationRate { get; set; }
        public byte? respirationRateRangeLower { get; set; }
        public byte? respirationRateRangeUpper { get; set; }
        public byte? respirationRateAbnormalCount { get; set; }
        public float? respirationRateAbnormalRatio { get; set; }
        public byte? maxHeartRate { get; set; }
        public byte? minHeartRate { get; set; }
        public byte? averHeartRate { get; set; }
        public byte? heartRateRangeLower { get; set; }
        public byte? heartRateRangeUpper { get; set; }
        /// <summary>
        /// This count is short? rather than byte? like its neighbours, so it can go past 255.
        /// </summary>
        public short? heartRateAbnormalCount { get; set; }
        public float? heartRateAbnormalRatio { get; set; }
        public short? odi4TotalCount { get; set; }
        public float? odi4CountPerHour { get; set; }
        public bool? ifEnableBreathMeasure { get; set; }
        public int? showPeriod { get; set; }
        public string blockList { get; set; }
        public short? odi3TotalCount { get; set; }
        public float? odi3CountPerHour { get; set; }
        public string Data { get; set; }
        public byte? MeasureType { get; set; }
    }
}
