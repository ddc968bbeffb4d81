/*
 * Carries an account and password pair, serialized to JSON under the lowercase keys account and
 * password.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Runtime.CompilerServices;

namespace RentaVik.Models.Member
{
    public class LoginItem : BindableBase
    {
        [JsonProperty(PropertyName = "account")]
        public string Account { get; set; }
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }
}
