/*
 * Holds app-wide settings as static properties that start at built-in defaults and are overwritten
 * from the packaged appsettings.json when Load runs, so file values only appear after Load. Load
 * clears two saved preference keys, parses the file and applies each value only if it passes its
 * own check. A failed open or parse leaves the current values. DeviceId is separate: it creates
 * and persists a per-install identifier in preferences.
 */
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// App settings: embedded appsettings.json → defaults.
/// </summary>
public static class AppConfig
{
    /// <summary>
    /// These serve both as the initial property values and as what Normalize returns for a missing,
    /// blank or non-http(s) setting.
    /// </summary>
    private const string FallbackApi = "https://accountingapi.example/";
    private const string FallbackAuth = "https://authapi.example/";

    /// <summary>Name fixed in code (not from settings file).</summary>
    public const string AppName = "GalvoTro Accounting";

    public static string ApiBaseUrl { get; private set; } = FallbackApi;
    public static string AuthApiBaseUrl { get; private set; } = FallbackAuth;
    public static string AppCode { get; private set; } = "NORBEZA_ACCOUNTING";
    public static Uri UpdateManifestUrl { get; private set; } = new("https://accounting.example/downloads/latest.json");
    public static string BillingUrl { get; private set; } = "https://auth.example/billing";

    public static void Load()
    {
        // Saved cfg.api / cfg.auth values are never trusted; URLs come from appsettings only.
        Preferences.Default.Remove("cfg.api");
        Preferences.Default.Remove("cfg.auth");

        try
        {
            // Task.Run runs the async open on the thread pool, so blocking with GetResult does not
            // depend on the caller's synchronization context. Any exception from here on is
            // swallowed by the catch, and properties assigned before it keep their new values.
            using var s = Task.Run(() => FileSystem.OpenAppPackageFileAsync("appsettings.json")).GetAwaiter().GetResult();
            using var doc = JsonDocument.Parse(s);
            var root = doc.RootElement;
            ApiBaseUrl = Normalize(Read(root, "ApiBaseUrl"), FallbackApi);
            AuthApiBaseUrl = Normalize(Read(root, "AuthApiBaseUrl"), FallbackAuth);
            if (Uri.TryCreate(Read(root, "UpdateManifestUrl"), UriKind.Absolute, out var updateManifest) &&
                (updateManifest.Scheme == Uri.UriSchemeHttps || updateManifest.IsLoopback))
            {
                UpdateManifestUrl = updateManifest;
            }
            if (Uri.TryCreate(Read(root, "BillingUrl"), UriKind.Absolute, out var billing) &&
                billing.Scheme == Uri.UriSchemeHttps)
            {
                BillingUrl = billing.ToString();
            }
            var ac = Read(root, "AppCode");
            if (ac is { Length: > 0 })
                AppCode = ac;
        }
        catch
        {
            // keep fallbacks
        }
    }

    private static string? Read(JsonElement root, string name) =>
        root.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String ? p.GetString() : null;

    private static string Normalize(string? url, string fallback)
    {
        if (string.IsNullOrWhiteSpace(url)) return fallback;
        url = url.Trim();
        if (!url.EndsWith('/')) url += "/";
        if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || (u.Scheme != Uri.UriSchemeHttps && u.Scheme != Uri.UriSchemeHttp))
            return fallback;
        return url;
    }

    public static string DeviceId
    {
        get
        {
            // The first read on an install stores a new 32-hex-digit GUID; later reads return that
            // stored value until preferences are cleared.
            var id = Preferences.Default.Get("device.id", string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                Preferences.Default.Set("device.id", id);
            }
            return id;
        }
    }
}
