namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Both values may be null: no extra folder, or no portable copy taken yet.
/// </summary>
public sealed class BackupSettings
{
    /// <summary>Optional folder where portable copies are kept.</summary>
    public string? ExtraFolder { get; set; }

    /// <summary>When the last portable copy was taken.</summary>
    public DateTime? LastPortableUtc { get; set; }
}
