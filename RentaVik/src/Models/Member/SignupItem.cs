/*
 * Holds sign-up input. Email, password and confirmation are serialized to JSON, but VerifyCode is
 * JSON-ignored and is never written out with them.
 */
using Prism.Mvvm;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;


namespace RentaVik.Models.Member
{
    public class SignupItem : BindableBase
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonIgnore]
        public string VerifyCode { get; set; }
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
        [JsonProperty(PropertyName = "confirmPassword")]
        public string ConfirmPassword { get; set; }
    }
}
