/*
 * Reads a JWT kept in the ZENNETRAToken cookie setting, decides whether it is expired or about to
 * expire, and builds region-specific server URLs from its country claim. Login and refresh post
 * form data to the login endpoint with a new cookie container. They then write the returned
 * Authorization cookie, and optionally a refresh token, back into ApplicationConfigSettings, which
 * every other member reads. Verify sends the stored cookie to the verify endpoint. UserAgentString
 * builds a descriptive User-Agent once and caches it for the clients created here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    using Microsoft.IdentityModel.Tokens;
    using Newtonsoft.Json.Linq;
    using System.IdentityModel.Tokens.Jwt;

    public static class ZENNETRAAuth
    {
        #region Auth Logic

        /// <summary>
        /// Safety margin: a token whose ValidTo falls within the next 60 minutes already counts as
        /// expired.
        /// </summary>
        static readonly TimeSpan CheckTimeAhead = TimeSpan.FromMinutes(60);

        /// <summary>
        /// Re-reads and re-parses the stored cookie on every call; nothing is cached.
        /// </summary>
        public static bool IsExpired() => GetJwtTokenAndCheckIfExpired().isExpired;

        private const string BearerHeader = "Bearer ";

        public static string RegionalWebSocketURL
        {
            get
            {

                // Requires a stored, parseable token, because GetJwtToken returns null otherwise
                // and reading Payload then throws.
                var payload = GetJwtToken().Payload;
                string countryCode;
                // A missing claim or a non-string claim value leaves countryCode null; if the
                // lookup yields null, the exception names the raw claim value.
                payload.TryGetValue("X-ZENNETRA-COUNTRY", out var countryCodeObj);
                countryCode = countryCodeObj as string;
                var regionalSubDomain = CountryMappings.GetRegionalSubDomain(countryCode)
                                        ?? throw new Exception("Unknown country code: " + countryCodeObj);
                // The configured URL carries a {REGION} placeholder; Replace substitutes every
                // occurrence, and a URL without it is returned unchanged.
                return ApplicationConfigSettings.WebSocketServerUrl.Replace("{REGION}", regionalSubDomain);
            }
        }

        /// <summary>
        /// Same country-to-region derivation as RegionalWebSocketURL, applied to the big-data post
        /// URL.
        /// </summary>
        public static string RegionalBigDataURL
        {
            get
            {

                var payload = GetJwtToken().Payload;
                string countryCode;
                payload.TryGetValue("X-ZENNETRA-COUNTRY", out var countryCodeObj);
                countryCode = countryCodeObj as string;
                var regionalSubDomain = CountryMappings.GetRegionalSubDomain(countryCode)
                                        ?? throw new Exception("Unknown country code: " + countryCodeObj);
                return ApplicationConfigSettings.BigDataPostUrl.Replace("{REGION}", regionalSubDomain);
            }
        }

        private static (bool isExpired, JwtSecurityToken jwtToken, DateTime tokenExpiredTime) GetJwtTokenAndCheckIfExpired()
        {
            var jwtToken = GetJwtToken();

            // A null token, or a ValidTo not beyond now plus 60 minutes, is expired; e.g. ValidTo
            // at now+30min fails the comparison, so isExpired is true.
            var isExpired = !(jwtToken?.ValidTo is DateTime validTo && validTo > DateTime.UtcNow + CheckTimeAhead);

            // The cookie's own Expired flag is also honoured, and `!= false` makes a missing
            // cookie count as expired.
            if (ApplicationConfigSettings.ZENNETRAToken?.Expired != false)
                isExpired = true;

            // The third value is the earlier of the cookie's Expires and the JWT's ValidTo; if
            // either source is missing, its 0 fallback makes the result a zero-tick DateTime.
            return (
                isExpired,
                jwtToken,
                new DateTime(Math.Min(ApplicationConfigSettings.ZENNETRAToken?.Expires.Ticks ?? 0,
                    jwtToken?.ValidTo.Ticks ?? 0))
            );
        }

        private static JwtSecurityToken GetJwtToken()
        {
            var token = ApplicationConfigSettings.ZENNETRAToken?.Value;
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            // Only an exact leading "Bearer " with one space is stripped, so ReadJwtToken receives
            // the bare compact token.
            if (token.StartsWith(BearerHeader))
            {
                token = token.Substring(BearerHeader.Length);
            }
            try
            {
                var handler = new JwtSecurityTokenHandler();
                // ReadJwtToken only decodes the token; no signature or lifetime validation happens
                // here.
                var jsonToken = handler.ReadJwtToken(token);
                return jsonToken;
            }
            catch (Exception ex)
            {
                // Parse failures are logged and turned into null, which
                // GetJwtTokenAndCheckIfExpired treats as expired.
                Log.Error.Exception($"Cannot parse JwtToken: ", ex);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// The setting overrides a built-in default; the base must end with a slash, since "login"
        /// and "verify" are appended by plain concatenation.
        /// </summary>
        private static string ZENNETRAAuthUrl => string.IsNullOrWhiteSpace(ApplicationConfigSettings.Instance["ZENNETRAAuthUrl"]) ? "https://api-develop.authhost.example/v1/auth/" : ApplicationConfigSettings.Instance["ZENNETRAAuthUrl"];
        private static Uri ZENNETRALoginUrl => new Uri((ZENNETRAAuthUrl + "login").ToString());
        private static Uri ZENNETRAVerifyUrl => new Uri((ZENNETRAAuthUrl + "verify").ToString());

        public static async Task<bool> Verify()
        {
            // An expired or near-expired token returns false locally without any request.
            if (GetJwtTokenAndCheckIfExpired().isExpired)
                return false;

            var url = ZENNETRAVerifyUrl;
            var cookieContainer = new CookieContainer();
            // The stored cookie is sent through the container, so it reaches the verify host only
            // if its domain and path match that URL.
            cookieContainer.Add(ApplicationConfigSettings.ZENNETRAToken);

            HttpResponseMessage response = await CreateHttpClient(url, cookieContainer).GetAsync(url, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);

            // Only 200 counts as verified; any other status gives false.
            return response.StatusCode == HttpStatusCode.OK;
        }

        public static async Task<(bool success, string message)> RefreshZENNETRAToken()
        {
            Log.Info.Write("RefreshZENNETRAToken");

            // Without a stored refresh token no request is made.
            if (string.IsNullOrEmpty(ApplicationConfigSettings.ZENNETRARefreshToken))
            {
                return (false, "Refresh token does not exists.");
            }
            try
            {
                // Posts only the refresh token; LoginCoreSync is called with getRefreshToken true,
                // so a refresh token in the response replaces the stored one.
                var postData = new Dictionary<string, string>
                {
                    { "refreshToken", ApplicationConfigSettings.ZENNETRARefreshToken }
                };
                // this will have UI block
                return await LoginCoreSync(true, postData);
            }
            catch (Exception ex)
            {
                // Network errors and JSON parse failures from the login path surface here as the
                // exception message.
                return (false, ex.Message);
            }
        }

        public static async Task<(bool success, string message)> Login(string username, string password, bool getRefreshToken = false)
        {
            Log.Info.Write("Login. User:{0} RefreshToken:{1}", username, getRefreshToken);

            try
            {
                var postData = new Dictionary<string, string>
                {
                    { "username", username },
                    { "password", password },
                    {"createRefreshToken",getRefreshToken.ToString().ToLower()},
                };

                return await LoginCore(getRefreshToken, postData);
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        public static async Task<(bool success, string message)> Login(string accessCode, bool getRefreshToken = false)
        {
            // The access code itself is never logged; a fixed placeholder text is written instead.
            Log.Info.Write("Login by accessCode:{0} RefreshToken:{1}", "(NOT SHOWN FOR SECURITY REASON)", getRefreshToken);

            try
            {

                var postData = new Dictionary<string, string>
                {
                    {"zennetraAccessToken", accessCode},
                    {"createRefreshToken", getRefreshToken.ToString().ToLower()}
                };

                return await LoginCore(getRefreshToken, postData);
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        private static async Task<(bool success, string message)> LoginCore(bool getRefreshToken, Dictionary<string, string> postData)
        {
            var loginApiUri = ZENNETRALoginUrl;
            // A new container per login means only cookies set by this response are read back
            // below.
            var cookieContainer = new CookieContainer();
            var response = await Post(loginApiUri, postData, cookieContainer);
            // Only the listed statuses map to specific failures; every other status, including
            // other server errors, goes to default and is judged solely by whether an
            // Authorization cookie came back.
            switch (response.StatusCode)
            {
                case HttpStatusCode.ExpectationFailed:
//         Instead, the HTTP status code available to the client returning 417
//         for incorrect login credentials.
                    return (false, TranslationManager.Instance.Translate(2582, "Invalid user name or password.\t"));

                case HttpStatusCode.NotFound:
                    return (false, TranslationManager.Instance.Translate(11636, "Remote system error"));

                case HttpStatusCode.ProxyAuthenticationRequired:
                    return (false, TranslationManager.Instance.Translate(5440, "Proxy authentication required.\t"));

                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.GatewayTimeout:
                {
                    return (false, TranslationManager.Instance.Translate(6985, @"Error message when it connects to the server but got no response before timing out."));
                }

                default:
                    // Overwrites the stored token unconditionally, so a response without the
                    // cookie clears any previous token to null.
                    ApplicationConfigSettings.ZENNETRAToken = cookieContainer.GetCookies(loginApiUri).Cast<Cookie>().FirstOrDefault(c => c.Name == "Authorization");
                    if (ApplicationConfigSettings.ZENNETRAToken == null)
                    {
                        // A missing Authorization cookie is reported to the user with the
                        // password-expired message.
                        return (false, TranslationManager.Instance.Translate(5262, "Your password has expired. Please change it now.\t"));
                    }
                    if (getRefreshToken)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // The stored refresh token changes only when the JSON body holds a
                        // non-empty string; otherwise the previous one is kept. A body that is not
                        // JSON makes JObject.Parse throw, which the public callers catch.
                        if (JObject.Parse(result)["refreshToken"]?.Value<string>() is { Length: > 0 } refreshToken)
                        {
                            ApplicationConfigSettings.ZENNETRARefreshToken = refreshToken;
                        }
                    }
                    return (true, TranslationManager.Instance.Translate(11047, "Successful"));
            }

        }

        /// <summary>
        /// Mirrors LoginCore's status handling, so changes should go to both. The request goes
        /// through PostSync, which blocks the calling thread until the response arrives; only the
        /// body read is awaited.
        /// </summary>
        private static async Task<(bool success, string message)> LoginCoreSync(bool getRefreshToken, Dictionary<string, string> postData)
        {
            var loginApiUri = ZENNETRALoginUrl;
            var cookieContainer = new CookieContainer();
            var response = PostSync(loginApiUri, postData, cookieContainer);
            switch (response.StatusCode)
            {
                case HttpStatusCode.ExpectationFailed:
//         Instead, the HTTP status code available to the client returning 417
//         for incorrect login credentials.
                    return (false, TranslationManager.Instance.Translate(2582, "Invalid user name or password.\t"));

                case HttpStatusCode.NotFound:
                    return (false, TranslationManager.Instance.Translate(11636, "Remote system error"));

                case HttpStatusCode.ProxyAuthenticationRequired:
                    return (false, TranslationManager.Instance.Translate(5440, "Proxy authentication required.\t"));

                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.GatewayTimeout:
                    {
                        return (false, TranslationManager.Instance.Translate(6985, @"Error message when it connects to the server but got no response before timing out."));
                    }

                default:
                    ApplicationConfigSettings.ZENNETRAToken = cookieContainer.GetCookies(loginApiUri).Cast<Cookie>().FirstOrDefault(c => c.Name == "Authorization");
                    if (ApplicationConfigSettings.ZENNETRAToken == null)
                    {
                        return (false, TranslationManager.Instance.Translate(5262, "Your password has expired. Please change it now.\t"));
                    }
                    if (getRefreshToken)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        if (JObject.Parse(result)["refreshToken"]?.Value<string>() is { Length: > 0 } refreshToken)
                        {
                            ApplicationConfigSettings.ZENNETRARefreshToken = refreshToken;
                        }
                    }
                    return (true, TranslationManager.Instance.Translate(11047, "Successful"));
            }

        }


        private static async Task<HttpResponseMessage> Post(Uri url, IDictionary<string, string> postData, CookieContainer cookieContainer)
        {
            var urlPayload = new FormUrlEncodedContent(postData);
            var client = CreateHttpClient(url, cookieContainer);
            // The handler writes any Set-Cookie headers from the response into cookieContainer,
            // which LoginCore then reads.
            return await client.PostAsync(url, urlPayload).ConfigureAwait(false);
        }

        private static HttpClient CreateHttpClient(Uri url, CookieContainer cookieContainer)
        {
            var httpClientHandler = new HttpClientHandler
            {
                CookieContainer = cookieContainer,
            };

            // BaseAddress is the full endpoint URL, and requests also pass that absolute URL.
            var httpClient = new HttpClient(httpClientHandler)
            {
                BaseAddress = url,
                DefaultRequestHeaders =
                {
                    { "User-Agent", UserAgentString.Value },
                },
            };
            return httpClient;
        }

        private static HttpResponseMessage PostSync(Uri url, IDictionary<string, string> postData,
                                                    CookieContainer cookieContainer)
        {
            var urlPayload = new FormUrlEncodedContent(postData);
            // Unlike CreateHttpClient, this client sends no custom User-Agent header.
            var client = new HttpClient(new HttpClientHandler
            {
                CookieContainer = cookieContainer,
            })
            { BaseAddress = url };
            // Blocking on Result wraps request failures in an AggregateException, whose Message
            // the refresh caller returns.
            return client.PostAsync(url, urlPayload).Result;
        }
    }

    public static class UserAgentString
    {
        /// <summary>
        /// With PublicationOnly, concurrent first reads may each run GetValue but only one result
        /// is stored; an exception is not cached, so the next access retries.
        /// </summary>
        private static Lazy<string> _value = new(GetValue, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        private static string GetValue()
        {
            // GetEntryAssembly can be null, for example under an unmanaged host, hence the
            // fallback to this assembly.
            var version = (System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).GetName().Version;
            // Interactive with ConnectsToService gives "ADMIN TOOL", interactive without it gives
            // "LOCAL", and non-interactive gives "SERVER".
            var process = Environment.UserInteractive
                ? ClientConfig.ConnectsToService
                    ? "ADMIN TOOL"
                    : "LOCAL"
                : "SERVER";
            var osVersion = Environment.OSVersion.VersionString;
            var osBits = Environment.Is64BitOperatingSystem ? "64bits" : "32bits";
            // If PROCESSOR_IDENTIFIER is unset this is null, and interpolation renders it as empty
            // text.
            var cpuInfo = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            var processBits = Environment.Is64BitProcess ? "64bits" : "32bits";
            var cpcCount = Environment.ProcessorCount;
            return $"DMSi/{version} ({process}; {osVersion} {osBits}; {cpuInfo} {processBits}; CPUs={cpcCount}; .NET/{Environment.Version})";
        }
        public static string Value => _value.Value;
    }
}
