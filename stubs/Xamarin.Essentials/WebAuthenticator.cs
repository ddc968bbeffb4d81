// Stand-in for Xamarin.Essentials WebAuthenticator and AppleSignInAuthenticator: a plain HTTP client plays the phone's
// browser. It opens the sign-in page and takes the result from a redirect to the app's callback; nothing is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        static readonly HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            using (var response = await browser.GetAsync(url))
            {
                var status = (int)response.StatusCode;
                var location = response.Headers.TryGetValues("Location", out var values) ? values.FirstOrDefault() : null;
                if (status >= 300 && status < 400 && location != null
                    && Uri.TryCreate(location, UriKind.Absolute, out var target)
                    && string.Equals(target.Scheme, callbackUrl.Scheme, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(target.Host, callbackUrl.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return new WebAuthenticatorResult(ParseParameters(location));
                }
            }
            // The page never came back to the app: as if the user closed the browser.
            throw new TaskCanceledException("The user cancelled the sign-in.");
        }

        // Query and fragment parameters of the callback address, URL-decoded; the fragment's win on a repeated name.
        static IDictionary<string, string> ParseParameters(string location)
        {
            var properties = new Dictionary<string, string>();
            var hash = location.IndexOf('#');
            var beforeHash = hash < 0 ? location : location.Substring(0, hash);
            var question = beforeHash.IndexOf('?');
            var query = question < 0 ? string.Empty : beforeHash.Substring(question + 1);
            var fragment = hash < 0 ? string.Empty : location.Substring(hash + 1);
            foreach (var pair in (query + "&" + fragment).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                properties[name] = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
            return properties;
        }
    }

    public class WebAuthenticatorResult
    {
        internal WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, string> Properties { get; }

        public string IdToken => Properties.TryGetValue("id_token", out var token) ? token : null;
    }

    public static class AppleSignInAuthenticator
    {
        const string CallbackUrl = "rentavik://apple";

        // The sign-in page is the one at RENTAVIK_SERVER + "/apple/authorize"; the requested scopes and the callback go in the query.
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Options options)
        {
            var scopes = new List<string>();
            if (options.IncludeFullNameScope)
            {
                scopes.Add("name");
            }
            if (options.IncludeEmailScope)
            {
                scopes.Add("email");
            }
            var server = Environment.GetEnvironmentVariable("RENTAVIK_SERVER")
                ?? throw new InvalidOperationException("RENTAVIK_SERVER is not set.");
            var url = server.TrimEnd('/') + "/apple/authorize?redirect_uri=" + Uri.EscapeDataString(CallbackUrl)
                + "&scope=" + Uri.EscapeDataString(string.Join(" ", scopes));
            return WebAuthenticator.AuthenticateAsync(new Uri(url), new Uri(CallbackUrl));
        }

        public class Options
        {
            public bool IncludeEmailScope { get; set; }

            public bool IncludeFullNameScope { get; set; }
        }
    }
}
