using System.Diagnostics;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Finds a new version, downloads it, checks it byte for byte, and installs it.
/// </summary>
/// <remarks>
/// Installing is done by a small PowerShell script because this program cannot
/// replace its own files while it is running. The script waits for the program
/// to close, copies the new files over the old, and starts the new version.
///
/// What protects the shopkeeper is a marker file. The new version writes it
/// once it opens properly. The script waits for that marker, and
/// if it never appears it puts the old folder back and opens that instead.
/// A bad update therefore costs a minute and a half, not the shop.
/// </remarks>
public sealed class UpdateService(MiniDatabase database, BackupService backup, FileLog log, HttpClient http)
{
    /// <summary>Runs last, after this program has closed.</summary>
    public const string ApplyScript = """
        param([int]$AppPid, [string]$Source, [string]$Target, [string]$Exe, [string]$Previous, [string]$Marker)
        Wait-Process -Id $AppPid -Timeout 60 -ErrorAction SilentlyContinue
        Copy-Item -Path $Target -Destination $Previous -Recurse -Force
        for ($i = 0; $i -lt 20; $i++) {
            try { Copy-Item -Path (Join-Path $Source '*') -Destination $Target -Recurse -Force -ErrorAction Stop; break }
            catch { Start-Sleep -Seconds 1 }
        }
        $new = Start-Process -FilePath $Exe -WorkingDirectory $Target -PassThru
        for ($i = 0; $i -lt 90 -and -not (Test-Path $Marker); $i++) { Start-Sleep -Seconds 1 }
        if (-not (Test-Path $Marker)) {
            if (-not $new.HasExited) { Stop-Process -Id $new.Id -Force; Start-Sleep -Seconds 2 }
            Copy-Item -Path (Join-Path $Previous '*') -Destination $Target -Recurse -Force
            Start-Process -FilePath $Exe -WorkingDirectory $Target
        }
        """;

    /// <summary>
    /// Deleted and rebuilt on every update, along with the previous copy the script leaves inside
    /// it, so nothing here outlives the next attempt.
    /// </summary>
    private string UpdateFolder => Path.Combine(database.Folder, "update");

    /// <summary>Set by a successful check; cleared when a later check finds nothing newer.</summary>
    public UpdateManifest? Available { get; private set; }

    /// <summary>
    /// Raised when <see cref="Available"/> changes, on whatever thread the check
    /// runs on. The screen puts itself back on its own thread before using it.
    /// </summary>
    public event Action? Changed;

    /// <summary>The exact line that gets signed. Kept as one method so signing and checking cannot drift apart.</summary>
    public static byte[] SignedText(string version, string fileName, string sha256) =>
        Encoding.UTF8.GetBytes($"DPUPD1.{version}.{fileName}.{sha256.ToLowerInvariant()}");

    /// <summary>
    /// True only if the manifest is signed with the key that is in this program and points at one file.
    /// </summary>
    public static bool IsTrusted(UpdateManifest m, string publicKeyPem)
    {
        // The file name is joined onto our address, so anything but a single
        // entry would make a signature for one address point at another.
        if (string.IsNullOrEmpty(m.FileName) || m.FileName != Path.GetFileName(m.FileName)
            || m.Sha256?.Length != 64)
            return false;
        // A malformed built-in key throws here; only a malformed signature is turned into false
        // below.
        using var key = ECDsa.Create();
        key.ImportFromPem(publicKeyPem);
        try
        {
            // SignedText lowercases the hash, so the manifest may carry it in either case and
            // still match the signature.
            return key.VerifyData(SignedText(m.Version, m.FileName, m.Sha256),
                Convert.FromBase64String(m.Signature), HashAlgorithmName.SHA256);
        }
        catch (FormatException) { return false; }
    }

    /// <summary>
    /// Asks the server whether a newer version is out. A failed download or
    /// an unreadable manifest gives null, because a failed check must not
    /// stop anyone doing a bill.
    /// </summary>
    public async Task<UpdateManifest?> CheckAsync(string currentVersion, CancellationToken ct = default)
    {
        // Null means no update address, so no check is made and Available stays as it is.
        var key = AppEndpoints.UpdateKey;
        if (key is null) return null; // this build was made without an update address
        try
        {
            // The query replaces any existing one. Ticks change every call, so each request has a
            // fresh address.
            var uri = new UriBuilder(AppEndpoints.UpdateManifest)
            {
                Query = "t=" + DateTime.UtcNow.Ticks // get past any cache on the way
            }.Uri;
            var json = await http.GetStringAsync(uri, ct);
            // A leading byte order mark is removed before parsing.
            var m = JsonSerializer.Deserialize<UpdateManifest>(json.TrimStart('\uFEFF'), LicenceCodec.Json);
            // Compared as versions, not text: "1.0.10" is newer than "1.0.9". An unparsable
            // version on either side counts as not newer.
            var newer = m is not null
                && Version.TryParse(m.Version, out var mv) && Version.TryParse(currentVersion, out var cv)
                && mv > cv;
            // Only a newer manifest is verified. An older or equal one is dropped anyway.
            if (newer && !IsTrusted(m!, key))
            {
                log.Write("Warning", "Update", "An update with a bad signature was ignored.");
                newer = false;
            }
            Available = newer ? m : null; // an older or equal manifest clears a stale notice
            // Raised after every completed check, whether or not the value differs from before.
            Changed?.Invoke();
            return Available;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            // A failed check returns without touching Available, so an earlier notice survives a
            // network hiccup.
            return null;
        }
    }

    /// <summary>Fetches the new version into <paramref name="folder"/> and checks every byte of it. Returns the zip's path.</summary>
    public async Task<string> DownloadAsync(string folder, CancellationToken ct = default)
    {
        var m = Available ?? throw new InvalidOperationException("There is no update.");
        var folderForZip = Path.Combine(folder, "release");
        // Clears leftovers from an earlier attempt, so only this download can sit beside the hash
        // check.
        if (Directory.Exists(folderForZip)) Directory.Delete(folderForZip, true);
        Directory.CreateDirectory(folderForZip);
        var zip = Path.Combine(folderForZip, m.FileName);

        // Relative resolution replaces the manifest's last path segment. For example,
        // …/upd/manifest.json with app.zip becomes …/upd/app.zip.
        await using (var net = await http.GetStreamAsync(new Uri(AppEndpoints.UpdateManifest, m.FileName), ct))
        await using (var file = File.Create(zip))
            await net.CopyToAsync(file, ct);

        // Checked once it is on disk, which is what would be installed.
        await using var read = File.OpenRead(zip);
        // ToHexString gives uppercase, so the comparison ignores case.
        if (!Convert.ToHexString(await SHA256.HashDataAsync(read, ct))
            .Equals(m.Sha256, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("The download is damaged. Please try again.");
        return zip;
    }

    /// <summary>Backs up, fetches and unpacks the new version, then starts the installing script.</summary>
    public async Task PrepareAndStartAsync(string programFolder, string programExe, int processId,
        CancellationToken ct = default)
    {
        var m = Available ?? throw new InvalidOperationException("There is no update.");

        // A program in a protected folder cannot write there as an ordinary user.
        // Better to say so now than after the app has already closed.
        var probe = Path.Combine(programFolder, ".update-probe");
        try { await File.WriteAllTextAsync(probe, "", ct); File.Delete(probe); }
        catch (UnauthorizedAccessException)
        {
            throw new InvalidOperationException(
                "The app is in a protected folder. Install the new version from the website.");
        }

        // ExtractToDirectory below does not overwrite, so the folder must start empty.
        if (Directory.Exists(UpdateFolder)) Directory.Delete(UpdateFolder, true);
        var zip = await DownloadAsync(UpdateFolder, ct);
        var unpacked = Path.Combine(UpdateFolder, "unpacked");
        ZipFile.ExtractToDirectory(zip, unpacked);
        var newApp = Path.Combine(unpacked, "app");
        // The package must hold the running exe's file name under app; the script copies only that
        // folder.
        if (!File.Exists(Path.Combine(newApp, Path.GetFileName(programExe))))
            throw new InvalidOperationException("The update package is not complete.");

        // The recovery copy goes to disk before anything irreversible happens.
        await backup.SafetyCopyAsync(ct);

        var marker = StartedMarker(m.Version);
        // A marker left from an earlier try at this same version would make the script accept a
        // start that never happened.
        if (File.Exists(marker)) File.Delete(marker);
        var script = Path.Combine(UpdateFolder, "apply.ps1");
        await File.WriteAllTextAsync(script, ApplyScript, ct);

        var psi = new ProcessStartInfo("powershell.exe")
        { UseShellExecute = false, CreateNoWindow = true };
        // ArgumentList quotes each item, so paths with spaces arrive whole. The trailing backslash
        // is trimmed because it would escape the closing quote.
        foreach (var a in new[] { "-NoProfile", "-ExecutionPolicy", "Bypass", "-File", script,
            "-AppPid", processId.ToString(), "-Source", newApp, "-Target", programFolder.TrimEnd('\\'),
            "-Exe", programExe, "-Previous", Path.Combine(UpdateFolder, "previous"), "-Marker", marker })
            psi.ArgumentList.Add(a);
        // Not awaited. The caller must exit, because the script waits up to 60 s for processId
        // before copying.
        Process.Start(psi);
        log.Write("Info", "Update", "Installing " + m.Version + ".");
    }

    /// <summary>
    /// One marker per version, so a marker from one version never confirms another.
    /// </summary>
    private string StartedMarker(string version) => Path.Combine(database.Folder, "started-" + version + ".ok");

    /// <summary>
    /// Called by the new version once it has opened. If the write fails, it is only logged, and the
    /// script rolls back after 90 s.
    /// </summary>
    public void ConfirmStarted(string version)
    {
        try { File.WriteAllText(StartedMarker(version), DateTime.UtcNow.ToString("O")); }
        catch (IOException ex) { log.Error("Update", ex); }
    }
}
