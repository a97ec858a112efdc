using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalriLin.Constants;

namespace RalriLin.Common
{
    /// <summary>
    /// The region the data layer works for: the shop's web API address of the country and the
    /// culture its dates and amounts are read in.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The one setting that says where the shop's web API is (its base URL); the host and the
        /// tests point it at this machine.
        /// </summary>
        public const string ServiceAddressVariable = "IXTALIA_API_URL";

        public static string WSS2V3IPAddress { get; set; }

        public static string Culture { get; set; }

        static readonly Dictionary<string, string> customErrorMessages = new Dictionary<string, string>
        {
            { ErrorReasonCodes.FavouriteLimitReached, "You have saved as many items as you can." },
            { ErrorReasonCodes.FavouriteAlreadySaved, "This item is already saved." }
        };

        /// <summary>
        /// The text shown for an error code the app words itself; any other code is returned as
        /// it is.
        /// </summary>
        public static string GetCustomErrorMessage(string code)
        {
            return customErrorMessages.TryGetValue(code, out string message) ? message : code;
        }
    }

    /// <summary>
    /// Sets the country the repository calls are for: the web API serves each country under its
    /// own path of the service address.
    /// </summary>
    public static class CountryInformation
    {
        public static void SetCountry(string countryCode)
        {
            string baseUrl = Environment.GetEnvironmentVariable(Constants.ServiceAddressVariable);
            Constants.WSS2V3IPAddress = string.IsNullOrEmpty(baseUrl) || string.IsNullOrEmpty(countryCode)
                ? null
                : baseUrl.TrimEnd('/') + "/" + countryCode.ToLowerInvariant() + "/";
        }
    }

    /// <summary>
    /// Sets the culture of a country (UK, ES, IE, IN, PT, NL, AU, MX, PL, IC, IT).
    /// </summary>
    public static class CultureInformation
    {
        static readonly Dictionary<string, string> cultures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "UK", "en-GB" }, { "IE", "en-IE" }, { "IN", "en-IN" }, { "AU", "en-AU" }, { "ES", "es-ES" }, { "IC", "es-ES" },
            { "MX", "es-MX" }, { "PT", "pt-PT" }, { "NL", "nl-NL" }, { "PL", "pl-PL" }, { "IT", "it-IT" }
        };

        public static void SetCulture(string countryCode)
        {
            Constants.Culture = countryCode != null && cultures.TryGetValue(countryCode, out string culture) ? culture : "en-GB";
        }
    }

    /// <summary>
    /// Whether the shop's web API answers at all.
    /// </summary>
    public static class PingInternet
    {
        public static async Task<bool> PingNet()
        {
            try
            {
                await WebApi.Get<JToken>("ping");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The server refused the member's access token because it has expired.
    /// </summary>
    public class AccessTokenExpiredException : ApplicationException
    {
        public AccessTokenExpiredException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Calls the shop's web API (JSON over HTTP) at the country's service address and turns its
    /// failures into what the callers catch: a timeout into TimeoutException, no connection into
    /// WebException, an error answer into ApplicationException carrying the server's message and
    /// error code (AccessTokenExpiredException when the token has expired).
    /// </summary>
    public static class WebApi
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static async Task<T> Get<T>(string path, string accessToken = null)
        {
            return (T)await Send(typeof(T), HttpMethod.Get, path, null, accessToken);
        }

        public static async Task<T> Post<T>(string path, object body, string accessToken = null)
        {
            return (T)await Send(typeof(T), HttpMethod.Post, path, body, accessToken);
        }

        public static Task<object> Post(Type resultType, string path, object body, string accessToken)
        {
            return Send(resultType, HttpMethod.Post, path, body, accessToken);
        }

        /// <summary>
        /// The query text of the given name/value pairs, values escaped; null values are left out.
        /// </summary>
        public static string Query(params (string Name, object Value)[] values)
        {
            var parts = new List<string>();
            foreach (var (name, value) in values)
            {
                if (value != null)
                {
                    parts.Add(name + "=" + Uri.EscapeDataString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
                }
            }
            return string.Join("&", parts);
        }

        static async Task<object> Send(Type resultType, HttpMethod method, string path, object body, string accessToken)
        {
            // The answer always comes later, never before the call has returned to its caller (a
            // local server may answer at once): callers such as FranchiseFormActivity go on setting
            // up between the call and its answer, as they do on the phone.
            await Task.Yield();
            if (string.IsNullOrEmpty(Constants.WSS2V3IPAddress))
            {
                throw new WebException("No service address is set.", WebExceptionStatus.NameResolutionFailure);
            }
            using (var request = new HttpRequestMessage(method, Constants.WSS2V3IPAddress + path))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body, settings), Encoding.UTF8, "application/json");
                }
                if (!string.IsNullOrEmpty(accessToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                }
                HttpResponseMessage response;
                try
                {
                    response = await client.SendAsync(request);
                }
                catch (TaskCanceledException e)
                {
                    throw new TimeoutException("The server did not answer in time.", e);
                }
                catch (HttpRequestException e)
                {
                    throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null);
                }
                using (response)
                {
                    string text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw ErrorOf(response.StatusCode, text);
                    }
                    return JsonConvert.DeserializeObject(text, resultType);
                }
            }
        }

        /// <summary>
        /// An error answer is {"ErrorCode": "...", "Message": "..."}: the exception's message is
        /// the custom text of the code when the app words it, else the server's message with the
        /// code (the code alone when there is no message).
        /// </summary>
        static Exception ErrorOf(HttpStatusCode status, string text)
        {
            string code = null;
            string message = null;
            try
            {
                JObject error = JObject.Parse(text);
                code = (string)error["ErrorCode"];
                message = (string)error["Message"];
            }
            catch (JsonException)
            {
            }
            if (code == null)
            {
                return new ApplicationException(string.IsNullOrEmpty(text) ? status.ToString() : text);
            }
            if (code == ErrorReasonCodes.AccessTokenExpired)
            {
                return new AccessTokenExpiredException(message);
            }
            string custom = Constants.GetCustomErrorMessage(code);
            if (custom != code)
            {
                return new ApplicationException(custom);
            }
            if (string.IsNullOrEmpty(message))
            {
                return new ApplicationException(code);
            }
            return new ApplicationException(message.Contains(code) ? message : message + " (" + code + ")");
        }
    }
}

namespace RalriLin.Constants
{
    /// <summary>
    /// The error codes of the shop's web API that the app acts on.
    /// </summary>
    public static class ErrorReasonCodes
    {
        public const string NoStores = "1005";
        public const string NoSearchResults = "1043";
        public const string NoSearchResultsForFilter = "1017";
        public const string ResendEmailToken = "1190";
        public const string AccountAlreadyActive = "1191";
        public const string EmailExistsOrUnverified = "1202";
        public const string GdprConsentMissing = "1214";
        public const string FavouriteNotAllowed = "1235";
        public const string LoginFailed = "1240";
        public const string EmailLinkExpired = "1241";
        public const string EmailLinkInvalid = "1242";
        public const string GdprAgeNotConfirmed = "1400";
        public const string ReCaptchaRequired = "1410";
        public const string FavouriteLimitReached = "FAVOURITE1198";
        public const string FavouriteAlreadySaved = "FAVOURITE1199";
        public const string AccessTokenExpired = "TOKEN401";
        public const string NotFound = "1004";
        public const string InvalidRequest = "1001";
        public const string Unauthorised = "1003";
    }
}
