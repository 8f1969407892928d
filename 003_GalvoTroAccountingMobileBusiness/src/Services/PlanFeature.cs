namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Plan-feature keys for feature-level gating.</summary>
public static class PlanFeature
{
    /// <summary>
    /// Keys are plain string constants, and renaming a value changes the key every caller checks.
    /// </summary>
    public const string Pos = "POS";
    public const string DocumentImport = "DOCUMENT_IMPORT";
}
