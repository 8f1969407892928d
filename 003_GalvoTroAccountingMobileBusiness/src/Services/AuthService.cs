/*
 * Keeps the signed-in session for the mobile client: it loads the saved session, signs in against
 * the auth API, picks a company, renews tokens and signs out, saving each change through the
 * session store. InitializeAsync chooses the first screen from the loaded session and calls
 * RefreshAsync when the access token is close to expiry. Company calls that get a 401 run
 * RefreshAsync and retry once, or else expire the session. RefreshAsync runs one call at a time
 * under a semaphore and can reselect the last company after it gets a new token. Every response
 * goes through a lenient envelope parser that matches names case-insensitively and turns malformed
 * JSON into a failed result instead of an exception.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class AuthService
{
    private readonly SessionStore _store;
    private readonly HttpClient _http;
    /// <summary>
    /// Null means signed out or not loaded yet. LoginAsync and company selection set it, and
    /// LogoutAsync and ExpireAsync clear it.
    /// </summary>
    private SessionState? _session;
    /// <summary>
    /// Makes sure the store is read only once. Later InitializeAsync calls reuse the session
    /// already in memory.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Has a single permit, so only one refresh runs at a time. A caller that waits usually finds
    /// the token already renewed by the fast-path check in RefreshAsync.
    /// </summary>
    private readonly SemaphoreSlim _refreshLock = new(1, 1);

    public AuthService(SessionStore store, HttpClient http)
    {
        _store = store;
        _http = http;
        // A request that takes longer than this ends in TaskCanceledException, which each method
        // below catches and turns into a timeout message.
        _http.Timeout = TimeSpan.FromSeconds(60);
    }

    /// <summary>
    /// Raised only by ExpireAsync, and always after Changed.
    /// </summary>
    public event Action? SessionExpired;
    public event Action? SetupRequired;
    public void RaiseSetupRequired() => SetupRequired?.Invoke();
    /// <summary>
    /// Raised after every save, logout and expiry, even when the session was cleared.
    /// </summary>
    public event Action? Changed;

    public SessionState? Session => _session;
    public string? AccessToken => _session?.AccessToken;
    public bool CanAddCompany => JwtReader.CanAddCompany(AccessToken);
    public string DisplayName => _session?.FullName ?? _session?.Username ?? "User";
    public string? Email => _session?.Email;
    public int? CompanyId => _session?.CompanyId;
    public string? CompanyName => _session?.CompanyName;
    /// <summary>
    /// Needs a positive id, so a null or zero CompanyId counts as having no company.
    /// </summary>
    public bool HasCompany => _session?.CompanyId is > 0;

    /// <summary>
    /// Safety margin so that a token about to expire is renewed before it is used. Example: with
    /// expiry at 10:00:30 and the time now 09:59:45, only 45 s are left, which is under 60, so the
    /// token counts as invalid.
    /// </summary>
    private static readonly TimeSpan Skew = TimeSpan.FromSeconds(60);
    /// <summary>
    /// A session with no known expiry is treated as valid for as long as it has an access token.
    /// </summary>
    public bool IsAccessTokenValid =>
        _session is { AccessToken.Length: > 0 } &&
        (_session.ExpiresAtUtc == null || _session.ExpiresAtUtc > DateTime.UtcNow.Add(Skew));

    public async Task<StartupRoute> InitializeAsync()
    {
        if (!_initialized)
        {
            _session = await _store.LoadAsync();
            _initialized = true;
        }

        // && binds tighter than ||, so this goes to Login only when there is no session or both
        // tokens are blank. A session that still has a refresh token goes on to try a refresh.
        if (_session is null || string.IsNullOrWhiteSpace(_session.AccessToken) && string.IsNullOrWhiteSpace(_session.RefreshToken))
            return StartupRoute.Login;

        if (IsAccessTokenValid)
            return HasCompany ? StartupRoute.Dashboard : StartupRoute.CompanyPicker;

        var outcome = await RefreshAsync();
        if (outcome == RefreshOutcome.Rejected)
            return StartupRoute.Login;

        // When offline, the user still reaches the dashboard if any positive current or last
        // company id is known, so the app can open without a network.
        if (outcome == RefreshOutcome.NetworkError)
            return _session is not null && (_session.CompanyId ?? _session.LastCompanyId) is > 0
                ? StartupRoute.Dashboard
                : StartupRoute.Login;

        return HasCompany ? StartupRoute.Dashboard : StartupRoute.CompanyPicker;
    }

    /// <summary>
    /// Rejected means the refresh token is missing or was refused with a non-5xx reply.
    /// NetworkError covers transport errors, timeouts, 5xx replies and a reselection that threw.
    /// </summary>
    public enum RefreshOutcome { Refreshed, Rejected, NetworkError }

    public async Task<AuthResult> LoginAsync(string username, string password)
    {
        try
        {
            var payload = new
            {
                username = username.Trim(),
                password,
                appCode = AppConfig.AppCode,
                rememberMe = true,
                deviceId = AppConfig.DeviceId,
                deviceName = $"GalvoTroMobile/{DeviceInfo.Current.Platform}"
            };

            using var req = new HttpRequestMessage(HttpMethod.Post, AppConfig.AuthApiBaseUrl + "api/auth/login")
            {
                Content = new StringContent(JsonSerializer.Serialize(payload, Json), Encoding.UTF8, "application/json")
            };
            using var resp = await _http.SendAsync(req);
            var text = await resp.Content.ReadAsStringAsync();
            var (success, message, data) = ParseEnvelope(text);
            var token = data is { } body ? Str(body, "accessToken") : null;

            // Fails on an HTTP error, a false envelope or a missing token. A server message of
            // "Success" is dropped as useless, and then the text depends on whether the status was
            // 401.
            if (!resp.IsSuccessStatusCode || !success || string.IsNullOrWhiteSpace(token))
                return new AuthResult(false, (string.IsNullOrWhiteSpace(message) || message == "Success" ? null : message) ?? (resp.StatusCode == HttpStatusCode.Unauthorized ? "Invalid username or password." : "Sign-in failed. Please try again."));

            var d = data!.Value;

            // These flags are checked after a token arrives. The token is then thrown away and no
            // session is saved.
            if (Bool(d, "twoFactorRequired"))
                return new AuthResult(false, "Two-factor authentication is required for this account. Please complete it on the web portal first.");

            if (Bool(d, "forcePasswordChange"))
                return new AuthResult(false, "Your password must be changed. Please sign in once on the web portal to set a new password.");

            var claims = JwtReader.Read(token);
            var userElem = Prop(d, "user");
            // A default JsonElement has kind Undefined, so Str on it returns null and each field
            // falls back to the token claims.
            var user = userElem is { ValueKind: JsonValueKind.Object } ue ? ue : default;

            var previous = _session;
            // Replaces the whole session. ApplicationId carries over from the old session when the
            // reply has none, and CompanyId comes only from the token claims.
            _session = new SessionState
            {
                AccessToken = token,
                RefreshToken = Str(d, "refreshToken"),
                ExpiresAtUtc = Date(d, "expiresAtUtc") ?? claims?.ExpiresAtUtc,
                FullName = Str(user, "fullName") ?? claims?.FullName,
                Username = Str(user, "username") ?? claims?.Username ?? username,
                Email = Str(user, "email") ?? claims?.Email,
                ApplicationId = Prop(d, "application") is { ValueKind: JsonValueKind.Object } appElem
                    && Prop(appElem, "id") is { ValueKind: JsonValueKind.Number } appIdElem
                    && appIdElem.TryGetInt64(out var appId)
                    ? appId
                    : previous?.ApplicationId,
                CompanyId = claims?.CompanyId,
                LastCompanyId = string.Equals(previous?.Username, username, StringComparison.OrdinalIgnoreCase) ? previous?.LastCompanyId : null,
                LastCompanyName = string.Equals(previous?.Username, username, StringComparison.OrdinalIgnoreCase) ? previous?.LastCompanyName : null
            };

            await PersistAsync();
            return new AuthResult(true);
        }
        catch (TaskCanceledException)
        {
            return new AuthResult(false, "The server took too long to respond. Check your connection.");
        }
        catch (HttpRequestException)
        {
            return new AuthResult(false, "Unable to reach the Norbeza server. Please check your internet connection.");
        }
        catch (Exception ex)
        {
            // Any other exception becomes a failed result that shows the exception message, so
            // sign-in never throws.
            return new AuthResult(false, $"Unexpected error: {ex.Message}");
        }
    }

    public async Task<(bool Success, string Message, List<CompanyOptionDto> Companies)> GetMyCompaniesAsync()
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Get, AppConfig.ApiBaseUrl + "api/app-onboarding/my-companies");
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
            using var resp = await _http.SendAsync(req);
            // On 401, refresh and retry once with the new token. The retry's reply is parsed
            // whatever its status is.
            if (resp.StatusCode == HttpStatusCode.Unauthorized && await RefreshAsync() == RefreshOutcome.Refreshed)
            {
                using var retry = new HttpRequestMessage(HttpMethod.Get, AppConfig.ApiBaseUrl + "api/app-onboarding/my-companies");
                retry.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                using var resp2 = await _http.SendAsync(retry);
                return ParseCompanies(await resp2.Content.ReadAsStringAsync());
            }
            // Reached when refresh gave anything other than Refreshed, so the session is cleared.
            if (resp.StatusCode == HttpStatusCode.Unauthorized)
            {
                await ExpireAsync();
                return (false, "Session expired.", new List<CompanyOptionDto>());
            }
            return ParseCompanies(await resp.Content.ReadAsStringAsync());
        }
        catch (HttpRequestException)
        {
            return (false, "Unable to reach the server. Check your internet connection.", new List<CompanyOptionDto>());
        }
        catch (TaskCanceledException)
        {
            return (false, "Request timed out. Please try again.", new List<CompanyOptionDto>());
        }
    }

    /// <summary>
    /// Missing fields get defaults: id 0, empty code and name, active unless isActive is literally
    /// false, status "Completed", and awaiting setup only when it is literally true. A reply whose
    /// data is not an array gives an empty list, but its success and message are still passed on.
    /// </summary>
    private static (bool Success, string Message, List<CompanyOptionDto> Companies) ParseCompanies(string text)
    {
        var (success, message, data) = ParseEnvelope(text);
        var list = new List<CompanyOptionDto>();
        if (data is { ValueKind: JsonValueKind.Array } arr)
            foreach (var item in arr.EnumerateArray())
                list.Add(new CompanyOptionDto(
                    Int(item, "id") ?? 0,
                    Str(item, "companyCode") ?? "",
                    Str(item, "companyName") ?? "",
                    Str(item, "legalName"),
                    Prop(item, "isActive") is not { ValueKind: JsonValueKind.False },
                    Str(item, "setupStatus") ?? "Completed",
                    Prop(item, "awaitingSetup") is { ValueKind: JsonValueKind.True }));
        return (success, message, list);
    }

    public async Task<AuthResult> SelectCompanyAsync(int companyId)
    {
        try
        {
            var (success, message, token, status) = await SendSelectCompanyAsync(companyId);
            // A 401 triggers one refresh and one retry. If the refresh fails, the session is
            // expired instead of retried.
            if (status == HttpStatusCode.Unauthorized)
            {
                if (await RefreshAsync() != RefreshOutcome.Refreshed)
                {
                    await ExpireAsync();
                    return new AuthResult(false, "Session expired. Please sign in again.");
                }
                (success, message, token, status) = await SendSelectCompanyAsync(companyId);
            }

            if (!success || token is null)
                return new AuthResult(false, message ?? "Could not select that company.");

            var claims = JwtReader.Read(token.AccessToken);
            // Creates a fresh session if none exists, so the fields below can be set.
            _session ??= new SessionState();
            _session.AccessToken = token.AccessToken;
            // A default expiry means the reply had no expiry that could be parsed, so the token's
            // own claim is used instead.
            _session.ExpiresAtUtc = token.ExpiresAtUtc != default ? token.ExpiresAtUtc : claims?.ExpiresAtUtc;
            _session.CompanyId = token.CompanyId;
            _session.CompanyName = token.CompanyName;
            // The Last* copies let RefreshAsync reselect this company and InitializeAsync route to
            // the dashboard while offline.
            _session.LastCompanyId = token.CompanyId;
            _session.LastCompanyName = token.CompanyName;
            await PersistAsync();
            return new AuthResult(true);
        }
        catch (HttpRequestException)
        {
            return new AuthResult(false, "Unable to reach the server. Check your internet connection.");
        }
        catch (TaskCanceledException)
        {
            return new AuthResult(false, "Request timed out. Please try again.");
        }

        // Reads AccessToken each time it is called, so the retry after a refresh sends the new
        // token. ToCompanyToken uses the requested id when the reply has no companyId.
        async Task<(bool Success, string? Message, CompanyTokenDto? Token, HttpStatusCode Status)> SendSelectCompanyAsync(int id)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, AppConfig.ApiBaseUrl + $"api/app-onboarding/select/{id}");
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
            using var resp = await _http.SendAsync(req);
            var (ok, msg, data) = ParseEnvelope(await resp.Content.ReadAsStringAsync());
            return (ok, msg, ToCompanyToken(data, id), resp.StatusCode);
        }
    }

    /// <summary>
    /// Clears only the current company. The Last* fields stay, so RefreshAsync can still pick the
    /// previous company through its CompanyId ?? LastCompanyId fallback.
    /// </summary>
    public async Task SwitchCompanyAsync()
    {
        if (_session is null) return;
        _session.CompanyId = null;
        _session.CompanyName = null;
        await PersistAsync();
    }

    public async Task<RefreshOutcome> RefreshAsync()
    {
        await _refreshLock.WaitAsync();
        try
        {
            // Fast path for a caller that waited on the lock while another call renewed the token.
            // It also needs a company, so a valid token with no company still goes through refresh
            // and reselection.
            if (IsAccessTokenValid && HasCompany)
                return RefreshOutcome.Refreshed;

            var session = _session;
            if (session is null || string.IsNullOrWhiteSpace(session.RefreshToken))
                return RefreshOutcome.Rejected;

            // Saved before the refresh because CompanyId is overwritten below from the new token's
            // claims.
            var wantedCompany = session.CompanyId ?? session.LastCompanyId;

            try
            {
                var payload = new
                {
                    refreshToken = session.RefreshToken,
                    appCode = AppConfig.AppCode,
                    deviceId = AppConfig.DeviceId
                };
                using var req = new HttpRequestMessage(HttpMethod.Post, AppConfig.AuthApiBaseUrl + "api/auth/refresh")
                {
                    Content = new StringContent(JsonSerializer.Serialize(payload, Json), Encoding.UTF8, "application/json")
                };
                using var resp = await _http.SendAsync(req);
                var (success, _, data) = ParseEnvelope(await resp.Content.ReadAsStringAsync());
                var token = data is { } d ? Str(d, "accessToken") : null;
                if (!resp.IsSuccessStatusCode || !success || string.IsNullOrWhiteSpace(token))
                {
                    // A 5xx reply is treated as temporary, so the refresh token is kept. Any other
                    // refusal clears the session through ExpireAsync.
                    if ((int)resp.StatusCode >= 500)
                        return RefreshOutcome.NetworkError;
                    await ExpireAsync();
                    return RefreshOutcome.Rejected;
                }

                var dd = data!.Value;
                session.AccessToken = token;
                var rotated = Str(dd, "refreshToken");
                // The refresh token is replaced only when the server sends a new one. Otherwise
                // the current one is kept.
                if (!string.IsNullOrEmpty(rotated)) session.RefreshToken = rotated;
                session.ExpiresAtUtc = Date(dd, "expiresAtUtc") ?? JwtReader.Read(token)?.ExpiresAtUtc;
                session.CompanyId = JwtReader.Read(token)?.CompanyId;
                await PersistAsync();
            }
            catch (HttpRequestException)
            {
                return RefreshOutcome.NetworkError;
            }
            catch (TaskCanceledException)
            {
                return RefreshOutcome.NetworkError;
            }

            // Example: the session had CompanyId 7 and the new token has no company claim, so
            // CompanyId becomes null and company 7 is selected again with the new token.
            if (!HasCompany && wantedCompany is > 0)
            {
                var selected = await SelectCompanyInternalAsync(wantedCompany.Value);
                // Only SelectCompanyInternalAsync's catch returns a null message, so a thrown
                // exception counts as NetworkError. A server refusal with a message still yields
                // Refreshed, but with no company.
                if (!selected.Success && selected.Message is null)
                    return RefreshOutcome.NetworkError;
            }

            return RefreshOutcome.Refreshed;
        }
        finally
        {
            // Released in finally so that an early return or an exception cannot leave the
            // semaphore held.
            _refreshLock.Release();
        }
    }

    /// <summary>
    /// Runs inside RefreshAsync while the lock is held. It must not call RefreshAsync, because
    /// SemaphoreSlim is not reentrant and the second wait would never end.
    /// </summary>
    private async Task<AuthResult> SelectCompanyInternalAsync(int companyId)
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, AppConfig.ApiBaseUrl + $"api/app-onboarding/select/{companyId}");
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
            using var resp = await _http.SendAsync(req);
            var (success, message, data) = ParseEnvelope(await resp.Content.ReadAsStringAsync());
            // The message falls back to a fixed text here, so the only null message comes from the
            // catch below.
            if (!success || ToCompanyToken(data, companyId) is not { } token)
                return new AuthResult(false, message ?? "Could not select company.");

            _session!.AccessToken = token.AccessToken;
            _session.ExpiresAtUtc = token.ExpiresAtUtc != default ? token.ExpiresAtUtc : JwtReader.Read(token.AccessToken)?.ExpiresAtUtc;
            _session.CompanyId = token.CompanyId;
            _session.CompanyName = token.CompanyName;
            _session.LastCompanyId = token.CompanyId;
            _session.LastCompanyName = token.CompanyName;
            await PersistAsync();
            return new AuthResult(true);
        }
        catch
        {
            return new AuthResult(false);
        }
    }

    /// <summary>
    /// Returns the same success text whether or not the account exists.
    /// </summary>
    public Task<AuthResult> ForgotPasswordAsync(string emailOrUsername)
    {
        var payload = new
        {
            usernameOrEmail = emailOrUsername.Trim(),
            appCode = AppConfig.AppCode
        };
        return PostAnonymousAsync("api/passwords/forgot", payload, "If an account exists for that email / username, a reset link has been sent.");
    }

    public Task<AuthResult> ResetPasswordAsync(string resetToken, string newPassword)
    {
        var payload = new
        {
            token = resetToken.Trim(),
            newPassword,
            confirmedPassword = newPassword
        };
        return PostAnonymousAsync("api/passwords/reset", payload, "Your password has been reset. You can sign in now.");
    }

    /// <summary>
    /// Sends no Authorization header. Only timeouts and transport errors are caught, so any other
    /// exception reaches the caller.
    /// </summary>
    private async Task<AuthResult> PostAnonymousAsync(string path, object body, string successMessage)
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, AppConfig.AuthApiBaseUrl + path)
            {
                Content = new StringContent(
                    JsonSerializer.Serialize(body, Json),
                    Encoding.UTF8,
                    "application/json")
            };
            using var resp = await _http.SendAsync(req);
            var text = await resp.Content.ReadAsStringAsync();
            var (success, message, _) = ParseEnvelope(text);
            // Success needs a 2xx status and either a true envelope or an empty body.
            if (resp.IsSuccessStatusCode && (success || string.IsNullOrWhiteSpace(text)))
                return new AuthResult(true, successMessage);
            // Prefers the first field validation error, then the server message unless it is blank
            // or "Success", and otherwise a generic text.
            var detail = FirstValidationError(text)
                ?? (string.IsNullOrWhiteSpace(message) || message == "Success"
                    ? "Request failed. Please try again."
                    : message);
            return new AuthResult(false, detail);
        }
        catch (TaskCanceledException)
        {
            return new AuthResult(false, "The server took too long to respond. Please try again.");
        }
        catch (HttpRequestException)
        {
            return new AuthResult(false, "Unable to reach the server. Please check your internet connection.");
        }
    }

    /// <summary>
    /// Expects errors to be an object that maps each field to an array of messages, which differs
    /// from the errors array that ParseEnvelope reads. It returns the first string of the first
    /// non-empty array in document order, and null on any parse failure.
    /// </summary>
    private static string? FirstValidationError(string text)
    {
        try
        {
            var root = JsonDocument.Parse(text).RootElement;
            if (Prop(root, "errors") is { ValueKind: JsonValueKind.Object } errors)
            {
                foreach (var prop in errors.EnumerateObject())
                {
                    if (prop.Value.ValueKind == JsonValueKind.Array && prop.Value.GetArrayLength() > 0)
                    {
                        var m = prop.Value[0];
                        if (m.ValueKind == JsonValueKind.String)
                            return m.GetString();
                    }
                }
            }
        }
        catch { }
        return null;
    }

    public async Task LogoutAsync()
    {
        // Both tokens are read before anything is cleared, so the logout request can still send
        // them.
        var refresh = _session?.RefreshToken;
        var access = _session?.AccessToken;
        try
        {
            if (!string.IsNullOrWhiteSpace(access))
            {
                using var req = new HttpRequestMessage(HttpMethod.Post, AppConfig.AuthApiBaseUrl + "api/auth/logout")
                {
                    Content = new StringContent(
                        JsonSerializer.Serialize(new { refreshToken = refresh, allDevices = false }, Json),
                        Encoding.UTF8,
                        "application/json")
                };
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", access);
                // An 8 s limit, shorter than the 60 s client timeout, so signing out does not hang
                // on a slow server.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(8));
                using var _ = await _http.SendAsync(req, cts.Token);
            }
        }
        catch { }
        _session = null;
        await _store.ClearAsync();
        // Raises Changed but not SessionExpired, which keeps a user sign-out apart from an expiry.
        Changed?.Invoke();
    }

    public async Task ExpireAsync()
    {
        // Does nothing when there is no session, so SessionExpired fires once per session even if
        // several calls expire it.
        if (_session is null) return;
        _session = null;
        await _store.ClearAsync();
        Changed?.Invoke();
        SessionExpired?.Invoke();
    }

    private async Task PersistAsync()
    {
        // Changed still fires when the session is null, so listeners can react to it being
        // cleared.
        if (_session is not null)
            await _store.SaveAsync(_session);
        Changed?.Invoke();
    }

    /// <summary>
    /// Returns null when data is not an object or has no token. A missing expiry becomes
    /// default(DateTime), which both callers check for.
    /// </summary>
    private static CompanyTokenDto? ToCompanyToken(JsonElement? data, int fallbackId)
    {
        if (data is not { ValueKind: JsonValueKind.Object } d) return null;
        var token = Str(d, "accessToken");
        if (string.IsNullOrWhiteSpace(token)) return null;
        return new CompanyTokenDto(
            token,
            Date(d, "expiresAtUtc") ?? default,
            Int(d, "companyId") ?? fallbackId,
            Str(d, "companyName") ?? "");
    }

    // ---- tolerant envelope / JSON helpers ----

    private static (bool Success, string? Message, JsonElement? Data) ParseEnvelope(string? text)
    {
        // Blank text, a non-object root and malformed JSON all give (false, null, null), so
        // callers never have to handle parse exceptions.
        if (string.IsNullOrWhiteSpace(text))
            return (false, null, null);
        try
        {
            // Clone makes the element independent of the JsonDocument, so the returned Data stays
            // usable after parsing is done.
            var root = JsonDocument.Parse(text).RootElement.Clone();
            if (root.ValueKind != JsonValueKind.Object)
                return (false, null, null);

            // Only a literal JSON true counts. A string "true" or the number 1 reads as failure.
            var jsonSuccess = Prop(root, "success") is { ValueKind: JsonValueKind.True };
            var message = Str(root, "message");
            // When there is no top-level message, the first errors entry is used, either as a
            // plain string or as its message property.
            if (string.IsNullOrWhiteSpace(message)
                && Prop(root, "errors") is { ValueKind: JsonValueKind.Array } errs && errs.GetArrayLength() > 0)
            {
                var e = errs[0];
                message = e.ValueKind == JsonValueKind.String ? e.GetString() : Str(e, "message");
            }
            // An absent or null data value becomes null, so callers can test it with is { }.
            var data = Prop(root, "data") is { } dElem
                && dElem.ValueKind is not JsonValueKind.Undefined and not JsonValueKind.Null
                    ? dElem
                    : (JsonElement?)null;
            return (jsonSuccess, message, data);
        }
        catch
        {
            return (false, null, null);
        }
    }

    /// <summary>
    /// A linear scan that ignores case, so the first matching property wins. A receiver that is not
    /// an object returns null, so chains over missing nested objects stay null.
    /// </summary>
    private static JsonElement? Prop(JsonElement e, string name)
    {
        if (e.ValueKind != JsonValueKind.Object)
            return null;
        foreach (var p in e.EnumerateObject())
            if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                return p.Value;
        return null;
    }

    private static string? Str(JsonElement e, string name) =>
        Prop(e, name) is { ValueKind: JsonValueKind.String } v ? v.GetString() : null;

    private static bool Bool(JsonElement e, string name) =>
        Prop(e, name) is { ValueKind: JsonValueKind.True };

    /// <summary>
    /// Non-integers and values outside int range give null. For example, 3.5 and 3000000000 both
    /// read as missing.
    /// </summary>
    private static int? Int(JsonElement e, string name) =>
        Prop(e, name) is { ValueKind: JsonValueKind.Number } v && v.TryGetInt32(out var i) ? i : null;

    /// <summary>
    /// A time with no offset is read as UTC, and one with an offset is converted to UTC, so 10:00
    /// at +02:00 becomes 08:00 UTC.
    /// </summary>
    private static DateTime? Date(JsonElement e, string name) =>
        Prop(e, name) is { ValueKind: JsonValueKind.String } v
        && DateTime.TryParse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var d)
            ? d
            : null;

    /// <summary>
    /// Web defaults write camelCase names. The anonymous payloads already use camelCase, so their
    /// names are sent as written.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
}
