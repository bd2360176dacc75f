/*
 * Sends HTTP requests to a Hydra/JSON-LD back end and turns each outcome into an
 * ApiServiceResponse, mostly instead of throwing. Each public SendAsync or SendMultipartAsync
 * overload forwards to a private recursive twin that carries a Bad Gateway retry count and an
 * afterRefresh flag. The twin builds headers with GetHydraHeaders and sends. On 401 it refreshes
 * the token once and resends; on 502 it waits and resends. Other failures become an error message
 * through DeserializeError, and successes are deserialized. Thrown exceptions go to
 * TryRestoreConnectionAsync, which can show a connection pop-up through the navigation service and
 * replay the call, so SetNavigationService must be called before that path is reached.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using TelnoZa.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelnoZa.Extentions;
using System.Net;
using System.Net.Http.Headers;
using Prism.Navigation;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Net.Mime;
using System.IO;
using TelnoZa.Contracts;
using TelnoZa.Localization;

namespace TelnoZa.Services
{
    /// <summary>
    /// Instance state is shared by every request made through it: the client's default
    /// Authorization header, kept in step with the auth service's token, and the pending connection
    /// pop-up in ConnectionTCS.
    /// </summary>
    public class BaseAPI : IBaseAPI
    {
        /// <summary>
        /// The back end's address (TELNOZA_API_URL) in place of https://shop.example; unset, the code's address stays.
        /// </summary>
        private static readonly Uri ApiUrl = Uri.TryCreate(Environment.GetEnvironmentVariable("TELNOZA_API_URL"), UriKind.Absolute, out var apiUrl) ? apiUrl : null;

        /// <summary>
        /// Optional; when null, a 401 is never retried and the default Authorization header is
        /// never changed by this class.
        /// </summary>
        private readonly IAuthService AuthService;
        private readonly ILogService _logService;

        /// <summary>
        /// Set through SetNavigationService rather than the constructor; CheckConnectionAsync calls
        /// NavigateAsync on it, so it has to be set before any request can fall into the
        /// connection-recovery path.
        /// </summary>
        private INavigationService NavigationService;
        /// <summary>
        /// Holds the pop-up that is currently open, if any, so that several requests failing at
        /// once all await the same user answer instead of each opening a pop-up.
        /// </summary>
        private TaskCompletionSource<bool> ConnectionTCS { get; set; }

        /// <summary>
        /// The Authorization entry in its DefaultRequestHeaders serves as the current token:
        /// GetHydraHeaders reads it, and AuthService_TokenChanged writes it.
        /// </summary>
        public HttpClient Client { get; }

        public BaseAPI(HttpClient client, ILogService logService, IAuthService authService = null)
        {
            Client = client;
            _logService = logService;
            AuthService = authService;
            if (AuthService != null)
            {
                // The subscription keeps the client's default header current; the retry after a
                // refresh depends on it, because it reads the new token back from that header.
                AuthService.TokenChanged += AuthService_TokenChanged;
            }
        }

        private void AuthService_TokenChanged(object sender, TokenChangedEventArgs e)
        {
            _logService.Trace(nameof(BaseAPI), $"AuthService_TokenChanged - IsNull:{string.IsNullOrWhiteSpace(e?.Token)}");
            // A null or blank token removes the header, so requests made after a logout carry no
            // Authorization entry.
            if (e.Token.IsNullOrWhiteSpace())
            {
                Client.DefaultRequestHeaders.Authorization = null;
            }
            else
            {
                Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", e.Token);
            }
        }

        #region Public
        public void SetNavigationService(INavigationService navigationService)
        {
            _logService.Trace(nameof(BaseAPI), "SetNavigationService");
            NavigationService = navigationService;
        }
        #endregion
        /// <summary>
        /// Builds a fresh dictionary on every call; callers and the send methods may change it, for
        /// example to replace Authorization after a refresh, without affecting the client.
        /// </summary>
        public Dictionary<string, string> GetHydraHeaders()
        {
            _logService.Trace(nameof(BaseAPI), "GetHydraHeaders()");
            // The UI culture name, such as "en-US", is sent so the server can localize the
            // messages that DeserializeError later shows.
            string culture = LocalizationResource.Culture.Name;
            var headers = new Dictionary<string, string>
            {
                { "Accept", "application/ld+json" },
                { "Accept-Language", culture }
            };
            if (Client.DefaultRequestHeaders.Authorization != null)
            {
                // Copies the default header as "Scheme Parameter", for example "Bearer abc", so it
                // is sent explicitly as a per-request header together with the dictionary's other
                // entries.
                headers.Add("Authorization", $"{Client.DefaultRequestHeaders.Authorization.Scheme} {Client.DefaultRequestHeaders.Authorization.Parameter}");
            }

            return headers;
        }

        /// <summary>
        /// Turns the readable public and non-public instance properties of an object into a
        /// form-encoded query string with a leading "?". For example, an object with Page = 2 and
        /// Name = null gives "?Page=2&amp;Name=", because null values become empty strings.
        /// </summary>
        protected string GetParameterStr(object s)
        {
            _logService.Trace(nameof(BaseAPI), $"GetParameterStr({s?.GetType()?.Name})");
            try
            {
                // GetRuntimeProperties also includes non-public and inherited properties; a null
                // argument throws here and falls to the catch, which returns "".
                var props = s.GetType().GetRuntimeProperties();
                var content = new List<KeyValuePair<string, string>>();
                foreach (var p in props)
                {
                    if (p.CanRead)
                    {
                        var value = (p.GetValue(s)?.ToString()) ?? "";
                        content.Add(new KeyValuePair<string, string>(p.Name, value));
                    }
                }

                var c = new FormUrlEncodedContent(content);
                // Blocks on ReadAsStringAsync; the content is already in memory, and the encoder
                // escapes reserved characters in names and values.
                var param = $"?{c.ReadAsStringAsync().Result}";
                _logService.Trace(nameof(BaseAPI), $"GetParameterStr({s?.GetType()?.Name}) - {param}");
                return param;

            }
            catch (Exception ex)
            {
                _logService.Warn(nameof(BaseAPI), $"GetParameterStr({s?.GetType()?.Name})", ex);
                return "";
            }
        }

        /// <summary>
        /// Passing refreshIfUnauthorize = false sets afterRefresh to true from the start, so a 401
        /// is returned as an error without any token refresh. The retry budget starts at 5, which
        /// allows up to 5 resends after the first attempt.
        /// </summary>
        public Task<ApiServiceResponse> SendAsync(string url, RequestMethodType type = RequestMethodType.GET, object body = null,
            Dictionary<string, string> headers = null, bool refreshIfUnauthorize = true, CancellationToken cancellationToken = default)
            => SendAsync(url, type, body, headers, refreshIfBadGatewayTries: 5, afterRefresh: !refreshIfUnauthorize, cancellationToken: cancellationToken);

        /// <summary>
        /// Recursive worker: each retry calls itself with the same url, body and headers and only
        /// changes refreshIfBadGatewayTries or afterRefresh, so the 401 refresh runs at most once
        /// per call chain.
        /// </summary>
        async Task<ApiServiceResponse> SendAsync(string url, RequestMethodType type, object body,
            Dictionary<string, string> headers, int refreshIfBadGatewayTries, bool afterRefresh, CancellationToken cancellationToken)
        {
            _logService.Trace(nameof(BaseAPI), $"SendAsync({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})");
            try
            {
                // Caller-supplied headers are used as given; only a null dictionary gets the
                // default Accept, Accept-Language and token headers.
                if (headers is null)
                {
                    headers = GetHydraHeaders();
                }
                var response = await ExecuteSendCoreAsync(url, type, body, headers, cancellationToken);
                if (response?.StatusCode != HttpStatusCode.OK)
                {
                    _logService.Info(nameof(BaseAPI), $"SendAsync({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries}) - StatusCode: {response?.StatusCode}");
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized && !afterRefresh)
                {
                    var succeedRefresh = await RefreshTokenAsync(cancellationToken);
                    if (succeedRefresh)
                    {
                        // The refresh has already raised TokenChanged, so the client's default
                        // header now holds the new token; it is copied into this request's own
                        // headers, which otherwise would still carry the old one.
                        headers["Authorization"] = GetHydraHeaders()["Authorization"];
                        return await SendAsync(url, type, body, headers, refreshIfBadGatewayTries, afterRefresh: true, cancellationToken);
                    }
                }
                // A 502 gets a 200 ms pause and another attempt. Starting from 5, the count goes
                // 5→4→…→0, giving at most six attempts before the 502 falls through to the error
                // branch below.
                if (response.StatusCode == HttpStatusCode.BadGateway && refreshIfBadGatewayTries > 0)
                {
                    await Task.Delay(200);
                    return await SendAsync(url, type, body, headers, refreshIfBadGatewayTries - 1, afterRefresh, cancellationToken);
                }
                else if (response.Succeed == false)
                {
                    TryTrackEvent(url, type, response);
                    return DeserializeError(response.ResponseObject, response.StatusCode);
                }
                else
                {
                    return new ApiServiceResponse
                    {
                        Succeed = response.Succeed,
                        StatusCode = response.StatusCode,
                        ResponseObject = response.ResponseObject
                    };
                }
            }
            catch (Exception ex)
            {
                _logService.Warn(nameof(BaseAPI), $"SendAsync({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})", ex);
                // Network exceptions are not error responses; the lambda replays this exact
                // attempt, with the same retry state, if the user confirms the connection is back.
                return await TryRestoreConnectionAsync(() => SendAsync(url, type, body, headers, refreshIfBadGatewayTries, afterRefresh, cancellationToken), ex);
            }
        }

        /// <summary>
        /// Typed form: on success the body is turned into T by deserializeFunc, or by
        /// Deserialize&lt;T&gt; when none is given. DeserializeHydraMember fits this parameter for
        /// Hydra collections.
        /// </summary>
        public Task<ApiServiceResponse<T>> SendAsync<T>(string url, RequestMethodType type = RequestMethodType.GET,
            object body = null, Func<string, ApiServiceResponse<T>> deserializeFunc = default,
            Dictionary<string, string> headers = null, bool refreshIfUnauthorize = true, CancellationToken cancellationToken = default)
            where T : new()
            => SendAsync(url, type, body, deserializeFunc, headers, refreshIfBadGatewayTries: 5, afterRefresh: !refreshIfUnauthorize, cancellationToken: cancellationToken);

        /// <summary>
        /// Same retry flow as the untyped worker, except that a success response goes through a
        /// deserializer and JSON parse errors end the call without any connection check.
        /// </summary>
        async Task<ApiServiceResponse<T>> SendAsync<T>(string url, RequestMethodType type, object body,
            Func<string, ApiServiceResponse<T>> deserializer, Dictionary<string, string> headers,
            int refreshIfBadGatewayTries, bool afterRefresh, CancellationToken cancellationToken)
            where T : new()
        {
            _logService.Trace(this, $"SendAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})");
            try
            {
                if (headers is null)
                {
                    headers = GetHydraHeaders();
                }
                var response = await ExecuteSendCoreAsync(url, type, body, headers, cancellationToken);
                if (response?.StatusCode != HttpStatusCode.OK)
                {
                    _logService.Info(this, $"SendAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries}) - StatusCode: {response?.StatusCode}");
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized && !afterRefresh)
                {
                    // The token is refreshed without this request's cancellation token.
                    var succeedRefresh = await RefreshTokenAsync();
                    if (succeedRefresh)
                    {
                        headers["Authorization"] = GetHydraHeaders()["Authorization"];
                        return await SendAsync(url, type, body, deserializer, headers, refreshIfBadGatewayTries, afterRefresh: true, cancellationToken);
                    }
                }
                if (response.StatusCode == HttpStatusCode.BadGateway && refreshIfBadGatewayTries > 0)
                {
                    await Task.Delay(200);
                    return await SendAsync(url, type, body, deserializer, headers, refreshIfBadGatewayTries - 1, afterRefresh, cancellationToken);
                }
                else if (response.Succeed == false)
                {
                    TryTrackEvent(url, type, response);
                    return DeserializeError<T>(response.ResponseObject, response.StatusCode);
                }
                else
                {
                    // Any deserializer output becomes the result. Succeed is taken only from
                    // Errors, so a 2xx reply whose deserializer reported an error, as
                    // Deserialize<T> does on bad JSON, still comes back with Succeed = false.
                    var final = (deserializer ?? Deserialize<T>).Invoke(response.ResponseObject);
                    final.StatusCode = response.StatusCode;
                    final.Succeed = String.IsNullOrEmpty(final.Errors);
                    return final;
                }
            }
            catch (JsonReaderException ex)
            {
                _logService.Warn(nameof(BaseAPI), $"SendAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})", ex);
                return new ApiServiceResponse<T>() { Succeed = false, Errors = "Cannot parse result" };
            }
            catch (Exception ex)
            {
                _logService.Warn(nameof(BaseAPI), $"SendAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})", ex);
                // When the connection is restored, the replay starts again with a full Bad Gateway
                // budget of 5, whatever count this attempt had reached.
                return await TryRestoreConnectionAsync(() => SendAsync(url, type, body, deserializer, headers, 5, afterRefresh, cancellationToken), ex);
            }
        }

        /// <summary>
        /// Sends local files, each read from disk by path, and an optional body as
        /// multipart/form-data. The default method is POST, and the same 401 and 502 handling
        /// applies.
        /// </summary>
        public Task<ApiServiceResponse<T>> SendMultipartAsync<T>(string url, List<string> files = null, object body = null, RequestMethodType type = RequestMethodType.POST, Func<string, ApiServiceResponse<T>> deserializeFunc = default,
            Dictionary<string, string> headers = null, bool refreshIfUnauthorize = true, CancellationToken cancellationToken = default)
            where T : new()
            => SendMultipartAsync(url, files, body, type, deserializeFunc, headers, refreshIfBadGatewayTries: 5, afterRefresh: !refreshIfUnauthorize, cancellationToken: cancellationToken);

        async Task<ApiServiceResponse<T>> SendMultipartAsync<T>(string url, List<string> files, object body, RequestMethodType type,
            Func<string, ApiServiceResponse<T>> deserializer, Dictionary<string, string> headers,
            int refreshIfBadGatewayTries, bool afterRefresh, CancellationToken cancellationToken)
            where T : new()
        {
            _logService.Trace(this, $"SendMultipartAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})");
            // At least one file or a body is required. This check is outside the try, so the
            // ArgumentException reaches the caller instead of becoming an error response.
            if (files?.Any() != true && body is null)
            {
                throw new ArgumentException("Cannot send empty data");
            }
            try
            {
                if (headers is null)
                {
                    headers = GetHydraHeaders();
                }
                var response = new HttpResponseMessage();
                var httpClient = Client;
                var method = type switch
                {
                    RequestMethodType.POST => HttpMethod.Post,
                    RequestMethodType.PUT => HttpMethod.Put,
                    RequestMethodType.PATCH => new HttpMethod("Patch"),
                    RequestMethodType.DELETE => HttpMethod.Delete,
                    _ => HttpMethod.Get
                };
                // The message and multipart content are disposed when this attempt ends; a retry
                // rebuilds them from the file paths and body, so every attempt reads the files
                // again.
                using var message = new HttpRequestMessage(method, ToApiUrl(url));
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    // The Accept value, by default "application/ld+json", is also used as the
                    // content type of the JSON "body" part.
                    if (headers is null || !headers.TryGetValue("Accept", out string mediaType))
                    {
                        mediaType = "application/ld+json";
                    }
                    files?.ForEach((file) =>
                    {
                        // Each file becomes its own "files[]" part, named by the file name without
                        // its directory. A missing file throws here and ends in the general catch.
                        var fileContent = new ByteArrayContent(File.ReadAllBytes(file));
                        fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                        content.Add(fileContent, "files[]", Path.GetFileName(file));
                    });

                    if (body != null)
                    {
                        content.Add(GetStringContent(body, mediaType), "body");
                    }

                    headers?.ForEach(x =>
                    {
                        // Headers go onto the request, not the content, because the multipart
                        // content sets its own Content-Type with the boundary.
                        message.Headers.Add(x.Key, x.Value);
                    });
                    message.Content = content;

                    response = await Task.Run(async () =>
                    {
                        return await httpClient.SendAsync(message, cancellationToken);
                    }, cancellationToken);
                    string responsecontent = null;
                    try
                    {
                        // A body that cannot be read is logged and left null, which
                        // DeserializeError then turns into the generic message. Cancellation is
                        // rethrown, because the filter excludes OperationCanceledException.
                        responsecontent = await response.Content.ReadAsStringAsync();
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (Exception readEx) when (!(readEx is OperationCanceledException))
                    {
                        _logService.Warn(nameof(BaseAPI), $"ExecuteSendCoreAsync({url}, {type}) - read content", readEx);
                    }

                    if (response?.StatusCode != HttpStatusCode.OK)
                    {
                        _logService.Info(this, $"SendMultipartAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries}) - StatusCode: {response?.StatusCode}");
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized && !afterRefresh)
                    {
                        var succeedRefresh = await RefreshTokenAsync();
                        if (succeedRefresh)
                        {
                            headers["Authorization"] = GetHydraHeaders()["Authorization"];
                            return await SendMultipartAsync(url, files, body, type, deserializer, headers, refreshIfBadGatewayTries, afterRefresh: true, cancellationToken);
                        }
                    }
                    if (response.StatusCode == HttpStatusCode.BadGateway && refreshIfBadGatewayTries > 0)
                    {
                        await Task.Delay(200);
                        return await SendMultipartAsync(url, files, body, type, deserializer, headers, refreshIfBadGatewayTries - 1, afterRefresh, cancellationToken);
                    }
                    else if (response.IsSuccessStatusCode == false)
                    {
                        _logService.Trace(this, $"{url}; {type}; {response?.StatusCode})");
                        return DeserializeError<T>(responsecontent, response.StatusCode);
                    }

                    var final = (deserializer ?? Deserialize<T>).Invoke(responsecontent);
                    final.StatusCode = response.StatusCode;
                    final.Succeed = String.IsNullOrEmpty(final.Errors);
                    return final;
                }
            }
            catch (JsonReaderException ex)
            {
                _logService.Warn(nameof(BaseAPI), $"SendAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})", ex);
                return new ApiServiceResponse<T>() { Succeed = false, Errors = "Cannot parse result" };
            }
            catch (Exception ex)
            {
                _logService.Warn(nameof(BaseAPI), $"SendAsync<{typeof(T)?.Name}>({url}, {type}, refreshIfBadGatewayTries: {refreshIfBadGatewayTries})", ex);
                return await TryRestoreConnectionAsync(() => SendMultipartAsync(url, files, body, type, deserializer, headers, refreshIfBadGatewayTries, afterRefresh, cancellationToken), ex);
            }
        }

        /// <summary>
        /// Single attempt with no retries: it sends the request built by GetHttpRequest and reports
        /// status, 2xx success and body text. Exceptions from the send itself propagate to the
        /// calling SendAsync.
        /// </summary>
        async Task<ApiServiceResponse> ExecuteSendCoreAsync(string url, RequestMethodType type = RequestMethodType.GET, object body = null, Dictionary<string, string> headers = null, CancellationToken cancellationToken = default)
        {
            var response = new HttpResponseMessage();
            var httpClient = Client;
            var message = GetHttpRequest(url, body, type, headers);
            // The send runs through Task.Run with the caller's token, so a request already
            // cancelled never starts and the await surfaces the cancellation.
            response = await Task.Run(async () =>
            {
                return await httpClient.SendAsync(message, cancellationToken);
            }, cancellationToken);
            string responsecontent = null;
            try
            {
                responsecontent = await response.Content.ReadAsStringAsync();
                // Checked after reading so that a cancellation during or just before the read
                // still ends the call, even when the read finished.
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (Exception readEx) when (!(readEx is OperationCanceledException))
            {
                _logService.Warn(nameof(BaseAPI), $"ExecuteSendCoreAsync({url}, {type}) - read content", readEx);
            }
            // ResponseObject is null when the body could not be read; Succeed reflects only the
            // status code.
            return new ApiServiceResponse
            {
                StatusCode = response.StatusCode,
                Succeed = response.IsSuccessStatusCode,
                ResponseObject = responsecontent,
            };
        }


        #region Private methods
        /// <summary>
        /// Returns false when no auth service was given, which makes the 401 branches fall through
        /// and return the 401 as an error.
        /// </summary>
        Task<bool> RefreshTokenAsync(CancellationToken cancellationToken = default)
        {
            _logService.Trace(nameof(BaseAPI), $"RefreshTokenAsync()");
            if (AuthService is null)
            {
                return Task.FromResult(false);
            }
            return AuthService.RefreshTokenAsync(cancellationToken);
        }

        /// <summary>
        /// Builds one request: it maps the method, sends the URL through ToApiUrl, serializes any
        /// body to JSON, and copies every header onto the request.
        /// </summary>
        HttpRequestMessage GetHttpRequest(string url, object content = null, RequestMethodType type = RequestMethodType.GET, Dictionary<string, string> headers = null)
        {
            _logService.Trace(nameof(BaseAPI), $"GetHttpRequest({url}, ..., {type}, ...)");
            HttpMethod method = type switch
            {
                RequestMethodType.POST => HttpMethod.Post,
                RequestMethodType.PUT => HttpMethod.Put,
                RequestMethodType.PATCH => new HttpMethod("Patch"),
                RequestMethodType.DELETE => HttpMethod.Delete,
                _ => HttpMethod.Get
            };
            var message = new HttpRequestMessage(method, ToApiUrl(url));

            // The Accept header value doubles as the body's content type, so a caller that asks
            // for plain JSON also sends plain JSON.
            if (headers is null || !headers.TryGetValue("Accept", out string mediaType))
            {
                mediaType = "application/ld+json";
            }
            if (content != null)
            {
                message.Content = GetStringContent(content, mediaType);
            }
            headers?.ForEach(x =>
            {
                message.Headers.Add(x.Key, x.Value);
            });
            return message;
        }

        /// <summary>
        /// Only absolute URLs on the host named in the check are rewritten, and only when ApiUrl is
        /// set. Relative URLs and other hosts are returned unchanged.
        /// </summary>
        static string ToApiUrl(string url)
        {
            if (ApiUrl is null || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Host != "shop.example")
            {
                return url;
            }
            // Path and query are kept while scheme, host and port come from ApiUrl. For example,
            // with the variable set to scheme http, host localhost and port 8080, a path
            // /api/items?page=2 keeps its path and query on that scheme, host and port.
            return new UriBuilder(uri) { Scheme = ApiUrl.Scheme, Host = ApiUrl.Host, Port = ApiUrl.Port }.Uri.ToString();
        }

        /// <summary>
        /// Serializes with Json.NET's default settings and sends as UTF-8 under the given media
        /// type.
        /// </summary>
        StringContent GetStringContent(object content, string contentType = "application/json")
        {
            var json = JsonConvert.SerializeObject(content);
            _logService.Trace(this, $"GetHttpRequest content length: {json?.Length}");
            return new StringContent(json, Encoding.UTF8, contentType);
        }

        /// <summary>
        /// Asks the user to deal with a lost connection and returns their answer; the pop-up
        /// reached through the navigation service receives the completion source under the "tcs"
        /// key and ends the wait by completing it.
        /// </summary>
        async Task<bool> CheckConnectionAsync()
        {
            _logService.Trace(nameof(BaseAPI), $"CheckConnectionAsync - ConnectionTCS - {ConnectionTCS}");
            // A pop-up is already open, so this caller waits for the same answer instead of
            // opening another.
            if (ConnectionTCS != null)
            {
                return await ConnectionTCS.Task;
            }
            try
            {
                ConnectionTCS = new TaskCompletionSource<bool>();
                var parameter = new NavigationParameters
                {
                    { "tcs", ConnectionTCS }
                };
                await NavigationService.NavigateAsync("ConnectionErrorPopUp", parameter);
                // Suspends until the pop-up sets a result. The TrySetResult after it has no effect
                // once the source is complete.
                var result = await ConnectionTCS.Task;
                ConnectionTCS.TrySetResult(result);
                return result;
            }
            catch (Exception ex)
            {
                _logService.Warn(this, null, ex);
                throw ex;
            }
            finally
            {
                // Clearing the source in finally lets the next connection failure open a new
                // pop-up.
                ConnectionTCS = null;
            }
        }

        /// <summary>
        /// Only writes the failing URL, method and status to the trace log.
        /// </summary>
        void TryTrackEvent(string url, RequestMethodType type, ApiServiceResponse response)
        {
            _logService.Trace(this, $"Url: {url}; Type: {type}; StatusCode: {response?.StatusCode})");
        }

        /// <summary>
        /// Decides whether an exception was a lost connection. If the device reports no internet
        /// and the user confirms it is back, the original call is replayed, and it may come here
        /// again if it fails again. In every other case the exception message is returned as a
        /// failed response.
        /// </summary>
        async Task<ApiServiceResponse<T>> TryRestoreConnectionAsync<T>(Func<Task<ApiServiceResponse<T>>> onConnectionRestoredTask, Exception ex)
            where T : new()
        {
            _logService.Debug(this, $"TryRestoreConnectionAsync<{typeof(T)?.Name}>(onConnectionRestoredTask, ex)", ex);
            // InternetAccess reports on the device's connectivity; when the connection is up, the
            // exception is treated as an ordinary failure and no pop-up is shown.
            var connectionLost = !await InternetAccess.CheckInternetConnectionAsync();
            if (connectionLost)
            {
                var succeed = await CheckConnectionAsync();
                if (succeed)
                {
                    return await onConnectionRestoredTask();
                }
            }
            return new ApiServiceResponse<T>() { Succeed = false, Errors = ex.Message ?? "" };
        }

        /// <summary>
        /// Untyped counterpart of the method above, with the same decisions and the same replay.
        /// </summary>
        async Task<ApiServiceResponse> TryRestoreConnectionAsync(Func<Task<ApiServiceResponse>> onConnectionRestoredTask, Exception ex)
        {
            _logService.Debug(this, $"TryRestoreConnectionAsync(onConnectionRestoredTask, ex)", ex);
            var connectionLost = !await InternetAccess.CheckInternetConnectionAsync();
            if (connectionLost)
            {
                var succeed = await CheckConnectionAsync();
                if (succeed)
                {
                    return await onConnectionRestoredTask();
                }
            }
            return new ApiServiceResponse() { Succeed = false, Errors = ex.Message ?? "" };
        }

        #endregion

        #region response handlers

        /// <summary>
        /// Default deserializer for SendAsync&lt;T&gt;. JSON nulls are ignored, so properties of T
        /// keep their initialized values when the server sends null for them.
        /// </summary>
        protected virtual ApiServiceResponse<T> Deserialize<T>(string str) where T : new()
        {
            try
            {
                _logService.Trace(nameof(BaseAPI), $"Deserialize<{typeof(T)?.Name}>(str)");
                var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                return new ApiServiceResponse<T> { ResponseObject = JsonConvert.DeserializeObject<T>(str, settings) };
            }
            catch (Exception ex)
            {
                // Stops an attached debugger on a shape mismatch. The caller still gets
                // ErrorTryLater, which makes the typed SendAsync report Succeed = false.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                _logService.Warn(nameof(BaseAPI), $"Deserialize<{typeof(T)?.Name}>(str)", ex);
                return new ApiServiceResponse<T> { Errors = LocalizationResource.ErrorTryLater, Succeed = false };
            }
        }

        /// <summary>
        /// Extracts a user-facing message from an error body and returns it as a failed response
        /// with the HTTP status.
        /// </summary>
        protected virtual ApiServiceResponse<T> DeserializeError<T>(string str, HttpStatusCode? statusCode) where T : new()
        {
            try
            {
                _logService.Trace(nameof(BaseAPI), $"DeserializeError<{typeof(T)?.Name}>(str, {statusCode})");
                string message = string.Empty;
                JObject obj = JObject.Parse(str);
                // Lookup order: "message", then "detail" (both case-insensitive), then
                // "hydra:description" (exact case), then the generic localized text. For example,
                // {"detail":"Out of stock"} gives Errors = "Out of stock".
                if (obj.TryGetValue("message", StringComparison.InvariantCultureIgnoreCase, out JToken value))
                {
                    message = value.ToString();
                }
                else if (obj.TryGetValue("detail", StringComparison.InvariantCultureIgnoreCase, out JToken jToken))
                {
                    message = jToken.ToString();
                }
                else if (obj.TryGetValue("hydra:description", out JToken hydraToken))
                {
                    message = hydraToken.ToString();
                }
                else
                {
                    message = LocalizationResource.ErrorTryLater;
                }
                return new ApiServiceResponse<T>
                {
                    Succeed = false,
                    Errors = message,
                    StatusCode = statusCode,
                };
            }
            catch (Exception ex)
            {
                _logService.Warn(nameof(BaseAPI), $"DeserializeError<{typeof(T)?.Name}>(str, {statusCode})", ex);
                return new ApiServiceResponse<T>
                {
                    Succeed = false,
                    Errors = LocalizationResource.ErrorTryLater,
                    StatusCode = statusCode,
                };
            }
        }

        /// <summary>
        /// Untyped counterpart for SendAsync, with the same field lookup order and the same
        /// fallback.
        /// </summary>
        protected virtual ApiServiceResponse DeserializeError(string str, HttpStatusCode? statusCode)
        {
            try
            {
                _logService.Trace(nameof(BaseAPI), $"DeserializeError(str, {statusCode})");
                string message = string.Empty;
                JObject obj = JObject.Parse(str);
                if (obj.TryGetValue("message", StringComparison.InvariantCultureIgnoreCase, out JToken value))
                {
                    message = value.ToString();
                }
                else if (obj.TryGetValue("detail", StringComparison.InvariantCultureIgnoreCase, out JToken jToken))
                {
                    message = jToken.ToString();
                }
                else if (obj.TryGetValue("hydra:description", out JToken hydraToken))
                {
                    message = hydraToken.ToString();
                }
                else
                {
                    message = LocalizationResource.ErrorTryLater;
                }
                return new ApiServiceResponse
                {
                    Succeed = false,
                    Errors = message,
                    StatusCode = statusCode,
                };
            }
            catch (Exception ex)
            {
                _logService.Warn(nameof(BaseAPI), $"DeserializeError(str, {statusCode})", ex);
                return new ApiServiceResponse
                {
                    Succeed = false,
                    Errors = LocalizationResource.ErrorTryLater,
                    StatusCode = statusCode,
                };
            }
        }

        /// <summary>
        /// Reads a Hydra collection envelope: "hydra:member" becomes T, and "hydra:totalItems"
        /// becomes HydraItemsCount. For example, {"hydra:member":[{},{}],"hydra:totalItems":42}
        /// with T = List&lt;Item&gt; gives two items and a count of 42.
        /// </summary>
        public ApiServiceResponse<T> DeserializeHydraMember<T>(string str) where T : new()
        {
            try
            {
                _logService.Trace(nameof(BaseAPI), $"DeserializeHydraMember<{typeof(T)?.Name}>(str)");
                JToken jToken = JToken.Parse(str);
                // The count is optional; when the key is absent HydraItemsCount keeps its default,
                // and a non-integer value throws into the catch.
                int? hydraCount = jToken["hydra:totalItems"]?.ToObject<int>();
                string hydraMembers = jToken["hydra:member"]?.ToString();
                // T must have a public parameterless constructor; the new instance is kept when
                // the envelope has no member list, so the caller gets an empty T and not null.
                var result = (T)typeof(T).GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                // An empty array serializes as "[]", which is not blank, so it is still
                // deserialized and yields an empty collection.
                if (!string.IsNullOrWhiteSpace(hydraMembers))
                {
                    result = JsonConvert.DeserializeObject<T>(hydraMembers, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore });
                }
                // Succeed is not set here; the typed SendAsync sets it afterwards from Errors.
                var final = new ApiServiceResponse<T> { ResponseObject = result };
                if (hydraCount != null)
                {
                    final.HydraItemsCount = hydraCount.Value;
                }
                return final;
            }
            catch (Exception ex)
            {
                // Bodies that are not JSON, or whose members do not fit T, end here with the
                // generic localized message.
                _logService.Warn(nameof(BaseAPI), $"DeserializeHydraMember<{typeof(T)?.Name}>(str)", ex);
                return new ApiServiceResponse<T> { Succeed = false, Errors = LocalizationResource.ErrorTryLater };
            }
        }
        #endregion
    }
}
