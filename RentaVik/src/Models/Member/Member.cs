/*
 * Represents a member profile read from JSON and kept in a SQLite table keyed by MemberID. Name,
 * Birth, Gender, Height, Weight and IdNumber are backed by private fields that carry the
 * JsonProperty attributes. Newtonsoft therefore reads and writes those fields directly, and no
 * PropertyChanged fires while deserializing. Later assignments through the public properties go
 * through SetProperty and notify bound views. The other members are plain auto-properties for
 * contact, heart-rate, exercise and activity figures.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using SQLite;
using System;
using System.Runtime.CompilerServices;


namespace RentaVik.Models.Member
{
    public class Member : BindableBase
    {
        /// <summary>
        /// MemberID is both the JSON key memberID and the SQLite primary key, so the table holds at
        /// most one row per ID.
        /// </summary>
        [JsonProperty(PropertyName = "memberID")]
        [PrimaryKey]
        public string MemberID { get; set; }
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "emailConfirmed")]
        public bool EmailConfirmed { get; set; }
        [JsonProperty(PropertyName = "name")]
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        [JsonProperty(PropertyName = "birth")]
        private DateTime _birth;
        public DateTime Birth
        {
            get { return _birth; }
            set { SetProperty(ref _birth, value); }
        }
        [JsonProperty(PropertyName = "gender")]
        private int _gender;
        public int Gender
        {
            get { return _gender; }
            set { SetProperty(ref _gender, value); }
        }
        /// <summary>
        /// HrMAC is nullable, so an absent or null hrMAC stays null instead of 0.
        /// </summary>
        [JsonProperty(PropertyName = "hrMAC")]
        public double? HrMAC { get; set; }
        [JsonProperty(PropertyName = "height")]
        private double _height;
        public double Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }
        [JsonProperty(PropertyName = "weight")]
        private double _weight;
        public double Weight
        {
            get { return _weight; }
            set { SetProperty(ref _weight, value); }
        }
        [JsonProperty(PropertyName = "moc")]
        public double MoC { get; set; }
        [JsonProperty(PropertyName = "exType")]
        public int ExType { get; set; }
        /// <summary>
        /// WeekMets is a whole number while TotalMets is a double, so totals can carry fractions.
        /// </summary>
        [JsonProperty(PropertyName = "weekMets")]
        public int WeekMets { get; set; }
        [JsonProperty(PropertyName = "totalMets")]
        public double TotalMets { get; set; }
        [JsonProperty(PropertyName = "hrRest")]
        public int HrRest { get; set; }
        [JsonProperty(PropertyName = "perDate")]
        public int PerDate { get; set; }
        [JsonProperty(PropertyName = "imageUrl")]
        public string ImageUrl { get; set; }
        [JsonProperty(PropertyName = "idNumber")]
        private string _idNumber;
        public string IdNumber
        {
            get { return _idNumber; }
            set { SetProperty(ref _idNumber, value); }
        }
    }
}
