/*
 * Carries an email, the old password, a new password and its confirmation, serialized to JSON
 * under camelCase keys. It only holds the values and does not compare them.
 */
using Prism.Mvvm;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;


namespace RentaVik.Models.Member
{
    public class ReSignupItem : BindableBase
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "oldPassword")]
        public string OldPassword { get; set; }
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
        [JsonProperty(PropertyName = "confirmPassword")]
        public string ConfirmPassword { get; set; }
    }
}
