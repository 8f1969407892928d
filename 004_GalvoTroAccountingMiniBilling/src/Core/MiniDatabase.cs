using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using SQLitePCL;
using System.Reflection;
using System.Security.Cryptography;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// The data layer: where the database lives, the key it is encrypted with, the schema upgrade,
/// snapshots and restores.
/// </summary>
public sealed class MiniDatabase
{
    /// <summary>
    /// Stays null until InitialiseAsync has finished, and is reset to null when the database is
    /// replaced; Key throws while it is null.
    /// </summary>
    byte[]? _key;
    readonly string _folder;
    readonly IKeyProtector _keyProtector;
    /// <summary>
    /// Lets only one caller at a time create or upgrade the database.
    /// </summary>
    readonly SemaphoreSlim _init;
    string? _connectionString;

    static MiniDatabase()
    {
        // Runs once, before any SqliteConnection of this type opens, so the native SQLite provider
        // is registered first.
        Batteries_V2.Init();
    }

    public MiniDatabase(string folder, IKeyProtector protector)
    {
        _folder = folder;
        _keyProtector = protector;
        _init = new SemaphoreSlim(1, 1);
    }

    public string Folder => _folder;

    public string DatabasePath => Path.Combine(_folder, "minibilling.db");

    string KeyPath => Path.Combine(_folder, "minibilling.key");

    public string SnapshotFolder => Path.Combine(_folder, "backups");

    internal byte[] Key => _key ?? throw new InvalidOperationException("The database is not open.");

    /// <summary>
    /// Copies the live database onto a file, encrypted with the same key. The working database
    /// stays where it is.
    /// </summary>
    public async Task SnapshotAsync(string target, CancellationToken ct = default)
    {
        await InitialiseAsync(ct);
        await CopyAsync(_connectionString!, target, Key, ct);
    }

    static async Task CopyAsync(
        string connectionString, string target, byte[] key, CancellationToken ct)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        // The copy is built under a temporary name, so the target never holds a half-written file.
        string temp = target + ".tmp";
        // A temp file left by an interrupted copy is removed so the backup starts on a fresh file.
        if (File.Exists(temp)) File.Delete(temp);

        await using (var source = new SqliteConnection(connectionString))
        await using (var copy = new SqliteConnection(ConnectionString(temp, key)))
        {
            await source.OpenAsync(ct);
            // The copy is opened with the same key, so the snapshot opens under the key of the
            // live database.
            await copy.OpenAsync(ct);
            source.BackupDatabase(copy);
        }
        // Both connections are closed before the copy takes the target's name.
        File.Move(temp, target, true);
    }

    /// <summary>
    /// Opens a file read-only under the given key, or this computer's key, and returns "ok" when
    /// neither quick_check nor foreign_key_check finds a problem; otherwise the first problem found
    /// or the error that stopped the file from being read.
    /// </summary>
    public async Task<string> CheckFileAsync(string path, byte[]? key = null, CancellationToken ct = default)
    {
        try
        {
            string file = path;
            var b = new SqliteConnectionStringBuilder(
                ConnectionString(file, key ?? _keyProtector!.Unprotect(await File.ReadAllBytesAsync(KeyPath, ct))))
            {
                // Read-only, so checking a file never changes it.
                Mode = SqliteOpenMode.ReadOnly,
            };
            await using var c = new SqliteConnection(b.ToString());
            await c.OpenAsync(ct);
            var command = c.CreateCommand();
            command.CommandText = "PRAGMA quick_check";
            // A null result becomes "", which is not "ok" and is returned as the problem.
            string result = Convert.ToString(await command.ExecuteScalarAsync(ct)) ?? "";
            if (result != "ok") return result;
            command.CommandText = "PRAGMA foreign_key_check";
            await using var reader = await command.ExecuteReaderAsync(ct);
            // foreign_key_check returns one row per broken reference, with the table name first;
            // no rows means none.
            return await reader.ReadAsync(ct) ? "broken link in " + reader.GetString(0) : "ok";
        }
        catch (SqliteException ex) { return ex.Message; }
        catch (CryptographicException ex) { return ex.Message; }
        catch (IOException ex) { return ex.Message; }
    }

    /// <summary>
    /// Puts a checked copy of the database in place of the working one. The replaced database, and
    /// the replaced key when a new key comes with the copy, are kept beside it under a time stamp.
    /// </summary>
    public async Task ReplaceAsync(string sourceFile, byte[]? key = null, CancellationToken ct = default)
    {
        // A given key belongs to the copy; otherwise the copy must open under this computer's key.
        byte[] targetKey = key ?? _keyProtector!.Unprotect(await File.ReadAllBytesAsync(KeyPath, ct));
        // The copy is checked before anything is touched, so a damaged copy leaves the working
        // database as it was.
        string broken = await CheckFileAsync(sourceFile, targetKey, ct);
        if (broken != "ok") throw new InvalidOperationException(
            "That copy is damaged: " + broken);
        string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        string staged = DatabasePath + ".incoming";
        // Staged in the same folder, so the source file is never moved and the final step is a
        // rename.
        File.Copy(sourceFile, staged, true);
        // Drops pooled connections so no open handle blocks moving the database file.
        SqliteConnection.ClearAllPools();

        // The old database is renamed, never deleted, so it can still be opened.
        if (File.Exists(DatabasePath))
            File.Move(DatabasePath, Path.Combine(_folder, $"replaced-{stamp}.db"));

        // These belong to the database just moved aside; left here they would be read as the new
        // file's own.
        foreach (string sidecar in new[] { DatabasePath + "-wal", DatabasePath + "-shm", DatabasePath + "-journal" })
            if (File.Exists(sidecar)) File.Delete(sidecar);

        File.Move(staged, DatabasePath);

        // The old key is kept under the same stamp as the old database, so that file still opens.
        if (key != null)
        {
            if (File.Exists(KeyPath))
                File.Copy(KeyPath, Path.Combine(_folder, $"replaced-{stamp}.key"), true);
            await File.WriteAllBytesAsync(KeyPath, _keyProtector!.Protect(key), ct);
        }

        // Both are cleared so InitialiseAsync does not return early and instead reloads the key
        // and upgrades the restored copy.
        _connectionString = null;
        _key = null;
        await InitialiseAsync(ct);
    }

    /// <summary>
    /// Creates or opens the database under its key and brings its schema up to date, once.
    /// </summary>
    public async Task InitialiseAsync(CancellationToken ct = default)
    {
        // A check without the lock; it is repeated under the lock because another caller may have
        // finished in between.
        if (_connectionString != null) return;
        await _init.WaitAsync(ct);
        try
        {
            if (_connectionString != null) return;
            Directory.CreateDirectory(_folder);
            byte[] key = LoadOrCreateKey();
            string connectionString = ConnectionString(DatabasePath, key);
            await UpgradeAsync(connectionString, key, ct);
            _key = key;
            // Set last, so a failed upgrade leaves it null and the next call tries again.
            _connectionString = connectionString;
        }
        finally { _init.Release(); }
    }

    /// <summary>
    /// The key goes in as hex, so 32 bytes become 64 characters; pooling is off so files close with
    /// their connections; foreign keys are turned on per connection.
    /// </summary>
    static string ConnectionString(string path, byte[] key) => new SqliteConnectionStringBuilder
    {
        DataSource = path,
        Password = Convert.ToHexString(key),
        Pooling = false,
        ForeignKeys = true,
    }.ToString();

    byte[] LoadOrCreateKey()
    {
        if (File.Exists(KeyPath))
        {
            try
            {
                byte[] key = _keyProtector!.Unprotect(File.ReadAllBytes(KeyPath));
                return key;
            }
            catch (CryptographicException)
            {
                throw new InvalidOperationException(
                    "This data belongs to another PC or Windows user and cannot be opened here.");
            }
        }

        // A database without its key file is refused, because a new key could not open it.
        if (File.Exists(DatabasePath))
            throw new InvalidOperationException(
                "The key of this database is missing, so it cannot be opened. Restore from a backup.");

        // The key file is written before the database exists, so a database always has its key
        // beside it.
        var newKey = RandomNumberGenerator.GetBytes(32);
        File.WriteAllBytes(KeyPath, _keyProtector!.Protect(newKey));
        return newKey;
    }

    /// <summary>
    /// Runs every embedded script newer than the database's user_version, each in its own
    /// transaction, after taking a snapshot of an existing database.
    /// </summary>
    async Task UpgradeAsync(string connectionString, byte[] key, CancellationToken ct)
    {
        await using var connection = new SqliteConnection(connectionString);
        await connection.OpenAsync(ct);
        var versionCommand = connection.CreateCommand();
        versionCommand.CommandText = "PRAGMA user_version";
        // A new database reads 0.
        var version = Convert.ToInt32(await versionCommand.ExecuteScalarAsync(ct));

        // Scripts.NNN_<anything>.sql embedded in the assembly, run in ordinal order.
        var assembly = Assembly.GetExecutingAssembly();
        bool snapshotTaken = false;
        foreach (string name in assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith("Scripts.") && n.EndsWith(".sql")).Order(StringComparer.Ordinal))
        {
            // "Scripts.012_add_x.sql" yields 12; ordinal order matches number order only while all
            // numbers have the same digit count.
            var migration = int.Parse(name.Split('.')[1].Split('_')[0]);
            if (migration <= version) continue;
            // Only an existing database is snapshotted, once, before the first script that runs,
            // named after the version it was at, such as before-upgrade-v3.db.
            if (version > 0 && !snapshotTaken)
            {
                await CopyAsync(connectionString, Path.Combine(SnapshotFolder,
                    $"before-upgrade-v{version}.db"), key, ct);
                snapshotTaken = true;
            }
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
            var script = await reader.ReadToEndAsync(ct);
            await using var transaction = (SqliteTransaction)await connection.BeginTransactionAsync(ct);
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            // The version is set inside the script's transaction, so a failed script leaves it
            // unchanged and runs again next time.
            command.CommandText = $"{script}\nPRAGMA user_version = {migration};";
            await command.ExecuteNonQueryAsync(ct);
            await transaction.CommitAsync(ct);
        }
    }

    /// <summary>
    /// A context per operation; its connection is released with it.
    /// </summary>
    public async Task<MiniDbContext> OpenAsync(CancellationToken ct = default)
    {
        await InitialiseAsync(ct);
        // A new context per call; the caller disposes it.
        return new MiniDbContext(new DbContextOptionsBuilder<MiniDbContext>()
            .UseSqlite(_connectionString!).Options);
    }
}
