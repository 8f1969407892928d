using System.Security.Cryptography;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// This PC's own P-256 key pair, made on first use and kept in <c>device.key</c> beside the
/// database, wrapped by the key protector so it only opens for this Windows user. The public
/// half goes out as SubjectPublicKeyInfo; signatures are ECDSA over SHA-256. What is encrypted
/// to it is ECIES: the sender's one-time public key (SubjectPublicKeyInfo, 91 bytes), a 12-byte
/// nonce, a 16-byte tag, then AES-256-GCM ciphertext under SHA-256 of the ECDH secret.
/// </summary>
public sealed class WindowsDeviceKey(IKeyProtector protector, MiniDatabase database) : IDeviceKey
{
    private const int SenderKeySize = 91, NonceSize = 12, TagSize = 16;
    private readonly Lazy<ECDsa> _key = new(() => LoadOrCreate(protector, Path.Combine(database.Folder, "device.key")));

    public byte[] PublicKey => _key.Value.ExportSubjectPublicKeyInfo();

    public byte[] Sign(byte[] data) => _key.Value.SignData(data, HashAlgorithmName.SHA256);

    public byte[] Decrypt(byte[] data)
    {
        if (data.Length < SenderKeySize + NonceSize + TagSize)
            throw new CryptographicException("The data is too short.");
        using var mine = ECDiffieHellman.Create(_key.Value.ExportParameters(true));
        using var sender = ECDiffieHellman.Create();
        sender.ImportSubjectPublicKeyInfo(data.AsSpan(0, SenderKeySize), out _);
        byte[] key = mine.DeriveKeyFromHash(sender.PublicKey, HashAlgorithmName.SHA256);
        byte[] plain = new byte[data.Length - SenderKeySize - NonceSize - TagSize];
        using var gcm = new AesGcm(key, TagSize);
        gcm.Decrypt(data.AsSpan(SenderKeySize, NonceSize), data.AsSpan(SenderKeySize + NonceSize + TagSize),
            data.AsSpan(SenderKeySize + NonceSize, TagSize), plain);
        return plain;
    }

    private static ECDsa LoadOrCreate(IKeyProtector protector, string path)
    {
        var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        if (File.Exists(path))
        {
            // A key that does not open here stays on disk untouched; the licence then reads as
            // belonging to another PC rather than being silently replaced.
            key.ImportPkcs8PrivateKey(protector.Unprotect(File.ReadAllBytes(path)), out _);
            return key;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, protector.Protect(key.ExportPkcs8PrivateKey()));
        return key;
    }
}
