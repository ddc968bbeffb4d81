/*
 * Holds compile-time OAuth settings for signing in with Google and Facebook and for linking
 * Strava: client IDs, redirect URIs, scopes and endpoint URLs. Each provider's callback scheme is
 * the scheme part of its redirect URI, so the two must change together. Strava scopes are
 * comma-separated while Google's are space-separated.
 */
namespace RentaVik.Consts
{
    /// <summary>
    /// Being const, these values are copied into calling code at compile time, so a change needs
    /// callers rebuilt.
    /// </summary>
    public class ThirdParty
    {
        #region Google
        //Scheme
        public const string CALLBACK_SCHEME_Google = "com.googleusercontent.apps.YOUR_ANDROID_CLIENT_ID";

        //Client ID
        public const string iOSClientId_Google = "YOUR_IOS_CLIENT_ID.apps.googleusercontent.com";
        /// <summary>
        /// Its reversed form is CALLBACK_SCHEME_Google and also prefixes AndroidRedirecUrl_Google,
        /// so changing the ID means updating all three.
        /// </summary>
        public const string AndroidClientId_Google = "YOUR_ANDROID_CLIENT_ID.apps.googleusercontent.com";

        //Callback
        public const string iOSRedirecUrl_Google = "com.googleusercontent.apps.YOUR_IOS_CLIENT_ID:/oauth2redirect";
        /// <summary>
        /// Built as callback scheme plus ":/oauth2redirect"; the iOS redirect follows the same
        /// pattern with the iOS client ID.
        /// </summary>
        public const string AndroidRedirecUrl_Google = "com.googleusercontent.apps.YOUR_ANDROID_CLIENT_ID:/oauth2redirect";

        //Scopes
        public const string Scope_Google = "profile email";

        //URLs
        public const string AuthorizeUrl_Google = "https://accounts.google.com/o/oauth2/v2/auth";
        /// <summary>
        /// Token endpoint where an authorization code is exchanged for access and refresh tokens.
        /// </summary>
        public const string AccessTokenUrl_Google = "https://www.googleapis.com/oauth2/v4/token";
        /// <summary>
        /// Returns the signed-in user's profile and email as granted by the "profile email" scope.
        /// </summary>
        public const string UserInfoUrl_Google = "https://www.googleapis.com/oauth2/v2/userinfo";
        #endregion Google

        #region Facebook
        //Scheme
        public const string CALLBACK_SCHEME_Facebook = "fbYOUR_FACEBOOK_APP_ID";

        //Client ID
        public const string ClientId_Facebook = "YOUR_FACEBOOK_APP_ID";

        //Redirect URL & URL Scheme
        public const string RedirecUrl_Facebook = "fbYOUR_FACEBOOK_APP_ID://authorize";

        //Scopes
        public const string Scope_Facebook = "email";

        //URLs
        public const string AuthorizeUrl_Facebook = "https://www.facebook.com/dialog/oauth";
        #endregion Facebook

        #region Strava
        //Scheme
        public const string CALLBACK_SCHEME_Strava = "myapp";

        //Client ID & Client Secret
        public const string ClientId_Strava = "YOUR_STRAVA_CLIENT_ID";
        /// <summary>
        /// Paired with ClientId_Strava when talking to Strava's OAuth endpoints.
        /// </summary>
        public const string ClientSecret_Strava = "YOUR_STRAVA_CLIENT_SECRET";

        //Redirect URL & URL Scheme
        public const string RedirecUrl_Strava = "myapp://myapp.com";

        //Scopes
        public const string Scope_Strava = "activity:read,activity:write";

        //URLs
        public const string AuthorizeUrl_Strava = "https://www.strava.com/api/v3/oauth/authorize";
        #endregion Strava
    }
}
