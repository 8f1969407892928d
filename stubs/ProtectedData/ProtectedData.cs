// Stand-in for System.Security.Cryptography.ProtectedData (Windows DPAPI), which only works on
// Windows. Data is sealed with AES-GCM under a random 256-bit key kept in a file in the user's
// profile (~/.protecteddata/user.key, or machine.key for LocalMachine), readable by its owner
// only; the entropy is bound in as associated data. Like DPAPI, another user, another machine,
// other entropy or a changed blob cannot unprotect it: that throws CryptographicException.
namespace System.Security.Cryptography;

public enum DataProtectionScope { CurrentUser, LocalMachine }

public static class ProtectedData
{
    private const int NonceSize = 12, TagSize = 16;
    private static readonly object Gate = new();

    public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        ArgumentNullException.ThrowIfNull(userData);
        byte[] nonce = RandomNumberGenerator.GetBytes(NonceSize);
        byte[] tag = new byte[TagSize];
        byte[] cipher = new byte[userData.Length];
        using (var aes = new AesGcm(Key(scope), TagSize))
            aes.Encrypt(nonce, userData, cipher, tag, optionalEntropy);
        return [.. nonce, .. tag, .. cipher];
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope)
    {
        ArgumentNullException.ThrowIfNull(encryptedData);
        if (encryptedData.Length < NonceSize + TagSize)
            throw new CryptographicException("The data is not protected data.");
        byte[] plain = new byte[encryptedData.Length - NonceSize - TagSize];
        using (var aes = new AesGcm(Key(scope), TagSize))
            aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize),
                encryptedData.AsSpan(NonceSize, TagSize), plain, optionalEntropy);
        return plain;
    }

    /// <summary>The scope's key, made on first use.</summary>
    private static byte[] Key(DataProtectionScope scope)
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".protecteddata");
        string path = Path.Combine(folder, scope == DataProtectionScope.CurrentUser ? "user.key" : "machine.key");
        lock (Gate)
        {
            if (File.Exists(path)) return File.ReadAllBytes(path);
            Directory.CreateDirectory(folder);
            byte[] key = RandomNumberGenerator.GetBytes(32);
            string temp = path + ".tmp";
            File.WriteAllBytes(temp, key);
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            File.Move(temp, path);
            return key;
        }
    }
}
