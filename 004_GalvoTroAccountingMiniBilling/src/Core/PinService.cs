using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>Master PIN gate for the device. The settings store holds a salted
/// PBKDF2 hash of the PIN (salt.hash, base64). No PIN set means the gate opens
/// inert.</summary>
public sealed class PinService
{
    private const string Key = "pin";
    private readonly SettingsService _settings;

    // Wrong-PIN throttle: mutable on purpose, lives for the service's lifetime and
    // gates the one place a PIN is checked, VerifyAsync.
    private int _failures;
    private DateTime _waitUntil;

    public PinService(SettingsService settings) => _settings = settings;

    public async Task<bool> IsSetAsync(CancellationToken ct = default)
        => await _settings.GetValueAsync(Key, ct) is not null;

    public async Task SetAsync(string pin, CancellationToken ct = default)
    {
        // An empty or null PIN clears the stored hash and turns the gate off. The 4-to-6 digit
        // rule does not apply to it.
        if (string.IsNullOrEmpty(pin))
        {
            await _settings.SetValueAsync(Key, null, ct);
            return;
        }

        if (pin.Length is < 4 or > 6 || !pin.All(char.IsAsciiDigit))
        {
            throw new ArgumentException("The PIN is 4 to 6 digits.");
        }

        // Each set draws a new 16-byte salt, so the same PIN is stored as a different string every
        // time. Base64 never produces a dot, so the dot can separate salt from hash.
        var salt = RandomNumberGenerator.GetBytes(16);
        await _settings.SetValueAsync(Key,
            $"{Convert.ToBase64String(salt)}.{Convert.ToBase64String(Hash(pin, salt))}", ct);
    }

    /// <summary>Throws when a wrong-PIN wait is still running, so the caller can
    /// show the time.</summary>
    public async Task<bool> VerifyAsync(string pin, CancellationToken ct = default)
    {
        // The lockout check runs before the store is read, so no hashing or counting happens
        // during a wait. The message rounds up: 12.3 seconds left shows as 13.
        var wait = _waitUntil - DateTime.UtcNow;
        if (wait > TimeSpan.Zero)
        {
            throw new InvalidOperationException($"Wait {Math.Ceiling(wait.TotalSeconds)} seconds and try again.");
        }

        var stored = await _settings.GetValueAsync(Key, ct);
        if (stored is null)
        {
            return true;
        }

        var parts = stored.Split('.');
        var hash = Hash(pin, Convert.FromBase64String(parts[0]));
        // FixedTimeEquals compares all 32 bytes instead of stopping at the first mismatch.
        if (CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(parts[1])))
        {
            _failures = 0;
            return true;
        }

        // From the fifth wrong try on, the wait grows by 30 seconds each time.
        if (++_failures >= 5)
        {
            // The fifth failure waits 30 seconds, the sixth 60 and the seventh 90. Only a correct
            // PIN resets the count.
            _waitUntil = DateTime.UtcNow.AddSeconds(30 * (_failures - 4));
        }

        return false;
    }

    /// <summary>
    /// Changing the iteration count, algorithm or length makes every stored PIN fail to verify.
    /// </summary>
    private static byte[] Hash(string pin, byte[] salt)
        => Rfc2898DeriveBytes.Pbkdf2(pin, salt, 200_000, HashAlgorithmName.SHA256, 32);
}
