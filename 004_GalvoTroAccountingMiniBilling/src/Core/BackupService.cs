using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Safety copies and password-protected backups. A safety copy is taken
/// before the app replaces the database under you — if that ever goes
/// wrong, the data before it is still on disk.
/// </summary>
/// <param name="database">The running database.</param>
/// <param name="settings">The stored settings.</param>
/// <param name="protector">Keeps the recovery password.</param>
/// <param name="log">A failed safety copy before a restore is written here, not raised.</param>
public sealed class BackupService(MiniDatabase database, SettingsService settings, IKeyProtector protector, FileLog log)
{
    private MiniDatabase _database = database;
    private SettingsService _settings = settings;
    private IKeyProtector _protector = protector;
    private FileLog _log = log;
    /// <summary>
    /// Written as the file header and bound into encryption as associated data; backups made under
    /// another value will not open.
    /// </summary>
    private const string Magic = "DPMBAK1";
    /// <summary>
    /// Restore derives the key again with this count, so changing it makes existing backups and the
    /// stored key unusable.
    /// </summary>
    private const int Iterations = 600000;

    /// <summary>
    /// Safety copies kept around; the oldest are removed.
    /// </summary>
    public const int KeepCopies = 7;

    private string RecoveryPath
    {
        get
        {
            return Path.Combine(_database.Folder, "recovery.bin");
        }
    }

    /// <summary>
    /// True when a recovery password has been set.
    /// </summary>
    public bool HasRecoveryPassword
    {
        get
        {
            return File.Exists(RecoveryPath);
        }
    }

    /// <summary>
    /// The stored backup settings.
    /// </summary>
    /// <param name="ct">Cancels the query.</param>
    /// <returns>The stored backup settings, or defaults if none.</returns>
    public async Task<BackupSettings> GetSettingsAsync(CancellationToken ct = default)
    {
        string json = await _settings.GetValueAsync("backup", ct);
        BackupSettings settings;
        if (json == null)
        {
            settings = new BackupSettings();
        }
        else
        {
            settings = JsonSerializer.Deserialize<BackupSettings>(json) ?? new BackupSettings();
        }
        return settings;
    }

    /// <summary>
    /// Saves the backup settings.
    /// </summary>
    /// <param name="value">The settings to store.</param>
    /// <param name="ct">Cancels the write.</param>
    public Task SaveSettingsAsync(BackupSettings value, CancellationToken ct = default)
    {
        return _settings.SetValueAsync("backup", JsonSerializer.Serialize(value), ct);
    }

    /// <summary>
    /// Sets the password that unlocks a portable backup. It is kept in
    /// protected local storage, so the app can write its own backups.
    /// </summary>
    /// <param name="password">The new password.</param>
    public void SetRecoveryPassword(string password)
    {
        // Only the length check trims; the full text, spaces included, derives the key and must be
        // typed the same way at restore.
        if (password.Trim().Length < 8)
        {
            throw new ArgumentException("The recovery password needs at least 8 characters.");
        }
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        byte[] check = Derive(password, salt);
        // Stores the 16-byte salt then the 32-byte derived key, so backups can be written without
        // asking for the password. A new password gets a new salt, so older backups still need the
        // old password.
        File.WriteAllBytes(RecoveryPath, _protector.Protect([.. salt, .. check]));
    }

    private static byte[] Derive(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
    }

    /// <summary>
    /// Copies the database to the safety-copy folder, keeping the newest
    /// <see cref="KeepCopies" />.
    /// </summary>
    /// <param name="ct">Cancels the copy.</param>
    /// <returns>The path of the safety copy.</returns>
    public async Task<string> SafetyCopyAsync(CancellationToken ct = default)
    {
        string path = Path.Combine(_database.SnapshotFolder, $"auto-{DateTime.Now:yyyyMMdd-HHmmss}.db");
        await _database.SnapshotAsync(path, ct);
        // Names embed yyyyMMdd-HHmmss, so sorting by name puts the newest first; Skip(7) keeps
        // seven.
        foreach (FileInfo item in new DirectoryInfo(_database.SnapshotFolder).GetFiles("auto-*.db").OrderByDescending(f => f.Name).Skip(7))
        {
            item.Delete();
        }
        return path;
    }

    /// <summary>
    /// Writes an encrypted copy into <paramref name="folder" />, keeping
    /// the newest <see cref="KeepCopies" />.
    /// </summary>
    /// <param name="folder">Where it is written — a USB drive or a shared folder.</param>
    /// <param name="ct">Cancels the backup.</param>
    /// <returns>The path of the file.</returns>
    public async Task<string> PortableBackupAsync(string folder, CancellationToken ct = default)
    {
        if (!HasRecoveryPassword)
        {
            throw new InvalidOperationException("Set a recovery password first.");
        }
        byte[] stored = _protector.Unprotect(await File.ReadAllBytesAsync(RecoveryPath, ct));
        // Same layout that SetRecoveryPassword writes: salt, then key.
        byte[] salt = stored[..16];
        byte[] key = stored[16..];
        Directory.CreateDirectory(folder);
        Company info = await _settings.GetCompanyAsync(ct) ?? throw new InvalidOperationException("Finish the shop setup first.");
        // This copy is unencrypted, and the finally block deletes it even if reading fails.
        string copy = Path.Combine(_database.Folder, "backup.tmp");
        await _database.SnapshotAsync(copy, ct);
        byte[] db;
        try
        {
            byte[] dbKey = _database.Key;
            byte[] content = await File.ReadAllBytesAsync(copy, ct);
            // Restore splits the plaintext at byte 32, so this layout relies on the database key
            // being 32 bytes.
            db = [.. dbKey, .. content];
        }
        finally
        {
            File.Delete(copy);
        }
        // The same key serves every backup, so each one needs a fresh random 12-byte nonce.
        byte[] iv = RandomNumberGenerator.GetBytes(12);
        byte[] cipher = new byte[db.Length];
        byte[] tag = new byte[16];
        using (AesGcm aes = new AesGcm(key, 16))
        {
            aes.Encrypt(iv, db, cipher, tag, Encoding.ASCII.GetBytes(Magic));
        }
        string brand = info.CompanyName;
        // Keeps up to 20 letters or digits, e.g. "A&B Stores Ltd" becomes "ABStoresLtd"; an empty
        // result falls back to "shop".
        string slug = new string((from c in brand
                                  where char.IsLetterOrDigit(c)
                                  select c).Take(20).ToArray());
        string text;
        if (slug.Length != 0)
        {
            text = slug;
        }
        else
        {
            text = "shop";
        }
        string name = text;
        // The name is only precise to the minute, so a second backup in the same minute overwrites
        // the first.
        string path = Path.Combine(folder, $"MiniBilling-{name}-{DateTime.Now:yyyyMMdd-HHmm}.dpmbak");
        // Header is 7 + 16 salt + 12 nonce + 16 tag = 51 bytes before the ciphertext; restore
        // reads the same offsets.
        await using (FileStream stream = File.Create(path))
        {
            await stream.WriteAsync(Encoding.ASCII.GetBytes(Magic), ct);
            await stream.WriteAsync(salt, ct);
            await stream.WriteAsync(iv, ct);
            await stream.WriteAsync(tag, ct);
            await stream.WriteAsync(cipher, ct);
        }
        // Only this shop's backups are pruned, so other files in the folder are left alone.
        foreach (FileInfo item in new DirectoryInfo(folder).GetFiles($"MiniBilling-{name}-*.dpmbak").OrderByDescending(f => f.Name).Skip(7))
        {
            item.Delete();
        }
        BackupSettings settings = await GetSettingsAsync(ct);
        settings.LastPortableUtc = DateTime.UtcNow;
        await SaveSettingsAsync(settings, ct);
        _log.Write("Info", "Backup", "Password backup written.");
        return path;
    }

    /// <summary>
    /// Restores a portable backup. The current data is safety-copied first.
    /// </summary>
    /// <param name="file">The backup file.</param>
    /// <param name="password">Its recovery password.</param>
    /// <param name="ct">Cancels the restore.</param>
    public async Task RestorePortableAsync(string file, string password, CancellationToken ct = default)
    {
        if (!File.Exists(file))
        {
            throw new FileNotFoundException("The backup file was not found.");
        }
        byte[] bytes = await File.ReadAllBytesAsync(file, ct);
        // 83 is the 51-byte header plus the 32-byte database key, the least a valid plaintext
        // holds.
        if (bytes.Length < 83 || Encoding.ASCII.GetString(bytes, 0, 7) != Magic)
        {
            throw new InvalidOperationException("This is not a Mini Billing backup.");
        }
        byte[] salt = bytes[7..23];
        byte[] iv = bytes[23..35];
        byte[] tag = bytes[35..51];
        byte[] cipher = bytes[51..];
        byte[] plain = new byte[cipher.Length];
        try
        {
            using AesGcm aes = new AesGcm(Derive(password, salt), 16);
            // A wrong password and a changed file both fail the tag check, so they cannot be told
            // apart.
            aes.Decrypt(iv, cipher, tag, plain, Encoding.ASCII.GetBytes(Magic));
        }
        catch (AuthenticationTagMismatchException)
        {
            throw new InvalidOperationException("Wrong recovery password, or the file is damaged.");
        }
        string temp = Path.Combine(_database.Folder, "restore.tmp");
        // Holds the decrypted database; the finally block removes it whether or not the replace
        // succeeds.
        await File.WriteAllBytesAsync(temp, plain[32..], ct);
        try
        {
            // A failed safety copy is only logged, so the restore still goes ahead.
            await SafetyCopyIfPossibleAsync(ct);
            await _database.ReplaceAsync(temp, plain[..32], ct);
        }
        finally
        {
            File.Delete(temp);
        }
        _log.Write("Fixed", "Backup", "Data restored from a password backup.");
    }

    /// <summary>
    /// Restores one of the app's own safety copies.
    /// </summary>
    /// <param name="file">The chosen safety copy.</param>
    /// <param name="ct">Cancels the restore.</param>
    public async Task RestoreSafetyCopyAsync(string file, CancellationToken ct = default)
    {
        string fullPath = Path.GetFullPath(file);
        // Adding the separator stops a sibling such as "snapshots-old" from passing as a prefix
        // match.
        if (!fullPath.StartsWith(Path.GetFullPath(_database.SnapshotFolder) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException("That is not one of the safety copies.");
        }
        // The chosen copy is taken aside first, so pruning after the new safety copy cannot remove
        // it.
        string temp = Path.Combine(_database.Folder, "restore.tmp");
        File.Copy(fullPath, temp, true);
        try
        {
            // A failed safety copy is only logged, so the restore still goes ahead.
            await SafetyCopyIfPossibleAsync(ct);
            await _database.ReplaceAsync(temp, null, ct);
        }
        finally
        {
            File.Delete(temp);
        }
        _log.Write("Fixed", "Backup", "Data restored from " + Path.GetFileName(fullPath) + ".");
    }

    private async Task SafetyCopyIfPossibleAsync(CancellationToken ct)
    {
        try
        {
            await SafetyCopyAsync(ct);
        }
        catch (Exception ex)
        {
            _log.Error("Backup", ex);
        }
    }

    /// <summary>
    /// The safety copies, newest first.
    /// </summary>
    public IReadOnlyList<BackupFile> SafetyCopies()
    {
        if (Directory.Exists(_database.SnapshotFolder))
        {
            // Lists every .db file, not only auto- copies, and orders them by write time.
            return new DirectoryInfo(_database.SnapshotFolder).GetFiles("*.db").OrderByDescending(f => f.LastWriteTime).Select(f => new BackupFile(f.FullName, f.LastWriteTime, f.Length, false))
                .ToList();
        }
        return new List<BackupFile>();
    }
}
