/*
 * Reads claims from a JWT's payload segment, and keeps one session record as JSON under a fixed
 * key. JwtReader base64url-decodes the second dot-separated segment and parses it as JSON. Read
 * pulls out the expiry, company id, app id and name fields, while CanAddCompany scans the role
 * claims. SessionStore writes the record to MAUI SecureStorage and falls back to base64 text in
 * Preferences when that write throws. Loading tries secure storage first and then the Preferences
 * copy, and clearing removes both.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Decodes claims from a JWT payload WITHOUT validating the signature. Used only to read the
/// expiry and display identity; the server remains the source of truth.
/// </summary>
public static class JwtReader
{
    /// <summary>
    /// A field is null when its claim is absent or cannot be parsed.
    /// </summary>
    public sealed record Claims(DateTime? ExpiresAtUtc, int? CompanyId, string? FullName, string? Username, string? Email, long? AppId = null);

    /// <summary>Rule that gates the Add-Company form. ACC_ADMIN (and SUPER_ADMIN) may create a
    /// company; all other role codes may only use the existing companies.</summary>
    public static bool CanAddCompany(string token)
    {
        // A null token is treated as empty; at least a header and payload segment are needed, and
        // any decode or parse failure yields false.
        var parts = (token ?? "").Split('.');
        if (parts.Length < 2) return false;
        try
        {
            using var doc = JsonDocument.Parse(Encoding.UTF8.GetString(Base64Url(parts[1])));
            // `roles` / `role` may be a string or an array; also accept the full role
            // claim URI (…/claims/role).
            return doc.RootElement.EnumerateObject()
                .Where(p => p.Name is "roles" or "role" || p.Name.EndsWith("/role", StringComparison.Ordinal))
                .SelectMany(p => p.Value.ValueKind == JsonValueKind.Array
                                    ? p.Value.EnumerateArray().ToArray()
                                    : new[] { p.Value })
                .Any(v => v.ValueKind == JsonValueKind.String &&
                          v.GetString() is "ACC_ADMIN" or "SUPER_ADMIN");
        }
        catch { return false; }
    }

    public static Claims? Read(string token)
    {
        // Null is returned for a blank token, fewer than two segments, or any exception while
        // decoding or parsing.
        if (string.IsNullOrWhiteSpace(token)) return null;
        var parts = token.Split('.');
        if (parts.Length < 2) return null;
        try
        {
            using var doc = JsonDocument.Parse(Encoding.UTF8.GetString(Base64Url(parts[1])));
            var root = doc.RootElement;

            DateTime? exp = null;
            // exp is read only as whole Unix seconds; a string or fractional value leaves the
            // expiry null.
            if (root.TryGetProperty("exp", out var e) && e.TryGetInt64(out var secs))
                exp = DateTimeOffset.FromUnixTimeSeconds(secs).UtcDateTime;

            int? company = null;
            if (root.TryGetProperty("company_id", out var c))
            {
                // company_id may be a JSON number or a numeric string and must be positive: "12"
                // gives 12, while 0 or -3 leave it null.
                if (c.ValueKind == JsonValueKind.Number && c.TryGetInt32(out var n) && n > 0) company = n;
                else if (c.ValueKind == JsonValueKind.String && int.TryParse(c.GetString(), out var n2) && n2 > 0) company = n2;
            }

            long? appId = null;
            if (root.TryGetProperty("app_id", out var a))
            {
                long id;
                // Unlike company_id, app_id has no positivity check; a JSON null reaches
                // long.TryParse as null and leaves it unset.
                if (a.ValueKind == JsonValueKind.Number ? a.TryGetInt64(out id) : long.TryParse(a.GetString(), out id))
                    appId = id;
            }

            return new Claims(
                ExpiresAtUtc: exp,
                CompanyId: company,
                FullName: Str(root, "full_name", "fullName", "given_name"),
                Username: Str(root, "user_code", "unique_name", "name"),
                Email: Str(root, "email"),
                AppId: appId);
        }
        catch { return null; }
    }

    /// <summary>
    /// The first name holding a non-blank string wins, so the order of names sets precedence, e.g.
    /// full_name over given_name.
    /// </summary>
    private static string? Str(JsonElement root, params string[] names)
    {
        foreach (var n in names)
            if (root.TryGetProperty(n, out var v) && v.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(v.GetString()))
                return v.GetString();
        return null;
    }

    private static byte[] Base64Url(string input)
    {
        // Base64url is mapped back to the standard alphabet and its padding restored: a length of
        // 2 mod 4 needs "==" and 3 needs "="; a length of 1 mod 4 is passed on unchanged to
        // FromBase64String.
        var s = input.Replace('-', '+').Replace('_', '/');
        s += (s.Length % 4) switch { 2 => "==", 3 => "=", _ => "" };
        return Convert.FromBase64String(s);
    }
}

/// <summary>Persisted session. Access token in secure storage; this is its JSON envelope.</summary>
public sealed class SessionState
{
    public string AccessToken { get; set; } = string.Empty;
    public string? RefreshToken { get; set; }
    public DateTime? ExpiresAtUtc { get; set; }
    public string? FullName { get; set; }
    public string? Username { get; set; }
    public string? Email { get; set; }
    /// <summary>Application id from the JWT app_id claim.</summary>
    public long? ApplicationId { get; set; }
    public int? CompanyId { get; set; }
    public string? CompanyName { get; set; }
    /// <summary>Last accounting company the user worked in.</summary>
    public int? LastCompanyId { get; set; }
    public string? LastCompanyName { get; set; }
}

public sealed record CompanyOptionDto(int Id, string CompanyCode, string CompanyName, string? LegalName, bool IsActive,
                                      string SetupStatus = "Completed", bool AwaitingSetup = false);
public sealed record CompanyTokenDto(string AccessToken, DateTime ExpiresAtUtc, int CompanyId, string CompanyName);

public sealed class SessionStore
{
    /// <summary>
    /// Both SecureStorage and Preferences use this key.
    /// </summary>
    private const string Key = "dp.accounting.session.v1";
    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive reads.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public async Task<SessionState?> LoadAsync()
    {
        string? raw = null;
        // Errors are swallowed so the Preferences fallback still runs.
        try { raw = await Microsoft.Maui.Storage.SecureStorage.Default.GetAsync(Key); }
        catch { /* secure storage can be unavailable on some platforms */ }

        if (string.IsNullOrEmpty(raw))
        {
            // The fallback value is only base64 of the JSON, not encrypted.
            var obscured = Microsoft.Maui.Storage.Preferences.Default.Get<string>(Key, string.Empty);
            if (!string.IsNullOrEmpty(obscured))
            {
                try { raw = Encoding.UTF8.GetString(Convert.FromBase64String(obscured)); }
                catch { raw = null; }
            }
        }
        if (string.IsNullOrWhiteSpace(raw)) return null;
        // Malformed JSON yields null rather than an exception.
        try { return JsonSerializer.Deserialize<SessionState>(raw, Json); }
        catch { return null; }
    }

    public async Task SaveAsync(SessionState state)
    {
        var json = JsonSerializer.Serialize(state, Json);
        try
        {
            await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync(Key, json);
            // After a successful secure write the Preferences copy is removed, so only one copy
            // remains.
            Microsoft.Maui.Storage.Preferences.Default.Remove(Key);
        }
        catch
        {
            // Reached when the secure write or the removal throws.
            Microsoft.Maui.Storage.Preferences.Default.Set(Key, Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
        }
    }

    public Task ClearAsync()
    {
        // Secure-storage errors are ignored, but the Preferences removal is not wrapped.
        try { Microsoft.Maui.Storage.SecureStorage.Default.Remove(Key); } catch { }
        Microsoft.Maui.Storage.Preferences.Default.Remove(Key);
        return Task.CompletedTask;
    }
}
