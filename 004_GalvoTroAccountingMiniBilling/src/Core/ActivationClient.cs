/*
 * Licences this device against the licence server, then renews, releases or pays for that licence.
 * Activation first signs in with email and password. After that, every licence action fetches a
 * fresh server nonce, signs a dot-joined text with the device key and posts it through one shared
 * sender. That sender requires HTTPS and turns refusals into exceptions. Activation and refresh
 * hand the returned envelope to the licence service, and deactivation removes the local licence
 * only after the server accepts.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Keeps no state of its own beyond the injected services, but DeviceName is static, so setting it
/// changes the name every instance sends.
/// </summary>
public sealed class ActivationClient(LicenceService licence, IDeviceKey device,
    FileLog log, HttpClient http)
{
    // This device's name as the server sees it.
    public static string DeviceName { get; set; } = Environment.MachineName;

    /// <summary>Sign in and install a licence for this device.</summary>
    public async Task ActivateAsync(string email, string password, CancellationToken ct = default)
    {
        // Checked before any network call, so a build without an embedded licence key fails
        // without contacting the server.
        if (AppEndpoints.LicenceKey is null)
            throw new InvalidOperationException("This build has no licence key, so it cannot be activated.");
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
            throw new ArgumentException("Enter your email and password.");

        // The full hash goes into the activation signature below, while only its first 32
        // characters are sent as the sign-in device id.
        string hash = LicenceCodec.DeviceHash(device.PublicKey);
        var login = await SendAsync("api/auth/login", new
        {
            email = email.Trim(), password, appCode = AppEndpoints.AppCode,
            remember = false,
            deviceId = hash[..32],
            deviceInfo = "GalvoTroMiniBilling/" + (OperatingSystem.IsAndroid() ? "Android" : "Windows"),
        }, null, ct);

        // Either flag in the sign-in reply aborts activation before a token is used.
        if (login.TryGetProperty("twoFactorRequired", out var twoFactor)
            && twoFactor.ValueKind == JsonValueKind.True)
            throw new InvalidOperationException("This account uses two-step sign-in, which activation does not support yet.");
        if (login.TryGetProperty("forcePasswordChange", out var forced)
            && forced.ValueKind == JsonValueKind.True)
            throw new InvalidOperationException("Set your password on the website first, then activate.");
        string? tokenValue = login.TryGetProperty("accessToken", out var t) ? t.GetString() : null;
        if (tokenValue is null)
            throw new InvalidOperationException("Sign-in failed.");
        string token = tokenValue;

        // The nonce is requested only after sign-in succeeds; activation is the only call here
        // that sends the bearer token, and the other licence calls rely on the device signature
        // alone.
        string nonce = await ChallengeAsync(ct);
        var data = await SendAsync("api/licence/activate", new
        {
            devicePublicKey = Convert.ToBase64String(device.PublicKey),
            deviceName = DeviceName,
            nonce,
            signature = Sign($"activate.{nonce}.{hash}"),
        }, token, ct);

        await licence.InstallAsync(Read(data), ct);
        log.Write("Info", "Licence", "Activated.");
    }

    /// <summary>
    /// Renew when online. On network or server errors, keep the current licence.
    /// </summary>
    public async Task<bool> RefreshAsync(CancellationToken ct = default)
    {
        var current = licence.Status.Licence;
        // With no installed licence there is nothing to renew, so false is returned without any
        // network traffic.
        if (current is null) return false;

        // Server refusals also arrive as InvalidOperationException from SendAsync, so they give
        // false too and the current licence stays installed; exception types not listed here
        // propagate to the caller.
        try
        {
            string nonce = await ChallengeAsync(ct);
            string signedText = $"refresh.{nonce}.{current.LicenceId}.{current.DeviceHash}";
            var data = await SendAsync("api/licence/refresh", new
            {
                licenceId = current.LicenceId,
                nonce,
                signature = Sign(signedText),
            }, null, ct);

            await licence.InstallAsync(Read(data), ct);
            return true;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException or JsonException)
        {
            log.Write("Info", "Licence", "Refresh not possible: " + ex.Message);
            return false;
        }
    }

    /// <summary>Free this PC's licence seat. The local licence is removed after the server accepts it.</summary>
    public async Task DeactivateAsync(CancellationToken ct = default)
    {
        var current = licence.Status.Licence
            ?? throw new InvalidOperationException("This copy is not activated.");
        string nonce = await ChallengeAsync(ct);
        string signedText = $"deactivate.{nonce}.{current.LicenceId}.{current.DeviceHash}";
        await SendAsync("api/licence/deactivate", new
        {
            licenceId = current.LicenceId,
            nonce,
            signature = Sign(signedText),
        }, null, ct);

        // Reached only when SendAsync returned; a refusal throws first and leaves the local
        // licence in place.
        licence.Remove();
        log.Write("Info", "Licence", "This PC was released.");
    }

    /// <summary>
    /// In-app renewal needs no password: the request is signed with this PC's
    /// key and checked for this licence on the server.
    /// </summary>
    public Task<RenewalInfo> RenewalInfoAsync(CancellationToken ct = default)
        => DeviceCallAsync<RenewalInfo>("api/licence/renew/info", "renewinfo",
            (id, nonce, sign) => new { licenceId = id, nonce, signature = sign }, ct);

    public Task<RenewalOrder> RenewAsync(long priceId, string? coupon,
        CancellationToken ct = default)
        => DeviceCallAsync<RenewalOrder>("api/licence/renew", "renew",
            (id, nonce, sign) => new { licenceId = id, nonce, signature = sign,
                priceId, coupon }, ct);

    public Task<RenewalOrder> SendPaymentReferenceAsync(long orderId, string reference,
        CancellationToken ct = default)
    {
        // The check uses the trimmed text, and the trimmed text is what gets sent, so "  ab " is
        // rejected because "ab" has only two characters.
        if (string.IsNullOrWhiteSpace(reference) || reference.Trim().Length < 4)
            throw new ArgumentException("Enter the bank or UPI reference number.");
        return DeviceCallAsync<RenewalOrder>("api/licence/renew/reference", "reference",
            (id, nonce, sign) => new { licenceId = id, nonce, signature = sign,
                orderId, reference = reference.Trim() }, ct);
    }

    /// <summary>
    /// The lambda receives licence id, nonce and signature and builds the request body; for action
    /// "renew", nonce "n1" and licence "L7", the signed text is "renew.n1.L7." followed by the
    /// device hash.
    /// </summary>
    private async Task<T> DeviceCallAsync<T>(string path, string action,
        Func<string, string, string, object> body, CancellationToken ct)
    {
        var current = licence.Status.Licence
            ?? throw new InvalidOperationException("Activate this PC first.");
        string nonce = await ChallengeAsync(ct);
        string signText = $"{action}.{nonce}.{current.LicenceId}.{current.DeviceHash}";
        var data = await SendAsync(path, body(current.LicenceId, nonce, Sign(signText)),
            null, ct);
        // A JSON null maps to a null result, which is turned into an exception here.
        return JsonSerializer.Deserialize<T>(data, LicenceCodec.Json)
            ?? throw new InvalidOperationException("The server did not answer properly.");
    }

    private async Task<string> ChallengeAsync(CancellationToken ct)
    {
        // Each call posts an empty object and gets a new nonce; a missing or null nonce field
        // counts as a bad reply.
        var data = await SendAsync("api/licence/challenge", new { }, null, ct);
        return data.TryGetProperty("nonce", out var n) ? n.GetString()
            ?? throw new InvalidOperationException("The server did not answer properly.")
            : throw new InvalidOperationException("The server did not answer properly.");
    }

    /// <summary>
    /// The text is encoded as UTF-8, signed by the device key and Base64-encoded for the JSON body.
    /// </summary>
    private string Sign(string text) => Convert.ToBase64String(device.Sign(System.Text.Encoding.UTF8.GetBytes(text)));

    private static LicenceEnvelope Read(JsonElement data) =>
        JsonSerializer.Deserialize<LicenceEnvelope>(data, LicenceCodec.Json)
        ?? throw new InvalidOperationException("The server sent no licence.");

    private async Task<JsonElement> SendAsync(string path, object body, string? bearer,
        CancellationToken ct)
    {
        var uri = new Uri(AppEndpoints.AuthApi, path);
        // Plain HTTP is refused except for loopback addresses.
        if (uri.Scheme != Uri.UriSchemeHttps && !uri.IsLoopback)
            throw new InvalidOperationException("The licence server must use HTTPS.");
        using var request = new HttpRequestMessage(HttpMethod.Post, uri)
        {
            Content = JsonContent.Create(body),
        };
        if (bearer is not null)
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", bearer);
        using var response = await http.SendAsync(request, ct);
        string text = await response.Content.ReadAsStringAsync(ct);

        // An empty body or unparsable JSON leaves this default element, whose kind is Undefined,
        // so the reply is treated as a failure below.
        JsonElement payload = default;
        try
        {
            if (text.Length > 0)
                payload = JsonDocument.Parse(text).RootElement.Clone();
        }
        catch (JsonException) { }

        bool objectReply = payload.ValueKind == JsonValueKind.Object;
        // Fails on a non-success status, a non-object body, or an explicit success false even with
        // status 200; the server's message is used when present, otherwise the numeric status
        // code.
        if (!response.IsSuccessStatusCode || !objectReply
            || (payload.TryGetProperty("success", out var ok) && ok.ValueKind == JsonValueKind.False))
        {
            string? message = objectReply
                && payload.TryGetProperty("message", out var msg) ? msg.GetString() : null;
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(message)
                ? $"The server refused the request ({(int)response.StatusCode})." : message);
        }
        // Replies wrapped in a data member are unwrapped; otherwise the whole object is returned.
        return payload.TryGetProperty("data", out var data) ? data.Clone() : payload;
    }
}
