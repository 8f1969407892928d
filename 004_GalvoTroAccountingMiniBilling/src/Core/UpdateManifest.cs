using System.Text.Json.Serialization;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// The small file on our server that says "version X is ready". 
///
/// It deliberately has no download links of its own. The app rebuilds
/// the address of the new version's zip from <see cref="FileName"/>, using the
/// address the manifest itself came from. That way nothing extra in the
/// signature can be detached and reused with a different address.
/// 
/// <see cref="Notes"/> describe the new version and are not signed. Do not
/// rely on them for anything important.
/// </summary>
public sealed record UpdateManifest(
    string Version,         // e.g. "1.0.5"
    string[] Notes,         // shown to the shopkeeper before they agree
    string FileName,
    string Sha256,
    long SizeBytes,
    string Signature);      // ECDSA over the line built by UpdateService.SignedText
