/*
 * User profile fields as JSON; every numeric and date field is nullable, so a missing key or JSON
 * null leaves it null rather than 0, and since no null handling is set, unset fields are written
 * out as null.
 */
using Newtonsoft.Json;
using System;

namespace RentaVik.Models.jalteNex
{
    public class Profile_CY
    {
        /// <summary>
        /// Birthday as DateTime? is read from the JSON date by Newtonsoft and stays null when
        /// absent.
        /// </summary>
        [JsonProperty(PropertyName = "birthday")]
        public Nullable<DateTime> Birthday { set; get; }

        [JsonProperty(PropertyName = "country_code")]
        public string Country_code { set; get; }

        [JsonProperty(PropertyName = "email")]
        public string Email { set; get; }

        /// <summary>
        /// Gender and Privacy_policy are nullable int codes.
        /// </summary>
        [JsonProperty(PropertyName = "gender")]
        public Nullable<int> Gender { set; get; }

        [JsonProperty(PropertyName = "height")]
        public Nullable<int> Height { set; get; }

        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }

        [JsonProperty(PropertyName = "picture")]
        public string Picture { set; get; }

        [JsonProperty(PropertyName = "privacy_policy")]
        public Nullable<int> Privacy_policy { set; get; }

        [JsonProperty(PropertyName = "rest_heartrate")]
        public Nullable<int> Rest_heartrate { set; get; }

        /// <summary>
        /// Vo2max_cooper is the only floating-point field in the profile.
        /// </summary>
        [JsonProperty(PropertyName = "vo2max_cooper")]
        public Nullable<double> Vo2max_cooper { set; get; }

        [JsonProperty(PropertyName = "weight")]
        public Nullable<int> Weight { set; get; }
    }
}
