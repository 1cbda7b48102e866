// Stand-in for Xamarin.Auth's OAuth1Authenticator (and its OAuth 1.0a signing helper OAuth1).
// It runs the real OAuth 1.0a flow over HTTP against the endpoints it is given: request token (with
// RequestParameters), authorize (user name and password posted to the authorize endpoint, as the
// login form does), access token; every parameter of the access-token answer lands in the
// Account's Properties. The login screen (GetUI) lives in OAuth1Authenticator.UI.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public partial class OAuth1Authenticator
    {
        readonly string _consumerKey, _consumerSecret;
        readonly Uri _requestTokenUrl, _authorizeUrl, _accessTokenUrl, _callbackUrl;
        readonly Func<IDictionary<string, string>, Task<string>> _getUsernameAsync;

        public OAuth1Authenticator(string consumerKey, string consumerSecret, Uri requestTokenUrl, Uri authorizeUrl,
            Uri accessTokenUrl, Uri callbackUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null,
            Uri logoutUrl = null)
        {
            _consumerKey = consumerKey;
            _consumerSecret = consumerSecret;
            _requestTokenUrl = requestTokenUrl;
            _authorizeUrl = authorizeUrl;
            _accessTokenUrl = accessTokenUrl;
            _callbackUrl = callbackUrl;
            _getUsernameAsync = getUsernameAsync;
        }

        public bool ClearCookiesBeforeLogin { get; set; }
        public string Title { get; set; }
        public string HttpMethod { get; set; } = "GET";
        public Dictionary<string, string> RequestParameters { get; } = new Dictionary<string, string>();

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        /// <summary>
        /// Runs the whole flow with the credentials typed in the login screen and raises Completed,
        /// authenticated or not.
        /// </summary>
        public async Task LoginAsync(string username, string password) => OnCompleted(await SignInAsync(username, password));

        /// <summary>
        /// The account the flow gives, or null for wrong credentials, a refused token or an unreachable server.
        /// </summary>
        public async Task<Account> SignInAsync(string username, string password)
        {
            try
            {
                return await AuthenticateAsync(username, password);
            }
            catch (HttpRequestException ex)
            {
                Console.WriteLine("OAuth1Authenticator: " + ex.Message);
                return null;
            }
        }

        public void OnCompleted(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));

        /// <summary>The user left the login screen.</summary>
        public void OnCancelled() => OnCompleted(null);

        async Task<Account> AuthenticateAsync(string username, string password)
        {
            // A new client each login, so no cookie of an earlier login survives.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

            var parameters = new Dictionary<string, string>(RequestParameters) { ["oauth_callback"] = _callbackUrl.AbsoluteUri };
            var requestToken = await SendSignedAsync(http, _requestTokenUrl, parameters, null, null);
            if (requestToken == null || !requestToken.TryGetValue("oauth_token", out var token))
                return null;
            requestToken.TryGetValue("oauth_token_secret", out var tokenSecret);

            // The login form: posted to the authorize page, which redirects to the callback with the verifier.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["oauth_token"] = token,
                ["username"] = username ?? "",
                ["password"] = password ?? ""
            });
            using var authorized = await http.PostAsync(_authorizeUrl, form);
            var location = authorized.Headers.Location;
            if (location == null)
                return null;
            if (!location.IsAbsoluteUri)
                location = new Uri(_authorizeUrl, location);
            var callback = OAuth1.ParseQuery(location.Query);
            if (!callback.TryGetValue("oauth_verifier", out var verifier))
                return null;

            var access = await SendSignedAsync(http, _accessTokenUrl,
                new Dictionary<string, string> { ["oauth_verifier"] = verifier }, token, tokenSecret);
            if (access == null || !access.ContainsKey("oauth_token"))
                return null;

            var name = _getUsernameAsync != null ? await _getUsernameAsync(access) : username;
            return new Account(name, access);
        }

        async Task<Dictionary<string, string>> SendSignedAsync(HttpClient http, Uri url, Dictionary<string, string> parameters,
            string token, string tokenSecret)
        {
            var method = string.Equals(HttpMethod, "POST", StringComparison.OrdinalIgnoreCase) ? "POST" : "GET";
            var oauthParams = parameters.Where(p => p.Key.StartsWith("oauth_")).ToDictionary(p => p.Key, p => p.Value);
            var otherParams = parameters.Where(p => !p.Key.StartsWith("oauth_")).ToDictionary(p => p.Key, p => p.Value);

            var target = url;
            HttpContent body = null;
            if (method == "POST")
                body = new FormUrlEncodedContent(otherParams);
            else if (otherParams.Count > 0)
                target = new Uri(url.AbsoluteUri + (url.Query.Length > 0 ? "&" : "?") + OAuth1.FormatQuery(otherParams));

            var header = OAuth1.GetAuthorizationHeader(method, target, _consumerKey, _consumerSecret, token, tokenSecret,
                method == "POST" ? parameters : oauthParams);
            using var request = new HttpRequestMessage(new System.Net.Http.HttpMethod(method), target) { Content = body };
            request.Headers.TryAddWithoutValidation("Authorization", header);
            using var response = await http.SendAsync(request);
            if (response.StatusCode != HttpStatusCode.OK)
                return null;
            return OAuth1.ParseQuery(await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// OAuth 1.0a request signing (RFC 5849, HMAC-SHA1).
    /// </summary>
    public static class OAuth1
    {
        static string EncodeString(string value) => Uri.EscapeDataString(value ?? "");

        /// <summary>Parses a query string or a form body ('?' optional, '+' is a space).</summary>
        public static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var key = Decode(i < 0 ? pair : pair.Substring(0, i));
                result[key] = i < 0 ? "" : Decode(pair.Substring(i + 1));
            }
            return result;
        }

        public static string FormatQuery(IEnumerable<KeyValuePair<string, string>> parameters) =>
            string.Join("&", parameters.Select(p => EncodeString(p.Key) + "=" + EncodeString(p.Value)));

        static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

        /// <summary>
        /// The signature base string of a request: its method, its URL without query, and every
        /// parameter (the URL's query, the given ones: form fields and oauth_* values) sorted.
        /// </summary>
        static string GetSignatureBaseString(string method, Uri url, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var all = ParseQuery(url.Query).Concat(parameters ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Where(p => p.Key != "oauth_signature")
                .Select(p => new KeyValuePair<string, string>(EncodeString(p.Key), EncodeString(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value);
            return method.ToUpperInvariant() + "&" + EncodeString(url.GetLeftPart(UriPartial.Path)) + "&" + EncodeString(string.Join("&", all));
        }

        static string GetSignature(string baseString, string consumerSecret, string tokenSecret)
        {
            using var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(EncodeString(consumerSecret) + "&" + EncodeString(tokenSecret)));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
        }

        /// <summary>
        /// The Authorization header of a signed request. extraParams are the form fields of the body
        /// and any oauth_* values (oauth_callback, oauth_verifier) to send; the URL's query is signed too.
        /// </summary>
        public static string GetAuthorizationHeader(string method, Uri url, string consumerKey, string consumerSecret,
            string token, string tokenSecret, IDictionary<string, string> extraParams = null)
        {
            var oauth = new Dictionary<string, string>
            {
                ["oauth_consumer_key"] = consumerKey,
                ["oauth_nonce"] = Guid.NewGuid().ToString("N"),
                ["oauth_signature_method"] = "HMAC-SHA1",
                ["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
                ["oauth_version"] = "1.0"
            };
            if (!string.IsNullOrEmpty(token))
                oauth["oauth_token"] = token;
            if (extraParams != null)
                foreach (var p in extraParams.Where(p => p.Key.StartsWith("oauth_")))
                    oauth[p.Key] = p.Value;

            var signed = oauth.Concat(extraParams?.Where(p => !p.Key.StartsWith("oauth_")) ?? Enumerable.Empty<KeyValuePair<string, string>>());
            oauth["oauth_signature"] = GetSignature(GetSignatureBaseString(method, url, signed), consumerSecret, tokenSecret);
            return "OAuth " + string.Join(", ", oauth.Select(p => EncodeString(p.Key) + "=\"" + EncodeString(p.Value) + "\""));
        }
    }
}
