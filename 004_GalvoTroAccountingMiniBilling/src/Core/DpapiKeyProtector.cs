using System.Security.Cryptography;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Protects the database key with DPAPI, scoped to the current Windows user on this machine.
/// </summary>
public sealed class DpapiKeyProtector : IKeyProtector
{
    // Entropy of its own, so the protected key cannot be unprotected with another product's entropy.
    static readonly byte[] Entropy = System.Text.Encoding.UTF8.GetBytes(
        "GalvoTro.MiniBilling.db.v1");

    /// <summary>
    /// Only the same Windows user on this machine can unprotect; changing Entropy would make every
    /// existing key file unreadable.
    /// </summary>
    public byte[] Protect(byte[] data) =>
        ProtectedData.Protect(data, Entropy, DataProtectionScope.CurrentUser);

    public byte[] Unprotect(byte[] data) =>
        ProtectedData.Unprotect(data, Entropy, DataProtectionScope.CurrentUser);
}
