namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// A newer build offered by the update manifest for this platform (see
/// <see cref="UpdateService"/>). <see cref="FileUrl"/> sits beside the manifest.
/// </summary>
public sealed record AppUpdate(
    string Version,
    string[] Notes,
    bool Mandatory,
    Uri FileUrl,
    long SizeBytes,
    string Sha256);
