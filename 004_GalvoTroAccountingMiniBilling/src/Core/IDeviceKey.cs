namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// The device's own key pair. Only the public half is exposed.
/// </summary>
public interface IDeviceKey
{
    /// <summary>The public half of the device key.</summary>
    byte[] PublicKey { get; }

    /// <summary>Decrypts what was encrypted to the public half.</summary>
    byte[] Decrypt(byte[] data);

    /// <summary>Signs so the public half can verify.</summary>
    byte[] Sign(byte[] data);
}
