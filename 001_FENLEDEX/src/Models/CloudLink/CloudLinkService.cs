/*
 * A single shared instance holds the client id, client secret and access token that every call
 * uses. The required order is ClientRegstration, then GetAccessToken, then the API calls;
 * GetAccessToken returns Error without a client id. Each request goes through Send, which
 * serialises calls on a lock, attaches the bearer token and user agent, and deserialises the JSON
 * answer. A 401 answer clears the token and yields AccessTokenError, so the caller knows to fetch
 * a token again. Every other failure, including exceptions and timeouts, is logged and yields
 * Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Library.CloudLinkService
{
    /// <summary>
    /// Client of the cloud photo service: application sign-in (client registration, access
    /// token), the list of services, sign-in to a service, its files and their download URLs.
    /// Each call answers with a CLStatus; AccessTokenError asks the caller to sign in again.
    /// </summary>
    public class CloudLinkService
    {
        /// <summary>
        /// AccessTokenError comes only from a 401 answer. ServiceSignInURL is the success status of
        /// LoginWith, with the URL placed in resultMessage.
        /// </summary>
        public enum CLStatus
        {
            OK,
            Error,
            AccessTokenError,
            ServiceSignInURL,
        }

        /// <summary>
        /// Scheme of the URL the service sign-in page calls back with.
        /// </summary>
        public const string OpenCallbackURLScheme = "canonicspl";

        /// <summary>
        /// This query key is read from the sign-in callback URL by IsCallbackStatsCodeSuccess.
        /// </summary>
        private const string StatusCodeKey = "status_code";

        /// <summary>
        /// Application authentication (sign-in) base URL.
        /// </summary>
        public static readonly string AuthUrl = AddressSettings.Get("FENLEDEX_CLOUDLINK_AUTH_URL", "https://auth.cloudlink.example/auth/");

        /// <summary>
        /// Cloud API base URL.
        /// </summary>
        public static readonly string ApiUrl = AddressSettings.Get("FENLEDEX_CLOUDLINK_API_URL", "https://api.cloudlink.example/api");

        private static CloudLinkService _instance;

        /// <summary>
        /// The instance is created lazily on first use. Every caller shares its token and its user
        /// agent.
        /// </summary>
        public static CloudLinkService Instance => _instance ?? (_instance = new CloudLinkService());

        /// <summary>
        /// One client is reused for all requests. A request running past 30 seconds throws, and the
        /// catch blocks turn that into Error.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        /// <summary>
        /// Send locks on this object, so only one request at a time goes through Send.
        /// </summary>
        private readonly object _lock = new object();
        private string _clientId;
        private string _clientSecret;
        /// <summary>
        /// Set only by a successful GetAccessToken. It is cleared by ToStatus on a 401 answer.
        /// </summary>
        private string _accessToken;
        private string _userAgent;

        private CloudLinkService()
        {
        }

        public bool HasAccessToken => !string.IsNullOrEmpty(_accessToken);

        /// <summary>
        /// Whether the sign-in callback URL reports success (status_code=200).
        /// </summary>
        public static bool IsCallbackStatsCodeSuccess(Uri url)
        {
            if (url == null || string.IsNullOrEmpty(url.Query))
            {
                return false;
            }
            // For example, the query "?status_code=200&x=1" splits into "status_code=200" and
            // "x=1".
            foreach (var pair in url.Query.TrimStart('?').Split('&'))
            {
                // Splitting into at most two parts keeps any '=' inside the value. A pair with no
                // '=' is skipped.
                var keyValue = pair.Split(new[] { '=' }, 2);
                if (keyValue.Length == 2 && Uri.UnescapeDataString(keyValue[0]) == StatusCodeKey)
                {
                    // The first status_code pair decides the result: "200" gives true, and "401"
                    // or an empty value gives false.
                    return Uri.UnescapeDataString(keyValue[1]) == "200";
                }
            }
            return false;
        }

        /// <summary>
        /// Application version sent as the user agent until ResetHeaders.
        /// </summary>
        public void SetCcbUserAgent(string appVersion)
        {
            // For example, "1.2.0" becomes "FENLEDEX/1.2.0". A null or empty version removes the
            // header.
            _userAgent = string.IsNullOrEmpty(appVersion) ? null : "FENLEDEX/" + appVersion;
        }

        public void ResetHeaders()
        {
            _userAgent = null;
        }

        /// <summary>
        /// Registers this device and application; keeps the client id and secret.
        /// </summary>
        public CLStatus ClientRegstration(string deviceId, string applicationId)
        {
            // TrimEnd means a base with or without a trailing slash still gives a single slash
            // before "client".
            var status = Send(HttpMethod.Post, AuthUrl.TrimEnd('/') + "/client", false,
                new Dictionary<string, string> { { "device_id", deviceId }, { "app_id", applicationId } }, out ClientResponse response);
            if (status == CLStatus.OK)
            {
                // A success with no client id counts as Error. Any earlier id and secret are kept.
                if (string.IsNullOrEmpty(response?.ClientId))
                {
                    return CLStatus.Error;
                }
                _clientId = response.ClientId;
                _clientSecret = response.ClientSecret;
            }
            return status;
        }

        /// <summary>
        /// Gets the access token of the registered client.
        /// </summary>
        public CLStatus GetAccessToken()
        {
            if (string.IsNullOrEmpty(_clientId))
            {
                // Returns before any request when the client is not registered.
                return CLStatus.Error;
            }
            var status = Send(HttpMethod.Post, AuthUrl.TrimEnd('/') + "/token", false,
                new Dictionary<string, string> { { "client_id", _clientId }, { "client_secret", _clientSecret } }, out TokenResponse response);
            if (status == CLStatus.OK)
            {
                if (string.IsNullOrEmpty(response?.AccessToken))
                {
                    return CLStatus.Error;
                }
                // The token is replaced only on success. A failed refresh leaves the old token in
                // place.
                _accessToken = response.AccessToken;
            }
            return status;
        }

        public CLStatus GetServiceInfoList(ref ServicesResponse response)
        {
            var status = Send(HttpMethod.Get, ApiUrl + "/services", true, null, out ServicesResponse result);
            // response is overwritten on every call, and it is null whenever the status is not OK.
            response = result;
            return status;
        }

        /// <summary>
        /// URL of the sign-in page of the service (status ServiceSignInURL), or of the callback
        /// when already signed in.
        /// </summary>
        public CLStatus LoginWith(string serviceId, ref string resultMessage)
        {
            var status = Send(HttpMethod.Get, ServiceUrl(serviceId, "login"), true, null, out FileResponse result);
            if (status == CLStatus.OK)
            {
                if (string.IsNullOrEmpty(result?.Url))
                {
                    return CLStatus.Error;
                }
                resultMessage = result.Url;
                // A successful answer is reported as ServiceSignInURL so callers know to open
                // resultMessage. A success with an empty Url becomes Error.
                return CLStatus.ServiceSignInURL;
            }
            return status;
        }

        /// <summary>
        /// Signs out of the service; resultMessage is the sign-out page URL.
        /// </summary>
        public CLStatus DeleteAccessToken(string serviceId, ref string resultMessage)
        {
            var status = Send(HttpMethod.Delete, ServiceUrl(serviceId, "login"), true, null, out FileResponse result);
            if (status == CLStatus.OK)
            {
                // resultMessage stays unchanged on failure, and it may become null on success.
                resultMessage = result?.Url;
            }
            return status;
        }

        /// <summary>
        /// resultMessage is the user id at the service (empty when not signed in).
        /// </summary>
        public CLStatus GetUserInfo(string serviceId, ref string resultMessage)
        {
            var status = Send(HttpMethod.Get, ServiceUrl(serviceId, "user"), true, null, out UserResponse result);
            if (status == CLStatus.OK)
            {
                resultMessage = result?.UserId;
            }
            return status;
        }

        public CLStatus GetFileList(string serviceId, int count, string directoryId, int page, ref FileListResponse response)
        {
            // For example, a null directoryId with count 20 and page 1 gives
            // "files?directory=&count=20&page=1". count and page are sent as given.
            var url = ServiceUrl(serviceId, "files")
                + "?directory=" + Uri.EscapeDataString(directoryId ?? string.Empty)
                + "&count=" + count
                + "&page=" + page;
            var status = Send(HttpMethod.Get, url, true, null, out FileListResponse result);
            response = result;
            return status;
        }

        public CLStatus GetFileDownloadURL(string serviceId, string fileId, ref FileResponse response)
        {
            var url = ServiceUrl(serviceId, "download") + "?id=" + Uri.EscapeDataString(fileId ?? string.Empty);
            var status = Send(HttpMethod.Get, url, true, null, out FileResponse result);
            response = result;
            return status;
        }

        /// <summary>
        /// Saves the file at url to localPath.
        /// </summary>
        public CLStatus DownloadFile(string url, string localPath)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(localPath))
            {
                return CLStatus.Error;
            }
            try
            {
                // This request goes straight to the client rather than through Send. The token is
                // attached only when one is held.
                using (var request = CreateRequest(HttpMethod.Get, url, HasAccessToken))
                using (var response = _httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // A failing status returns before any file is created. A 401 answer also
                        // clears the token here.
                        return ToStatus(response.StatusCode);
                    }
                    // File.Create replaces any existing file at localPath.
                    using (var file = File.Create(localPath))
                    {
                        response.Content.CopyToAsync(file).GetAwaiter().GetResult();
                    }
                }
                return CLStatus.OK;
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                return CLStatus.Error;
            }
        }

        private static string ServiceUrl(string serviceId, string action)
        {
            // serviceId is escaped as one path segment. A null id gives an empty segment
            // ("services//login").
            return ApiUrl + "/services/" + Uri.EscapeDataString(serviceId ?? string.Empty) + "/" + action;
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string url, bool withToken)
        {
            var request = new HttpRequestMessage(method, url);
            // When withToken is true but no token is held, the request goes out without an
            // Authorization header.
            if (withToken && HasAccessToken)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            }
            if (_userAgent != null)
            {
                // TryAddWithoutValidation adds the value without the header parser checking its
                // format.
                request.Headers.TryAddWithoutValidation("User-Agent", _userAgent);
            }
            return request;
        }

        /// <summary>
        /// Sends the request (form fields when given) and reads the JSON answer.
        /// </summary>
        private CLStatus Send<T>(HttpMethod method, string url, bool withToken, Dictionary<string, string> form, out T result) where T : class
        {
            // result stays null unless the method returns OK.
            result = null;
            try
            {
                lock (_lock)
                {
                    using (var request = CreateRequest(method, url, withToken))
                    {
                        if (form != null)
                        {
                            // Form fields are sent as a URL-encoded body. A null form sends no
                            // body.
                            request.Content = new FormUrlEncodedContent(form);
                        }
                        using (var response = _httpClient.SendAsync(request).GetAwaiter().GetResult())
                        {
                            if (!response.IsSuccessStatusCode)
                            {
                                DebugLog.Info(this, "[CloudLink] " + method + " " + url + " : " + (int)response.StatusCode);
                                return ToStatus(response.StatusCode);
                            }
                            // A JSON parse error throws inside the try, so the call returns Error
                            // with result null.
                            var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            result = JSonUtils.Deserialize<T>(json);
                            return CLStatus.OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                return CLStatus.Error;
            }
        }

        private CLStatus ToStatus(HttpStatusCode statusCode)
        {
            // Only 401 clears the token, so HasAccessToken becomes false. Any other failing code,
            // such as 500, maps to Error.
            if (statusCode == HttpStatusCode.Unauthorized)
            {
                // the token is no longer valid: sign in again
                _accessToken = null;
                return CLStatus.AccessTokenError;
            }
            return CLStatus.Error;
        }
    }
}
