/*
 * Calls the accounting API over HttpClient, wrapping JSON replies in success/failure envelopes and
 * attaching a bearer token. The public verbs funnel into SendAsync, which serializes the body once
 * and hands a request factory to SendWithRefreshAsync. That method refreshes an already-expired
 * token up front, sends through TimedAsync with a per-request time cap, and on a 401 refreshes
 * once and rebuilds the request before ending the session. The byte and multipart methods share
 * that refresh path but report failure as null or a failed envelope. The shared state is the
 * AuthService token, which a refresh may replace between attempts.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public sealed class ApiClient : IApiClient
    {
        /// <summary>
        /// Shared by every serialize and deserialize call here: names are written in camelCase,
        /// matched case-insensitively on read, and null properties are left out of request bodies.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        private readonly HttpClient _http;
        private readonly AuthService _auth;
        private readonly ILogger<ApiClient> _logger;

        public ApiClient(HttpClient http, AuthService auth, ILogger<ApiClient> logger)
        {
            _http = http;
            _auth = auth;
            _logger = logger;

            // No client-wide timeout; each request gets its own cap in
            // TimedAsync, with a longer one on BI.
            _http.Timeout = Timeout.InfiniteTimeSpan;
        }

        public Task<ApiResult<T>> GetAsync<T>(string endpoint, CancellationToken ct = default)
            => SendAsync<ApiResult<T>>(HttpMethod.Get, endpoint, null, ct);

        /// <summary>
        /// The paged payload sits inside the envelope's Data and is flattened into a PagedResult. A
        /// successful envelope with null Data is still reported as a failure, using the server
        /// message or "Request failed." when that message is blank.
        /// </summary>
        public async Task<PagedResult<T>> GetPagedAsync<T>(string endpoint, CancellationToken ct = default)
        {
            var response = await SendAsync<ApiResult<PagedResponseData<T>>>(HttpMethod.Get, endpoint,
                                                                            null, ct);
            if (!response.Success || response.Data == null)
            {
                return PagedResult<T>.Fail(string.IsNullOrWhiteSpace(response.Message)
                    ? "Request failed." : response.Message);
            }

            var p = response.Data;
            return new PagedResult<T>
            {
                Success = true,
                Message = response.Message,
                Data = p.Data,
                CurrentPage = p.CurrentPage,
                PageSize = p.PageSize,
                TotalCount = p.TotalCount,
                TotalPages = p.TotalPages,
                HasPrevious = p.HasPrevious,
                HasNext = p.HasNext,
            };
        }

        /// <summary>
        /// When data is null the request goes out with no body at all, not a JSON null.
        /// </summary>
        public Task<ApiResult<T>> PostAsync<T>(string endpoint, object? data = null, CancellationToken ct = default)
            => SendAsync<ApiResult<T>>(HttpMethod.Post, endpoint, data, ct);

        public Task<ApiResult<T>> PutAsync<T>(string endpoint, object data, CancellationToken ct = default)
            => SendAsync<ApiResult<T>>(HttpMethod.Put, endpoint, data, ct);

        public Task<ApiResult<T>> DeleteAsync<T>(string endpoint, CancellationToken ct = default)
            => SendAsync<ApiResult<T>>(HttpMethod.Delete, endpoint, null, ct);

        /// <summary>
        /// The caller owns the content, and the factory attaches that same instance to both the
        /// first attempt and the post-refresh attempt. The body is deserialized whatever the status
        /// code, without the status override that SendAsync applies.
        /// </summary>
        public async Task<ApiResult<T>> PostMultipartAsync<T>(
            string endpoint, MultipartFormDataContent content, CancellationToken ct = default)
        {
            try
            {
                var response = await SendWithRefreshAsync(
                    () => new HttpRequestMessage(HttpMethod.Post, Url(endpoint)) { Content = content }, ct);
                if (response == null)
                    return Fail<ApiResult<T>>("Session expired. Please sign in again.");

                var body = await response.Content.ReadAsStringAsync(ct);
                return JsonSerializer.Deserialize<ApiResult<T>>(body, JsonOptions)
                       ?? Fail<ApiResult<T>>("Empty response.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Multipart upload error to {Endpoint}", endpoint);
                return Fail<ApiResult<T>>("Upload failed.");
            }
        }

        // Document PDFs follow the user's chosen paper size.
        private static string WithPaper(string endpoint)
        {
            // Reads the stored "print.paper" preference, defaulting to "a4". Only a non-a4 choice
            // on an endpoint ending in "/pdf" is appended; for example, "invoices/7/pdf" with
            // "letter" becomes "invoices/7/pdf?paper=letter". The "?" assumes the endpoint has no
            // query yet.
            var paper = Microsoft.Maui.Storage.Preferences.Default.Get("print.paper", "a4");
            return paper != "a4" && endpoint.EndsWith("/pdf", StringComparison.OrdinalIgnoreCase)
                ? endpoint + "?paper=" + paper
                : endpoint;
        }

        public async Task<byte[]?> GetBytesAsync(string endpoint, CancellationToken ct = default)
        {
            try
            {
                var response = await SendWithRefreshAsync(
                    () => new HttpRequestMessage(HttpMethod.Get, Url(WithPaper(endpoint))), ct);
                // An expired session (null response), any non-2xx status and any exception all
                // come back as null, so callers cannot tell them apart.
                return response is { IsSuccessStatusCode: true }
                    ? await response.Content.ReadAsByteArrayAsync(ct)
                    : null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error downloading bytes from {Endpoint}", endpoint);
                return null;
            }
        }

        public async Task<byte[]?> PostForBytesAsync(string endpoint, object data,
                                                     CancellationToken ct = default)
        {
            try
            {
                // Serialized once outside the factory so a retry after 401 gets a fresh
                // StringContent built from the same JSON text.
                var json = JsonSerializer.Serialize(data, JsonOptions);
                var response = await SendWithRefreshAsync(
                    () => new HttpRequestMessage(HttpMethod.Post, Url(endpoint))
                    {
                        Content = new StringContent(json, Encoding.UTF8, "application/json")
                    }, ct);
                return response is { IsSuccessStatusCode: true }
                    ? await response.Content.ReadAsByteArrayAsync(ct)
                    : null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error posting for bytes to {Endpoint}", endpoint);
                return null;
            }
        }

        public string BuildQuery(string endpoint, Dictionary<string, string> queryParams)
        {
            // Entries with null or empty values are dropped, and keys and values are
            // percent-escaped. For example, page "2", q "" and s "a b" give
            // "endpoint?page=2&s=a%20b". If every value is empty, the endpoint is returned
            // unchanged.
            var filtered = queryParams.Where(kv => !string.IsNullOrEmpty(kv.Value));
            var queryString = string.Join("&", filtered.Select(kv =>
                $"{Uri.EscapeDataString(kv.Key)}={Uri.EscapeDataString(kv.Value)}"));
            return string.IsNullOrEmpty(queryString) ? endpoint : $"{endpoint}?{queryString}";
        }

        /// <summary>
        /// Trims the trailing slash, whereas Url relies on ApiBaseUrl keeping it.
        /// </summary>
        public string GetBaseUrl() => AppConfig.ApiBaseUrl.TrimEnd('/');

        /// <summary>
        /// Strips the endpoint's leading slash and joins it to ApiBaseUrl as-is. A base ending in
        /// "/" plus "/api/items" yields base + "api/items"; a base without the slash would run the
        /// two together.
        /// </summary>
        private static string Url(string endpoint) => AppConfig.ApiBaseUrl + endpoint.TrimStart('/');

        /// <summary>
        /// Takes a factory rather than a request because an HttpRequestMessage cannot be sent
        /// twice. Returns null only once the session has been expired; callers treat that as "sign
        /// in again".
        /// </summary>
        private async Task<HttpResponseMessage?> SendWithRefreshAsync(
            Func<HttpRequestMessage> build, CancellationToken ct)
        {
            // Refresh up front when the token is already expired rather than
            // burning a request on a guaranteed 401; the 401 handling below
            // still covers the race where it lapses mid-flight.
            if (!_auth.IsAccessTokenValid && _auth.Session?.RefreshToken != null)
                await _auth.RefreshAsync();

            // The request is built and authorized after any up-front refresh, so it carries the
            // newest token.
            var response = await TimedAsync(Authorize(build()), ct);
            if (response.StatusCode != HttpStatusCode.Unauthorized) return response;

            // First 401: try one refresh and one re-fire. A second 401, or a
            // failed refresh, ends the session.
            response.Dispose();
            // Any refresh outcome other than Refreshed skips the retry and falls through to
            // expiring the session.
            if (await _auth.RefreshAsync() == AuthService.RefreshOutcome.Refreshed)
            {
                response = await TimedAsync(Authorize(build()), ct);
                if (response.StatusCode != HttpStatusCode.Unauthorized) return response;
                response.Dispose();
            }

            await _auth.ExpireAsync();
            return null;
        }

        private async Task<HttpResponseMessage> TimedAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // Paths containing "/api/bi/" get 600 seconds and everything else 120. The linked
            // source keeps the caller's token effective as well.
            var isBi = request.RequestUri?.AbsolutePath.Contains(
                "/api/bi/", StringComparison.OrdinalIgnoreCase) ?? false;
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
            limit.CancelAfter(TimeSpan.FromSeconds(isBi ? 600 : 120));
            // ResponseHeadersRead returns once headers arrive, and the linked source is disposed
            // on return. The cap therefore covers only the wait for headers; callers read the body
            // under their own token.
            return await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead,
                                         limit.Token);
        }

        private HttpRequestMessage Authorize(HttpRequestMessage req)
        {
            // With a blank token the request goes out without an Authorization header and may draw
            // the 401 path.
            if (!string.IsNullOrWhiteSpace(_auth.AccessToken))
                req.Headers.Authorization =
                    new AuthenticationHeaderValue("Bearer", _auth.AccessToken);
            req.Headers.Accept.ParseAdd("application/json");
            return req;
        }

        private async Task<TResult> SendAsync<TResult>(HttpMethod method, string endpoint,
                                                       object? data, CancellationToken ct)
            where TResult : IApiEnvelope, new()
        {
            try
            {
                var json = data == null ? null : JsonSerializer.Serialize(data, JsonOptions);
                // The using disposes the response after the body is read. A null response means
                // the refresh path already expired the session.
                using var response = await SendWithRefreshAsync(() =>
                {
                    var req = new HttpRequestMessage(method, Url(endpoint));
                    if (json != null)
                        req.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    return req;
                }, ct);

                if (response == null)
                    return Fail<TResult>("Session expired. Please sign in again.");

                // The body is read before any status check, because both the setup check and the
                // fallback parsing need it.
                var body = await response.Content.ReadAsStringAsync(ct);

                // A 403 carrying the setup-incomplete code sends the user to
                // company setup.
                if (response.StatusCode == HttpStatusCode.Forbidden
                    && body.Contains("COMPANY_SETUP_INCOMPLETE", StringComparison.Ordinal))
                {
                    _auth.RaiseSetupRequired();
                    return Fail<TResult>("Finish your company setup first.");
                }

                try
                {
                    // A body of literal "null" deserializes to null and falls through to the
                    // generic message below.
                    var result = JsonSerializer.Deserialize<TResult>(body, JsonOptions);
                    if (result != null)
                    {
                        // Some endpoints reuse a success envelope with an
                        // error payload on business failures; trust the
                        // transport status over the body's success flag.
                        if (!response.IsSuccessStatusCode && result.Success)
                            result.Success = false;
                        return result;
                    }
                }
                catch (JsonException)
                {
                    // A body that failed to parse still reports the reason
                    // carried by the HTTP status.
                }

                // A success status with an unusable body gets the generic text. Otherwise the
                // status is quoted; for example, a 500 with reason "Internal Server Error" gives
                // "Request failed (500): Internal Server Error".
                var message = response.IsSuccessStatusCode
                    ? "Unexpected response from server."
                    : $"Request failed ({(int)response.StatusCode}): {response.ReasonPhrase}";
                // Only 502, 503 and 504 are flagged transient among server statuses, marking them
                // as worth retrying.
                var transient = response.StatusCode is HttpStatusCode.BadGateway
                    or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout;
                return Fail<TResult>(message, transient);
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError(ex, "HTTP error calling {Endpoint}", endpoint);
                return Fail<TResult>("Unable to connect to the server. Please check your connection.", true);
            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                return Fail<TResult>("Request timed out. Please try again.", true);
            }
            catch (TaskCanceledException)
            {
                return Fail<TResult>("Request was cancelled.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unexpected error calling {Endpoint}", endpoint);
                return Fail<TResult>("An unexpected error occurred.");
            }
        }

        /// <summary>
        /// Builds a failed envelope of any IApiEnvelope type through its parameterless constructor;
        /// IsTransient is false unless passed.
        /// </summary>
        private static TResult Fail<TResult>(string message, bool transient = false)
            where TResult : IApiEnvelope, new()
            => new() { Success = false, Message = message, IsTransient = transient };
    }
}
