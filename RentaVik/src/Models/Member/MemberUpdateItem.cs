/*
 * Holds the profile fields sent as JSON when updating a member. Compared with Member, Gender is a
 * string and ExType a byte. Copying from a Member's int values therefore needs a conversion for
 * each of these two.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite;
using System;
using System.Runtime.CompilerServices;


namespace RentaVik.Models.Member
{
    public class MemberUpdateItem : BindableBase
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "birth")]
        public DateTime Birth { get; set; }
        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }
        [JsonProperty(PropertyName = "height")]
        public double Height { get; set; }
        [JsonProperty(PropertyName = "weight")]
        public double Weight { get; set; }
        [JsonProperty(PropertyName = "perDate")]
        public int PerDate { get; set; }
        /// <summary>
        /// The property is named TargetMets in code but written under weekMets, the same key that
        /// Member reads into WeekMets.
        /// </summary>
        [JsonProperty(PropertyName = "weekMets")]
        public int TargetMets { get; set; }
        [JsonProperty(PropertyName = "exType")]
        public byte ExType { get; set; }
        [JsonProperty(PropertyName = "idNumber")]
        public string IdNumber { get; set; }
    }
}
