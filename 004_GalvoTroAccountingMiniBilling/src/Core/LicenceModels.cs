/*
 * Verifies and decrypts a device-bound licence envelope. Open checks version 1 and an ECDSA
 * SHA-256 signature first. It then recovers the AES key through the device key, decrypts the
 * payload with AES-GCM and deserializes it. Finally it requires a matching app code and device
 * hash, and throws InvalidOperationException on each failed check.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GalvoTro.Accounting.MiniBilling.Core;

public sealed record LicenceEnvelope(int V, string Kid, string Key, string Nonce, string Tag, string Data, string Sig);

public sealed record LicenceBusiness(string Name, string Phone);

public sealed record LicencePayload(string LicenceId, string AppCode, long TenantRef, LicenceBusiness Business,
    string Email, string DeviceHash, string Plan, DateTime ValidFrom, DateTime ValidTo, DateTime GraceUntil,
    DateTime IssuedUtc, long Sequence, bool Revoked);

public sealed record LicenceStatus(LicenceState State, string Message, int DaysLeft = 0, LicencePayload? Licence = null);

public static class LicenceCodec
{
    /// <summary>
    /// Web defaults read camelCase JSON property names case-insensitively.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// The signature covers every field except V and Sig, in this order, so changing the layout
    /// invalidates issued licences.
    /// </summary>
    public static byte[] SignedText(LicenceEnvelope e)
        => Encoding.UTF8.GetBytes($"DPLIC1.{e.Kid}.{e.Key}.{e.Nonce}.{e.Tag}.{e.Data}");

    /// <summary>
    /// Gives 64 lowercase hex characters, compared exactly with the payload's DeviceHash.
    /// </summary>
    public static string DeviceHash(byte[] publicKey)
        => Convert.ToHexString(SHA256.HashData(publicKey)).ToLowerInvariant();

    public static LicencePayload Open(LicenceEnvelope envelope, string serverPublicKeyPem, IDeviceKey device)
    {
        using var server = ECDsa.Create();
        server.ImportFromPem(serverPublicKeyPem);
        if (envelope.V != 1 || !server.VerifyData(SignedText(envelope), Convert.FromBase64String(envelope.Sig), HashAlgorithmName.SHA256))
            throw new InvalidOperationException("The licence signature is not valid.");

        var key = device.Decrypt(Convert.FromBase64String(envelope.Key));
        var data = Convert.FromBase64String(envelope.Data);
        var plain = new byte[data.Length];
        // 16 is the required tag length in bytes.
        using var gcm = new AesGcm(key, 16);
        // Throws on a tag mismatch, so unauthenticated plaintext is never deserialized.
        gcm.Decrypt(Convert.FromBase64String(envelope.Nonce), data, Convert.FromBase64String(envelope.Tag), plain);

        var payload = JsonSerializer.Deserialize<LicencePayload>(plain, Json)
            ?? throw new InvalidOperationException("The licence is empty.");
        if (payload.AppCode != "NORBEZA_MINIBILL" || payload.DeviceHash != DeviceHash(device.PublicKey))
            throw new InvalidOperationException("This licence belongs to another PC or product.");
        return payload;
    }
}
