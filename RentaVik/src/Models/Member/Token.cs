/*
 * Declares the JSON shapes of several token responses, each marked [JsonObject] so Newtonsoft maps
 * public members by the listed names. StravaToken has integer expiry values. Token2 has renew,
 * access and refresh strings and a double expiry. Tokens wraps two nested token objects with a
 * name and an is_other_source flag.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models.Member
{
    [JsonObject]
    public class StravaToken
    {
        [JsonProperty(PropertyName = "token_type")]
        public string Token_Type { get; set; }
        [JsonProperty(PropertyName = "expires_at")]
        public int Expires_at { get; set; }
        [JsonProperty(PropertyName = "expires_in")]
        public int Expires_in { get; set; }
        [JsonProperty(PropertyName = "refresh_token")]
        public string Refresh_Token { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string Access_Token { get; set; }
    }

    [JsonObject]
    public class Token2
    {
        [JsonProperty(PropertyName = "renew")]
        public string Renew { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }
        [JsonProperty(PropertyName = "expires_in")]
        public double ExpiresIn { get; set; }
    }

    [JsonObject]
    public class Tokens
    {
        /// <summary>
        /// The JSON key token fills TokenIxvotia and the key other fills TokenLanteVio. Either one
        /// stays null when its key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public TokenIxvotia TokenIxvotia { get; set; }
        [JsonProperty(PropertyName = "other")]
        public TokenLanteVio TokenLanteVio { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// This is false when the key is missing, since a bool defaults to false.
        /// </summary>
        [JsonProperty(PropertyName = "is_other_source")]
        public bool Is_other_source { get; set; }
    }

    [JsonObject]
    public class TokenIxvotia
    {
        [JsonProperty(PropertyName = "status")]
        public bool Status { get; set; }
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
        [JsonProperty(PropertyName = "refreshToken")]
        public string RefreshToken { get; set; }
        /// <summary>
        /// This holds the JSON value under the key second as a double.
        /// </summary>
        [JsonProperty(PropertyName = "second")]
        public double Secnod { get; set; }
    }

    /// <summary>
    /// TokenLanteVio is the nested "other" object, containing a JWT, a renew token and a new-user
    /// flag.
    /// </summary>
    [JsonObject]
    public class TokenLanteVio
    {
        [JsonProperty(PropertyName = "jwt")]
        public string Jwt { get; set; }
        [JsonProperty(PropertyName = "renew_token")]
        public string Renew_token { get; set; }
        [JsonProperty(PropertyName = "new_user")]
        public bool New_user { get; set; }
    }

}
