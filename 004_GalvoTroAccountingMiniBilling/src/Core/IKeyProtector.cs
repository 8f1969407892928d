namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Wraps and unwraps small secrets.
/// </summary>
public interface IKeyProtector
{
    /// <summary>
    /// Unprotect must return the exact bytes that were passed to Protect.
    /// </summary>
    byte[] Protect(byte[] data);
    byte[] Unprotect(byte[] data);
}
