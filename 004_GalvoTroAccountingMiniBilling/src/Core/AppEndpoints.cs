namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Where this build looks, and who it trusts.
/// </summary>
public static class AppEndpoints
{
    /// <summary>
    /// Sent as appCode when signing in.
    /// </summary>
    public const string AppCode = "NORBEZA_MINIBILL";

    /// <summary>The licence server.</summary>
    public static Uri AuthApi =>
        Override("DPMINI_AUTH") ?? new Uri("https://authapi.galvotro.example/");

    private const string ManifestName = "minibilling-latest.json";

    public static Uri UpdateManifest =>
        Override("DPMINI_UPDATES") ?? new Uri("https://accounting.galvotro.example/downloads/" + ManifestName);

    public static Uri Website =>
        Override("DPMINI_WEBSITE") ?? new Uri("https://accounting.galvotro.example/");

    /// <summary>
    /// Website ends with a slash, so this resolves under its path rather than replacing the last
    /// segment.
    /// </summary>
    public static Uri BuyPage => new Uri(Website, "mini-billing#start");

    /// <summary>The licence signing key; null means this build cannot be activated.</summary>
    public static string? LicenceKey => DebugFile("DPMINI_LICENCE_KEY") ?? Resource("licence-public.pem");

    /// <summary>The release signing key.</summary>
    public static string? UpdateKey => DebugFile("DPMINI_UPDATE_KEY") ?? Resource("update-public.pem");

    private static Uri? Override(string name) => null;

    private static string? DebugFile(string name) => null;

    /// <summary>Read an embedded key; null when the resource is missing.</summary>
    private static string? Resource(string name)
    {
        // Manifest resource names are matched exactly, including any namespace prefix. An
        // unmatched name gives null.
        using var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        if (stream is null) return null;
        using var reader = new System.IO.StreamReader(stream);
        // Returns the PEM text as read, without parsing it.
        string text = reader.ReadToEnd();
        return text;
    }
}
