/*
 * Keeps the app current from a manifest published beside the build packages. CheckAsync fetches
 * the manifest at most every 30 minutes unless forced, and Read turns it into an AppUpdate, but
 * only for a strictly newer version with a matching platform entry. DownloadAndInstallAsync reuses
 * a cached package whose SHA-256 matches, or otherwise clears the cache, downloads and checks the
 * hash again. Android then hands the package to the system installer. Windows goes through
 * Install, which unpacks the package and leaves copying and relaunching to a PowerShell script
 * after the app quits. State, Progress and Message change together, and each change raises Changed
 * for the UI.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Checks for a newer build and installs it in place. The manifest is fetched with a cache-busting
/// query on every check; the package is verified against the SHA-256 published next to it.
/// </summary>
public sealed class UpdateService
{
    private static readonly TimeSpan Recheck = TimeSpan.FromMinutes(30);

    /// <summary>
    /// The client itself never times out. Limits come from the calls instead: 15 seconds for the
    /// manifest and 60 seconds for any single read of the package.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

    /// <summary>
    /// Only set after a successful check, so a failed check leaves the throttle open for the next
    /// call.
    /// </summary>
    private DateTime _checkedAt;

    private bool _checking;

    /// <summary>
    /// Run through Parse so the version is always three numbers, whatever build metadata the
    /// attribute carries.
    /// </summary>
    public static string CurrentVersion { get; } = Parse(
        typeof(UpdateService).Assembly.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()?.InformationalVersion).ToString();

    public AppUpdate? Update { get; private set; }

    public UpdateState State { get; private set; }

    public double Progress { get; private set; }

    public string? Message { get; private set; }

    public event Action? Changed;

    public static Version Parse(string? text)
    {
        int[] parts = (text ?? "").Split('+', '-')[0].Split('.')
            .Select(p => int.TryParse(p, out int n) ? n : 0).Concat(new int[3]).Take(3).ToArray();
        return new Version(parts[0], parts[1], parts[2]);
    }

    /// <summary>
    /// Null on any other platform, which makes CheckAsync return without checking.
    /// </summary>
    private static string? PlatformKey =>
        DeviceInfo.Current.Platform == DevicePlatform.Android ? "android"
        : DeviceInfo.Current.Platform == DevicePlatform.WinUI ? "windows"
        : null;

    public async Task CheckAsync(bool force = false)
    {
        if (_checking || State is UpdateState.Downloading or UpdateState.Installing)
        {
            return; // an install is under way; never race it
        }

        if (!force && DateTime.UtcNow - _checkedAt < Recheck)
        {
            return;
        }

        string? key = PlatformKey;
        if (key is null || AppConfig.UpdateManifestUrl is not { } manifestUrl)
        {
            return;
        }

        _checking = true;
        try
        {
            using CancellationTokenSource cts = new(TimeSpan.FromSeconds(15));
            // The ticks value changes the URL on every call, so an HTTP cache cannot serve an old
            // manifest.
            string json = await _http.GetStringAsync($"{manifestUrl}?t={DateTime.UtcNow.Ticks}", cts.Token);
            // A leading byte-order mark is removed before the text is parsed as JSON.
            AppUpdate? update = Read(json.TrimStart('\uFEFF'), key, manifestUrl);
            _checkedAt = DateTime.UtcNow;
            Update = update;
            // A check that finds nothing newer clears a previous offer and sets State back to
            // None.
            State = update is null ? UpdateState.None : UpdateState.Available;
            Message = null;
            Changed?.Invoke();
        }
        catch
        {
            return; // offline or the host is down — a missed check must never disturb ledger work
        }
        finally
        {
            _checking = false;
        }
    }

    private static AppUpdate? Read(string json, string key, Uri manifestUrl)
    {
        using JsonDocument doc = JsonDocument.Parse(json);
        JsonElement root = doc.RootElement;
        if (!root.TryGetProperty("version", out JsonElement version)
            || version.GetString() is not { } text)
        {
            return null;
        }

        Version current = Parse(CurrentVersion), available = Parse(text);
        if (available <= current)
        {
            return null; // only a strictly newer build is offered
        }

        if (!root.TryGetProperty("files", out JsonElement files)
            || !files.TryGetProperty(key, out JsonElement file))
        {
            return null;
        }

        string fileName = file.GetProperty("fileName").GetString() ?? "";
        string sha256 = file.GetProperty("sha256").GetString() ?? "";
        // The name must be bare: comparing it with Path.GetFileName rejects any directory part, so
        // the package URL resolves beside the manifest. 64 characters is the length of a SHA-256
        // hex string.
        if (fileName.Length == 0 || fileName != Path.GetFileName(fileName) || sha256.Length != 64)
        {
            return null;
        }

        // Updates are mandatory unless the manifest says mandatory is literally false. Even then,
        // minimumVersion can force the update. Example: running 1.2.0 with minimumVersion 1.3.0
        // makes it mandatory.
        bool mandatory = !root.TryGetProperty("mandatory", out JsonElement m) || m.ValueKind != JsonValueKind.False;
        if (!mandatory && root.TryGetProperty("minimumVersion", out JsonElement floor)
            && floor.GetString() is { Length: > 0 } f)
        {
            mandatory = current < Parse(f);
        }

        string[] notes = root.TryGetProperty("notes", out JsonElement n) && n.ValueKind == JsonValueKind.Array
            ? n.EnumerateArray().Select(x => x.GetString() ?? "").Where(x => x.Length > 0).ToArray()
            : [];
        // A missing or non-integer size is stored as 0. DownloadAsync only uses it when the
        // response has no Content-Length.
        long size = file.TryGetProperty("sizeBytes", out JsonElement s) && s.TryGetInt64(out long bytes) ? bytes : 0L;
        return new AppUpdate(text, notes, mandatory,
            new Uri(manifestUrl, fileName), size, sha256);
    }

    /// <summary>
    /// Fetches and verifies the build. Halts on any failure with the data untouched.
    /// </summary>
    public async Task DownloadAndInstallAsync()
    {
        if (Update is not { } u || State is UpdateState.Downloading or UpdateState.Installing)
        {
            return;
        }

        try
        {
            Set(UpdateState.Downloading, null);
            string folder = Path.Combine(FileSystem.Current.CacheDirectory, "updates");
            Directory.CreateDirectory(folder);
            // The cached file takes its name from the last segment of the package URL.
            string file = Path.Combine(folder, Path.GetFileName(u.FileUrl.LocalPath));

            // A package already downloaded and matching the hash is installed without downloading
            // it again.
            if (!await VerifiedAsync(file, u.Sha256))
            {
                // Only files at the top of the updates folder are removed. The unpacked subfolder
                // is cleared by Install.
                foreach (string stale in Directory.GetFiles(folder))
                {
                    File.Delete(stale);
                }

                await DownloadAsync(u, file);
                if (!await VerifiedAsync(file, u.Sha256))
                {
                    // The damaged file is deleted, so the next attempt starts a fresh download
                    // instead of re-checking bad bytes.
                    File.Delete(file);
                    Set(UpdateState.Failed, "The download was damaged. Please try again.");
                    return;
                }
            }

            Set(UpdateState.Installing, null);
            if (PlatformKey == "android")
            {
                // Android installs a package through its own installer, which the user confirms. The
                // offer stays, so an install the user backs out of can be started again.
                bool opened = await Launcher.Default.OpenAsync(new OpenFileRequest("Update " + u.Version, new ReadOnlyFile(file)));
                // If the installer opened, State goes back to Available and the user can start it
                // again.
                Set(opened ? UpdateState.Available : UpdateState.Failed, opened ? null : "The installer couldn't be opened. Please try again.");
                return;
            }

            Install(file, folder);
        }
        catch (Exception)
        {
            Set(UpdateState.Failed, "Couldn't download the update. Check your internet connection and try again.");
        }
    }

    private async Task DownloadAsync(AppUpdate u, string path)
    {
        using HttpResponseMessage resp = await _http.GetAsync(u.FileUrl, HttpCompletionOption.ResponseHeadersRead);
        resp.EnsureSuccessStatusCode();
        // If the server sends no length, the manifest's size is used. If neither is known,
        // Progress stays at 0.
        long total = resp.Content.Headers.ContentLength ?? u.SizeBytes;
        await using Stream source = await resp.Content.ReadAsStreamAsync();
        await using FileStream target = File.Create(path);
        byte[] buffer = new byte[128 * 1024];
        long done = 0;
        double shown = 0;
        while (true)
        {
            using CancellationTokenSource stall = new(TimeSpan.FromSeconds(60));
            int read = await source.ReadAsync(buffer.AsMemory(), stall.Token);
            if (read == 0)
            {
                break;
            }

            await target.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            Progress = total > 0 ? Math.Min(1, done / (double)total) : 0;
            // Example: with 128 KB buffers, a 50 MB file takes about 400 reads but raises Changed
            // only about 100 times.
            if (Progress - shown >= 0.01) // repaint about a hundred times, not once per buffer
            {
                shown = Progress;
                Changed?.Invoke();
            }
        }
    }

    private static async Task<bool> VerifiedAsync(string path, string sha256)
    {
        if (!File.Exists(path))
        {
            return false;
        }

        await using FileStream stream = File.OpenRead(path);
        byte[] hash = await System.Security.Cryptography.SHA256.HashDataAsync(stream);
        // ToHexString gives upper-case hex, so the manifest's hash matches in either case.
        return Convert.ToHexString(hash).Equals(sha256, StringComparison.OrdinalIgnoreCase);
    }

    private void Set(UpdateState state, string? message)
    {
        State = state;
        Message = message;
        if (state == UpdateState.Downloading)
        {
            // Progress is reset only when a download starts, so a Failed or Installing state keeps
            // the last value.
            Progress = 0;
        }

        Changed?.Invoke();
    }

    /// <summary>
    /// Everything lives in one folder, so the build is laid over it file by file. The running app
    /// can't overwrite itself, so a tiny script waits for this process to end, copies the new files
    /// over the old (new files win, nothing else is removed), and starts the app.
    /// </summary>
    private void Install(string zipPath, string folder)
    {
        string target = AppContext.BaseDirectory.TrimEnd('\\');
        string? exe = Environment.ProcessPath;
        string unpacked = Path.Combine(folder, "unpacked");
        // Leftovers from an earlier attempt are removed, because ExtractToDirectory fails on files
        // that already exist.
        if (Directory.Exists(unpacked))
        {
            Directory.Delete(unpacked, recursive: true);
        }

        ZipFile.ExtractToDirectory(zipPath, unpacked);
        string source = Path.Combine(unpacked, "app");
        // The package must hold an app folder with a file named like the running executable.
        // Otherwise nothing is copied.
        if (!File.Exists(Path.Combine(source, Path.GetFileName(exe!))))
        {
            Set(UpdateState.Failed, "The update package is not complete. Please try again later.");
            return;
        }

        // Decide writability up front; if this fails, the user downloads the install package instead.
        string probe = Path.Combine(target, ".update-probe");
        // Writing and deleting a probe file tests whether the install folder can be written before
        // the app quits for a copy that cannot succeed.
        try
        {
            File.WriteAllText(probe, "");
            File.Delete(probe);
        }
        catch
        {
            Set(UpdateState.Failed,
                $"This copy of the app is in a protected folder. Download the new version from the website and run Install.cmd.");
            return;
        }

        string script = Path.Combine(folder, "apply-update.ps1");
        // The script waits up to 60 seconds for this process to exit. It then tries the copy up to
        // 20 times, a second apart, while files are still locked, and starts the app whether or
        // not a copy succeeded.
        File.WriteAllText(script, """
            param([int]$AppPid, [string]$Source, [string]$Target, [string]$Exe)
            Wait-Process -Id $AppPid -Timeout 60 -ErrorAction SilentlyContinue
            for ($i = 0; $i -lt 20; $i++) {
                try { Copy-Item -Path (Join-Path $Source '*') -Destination $Target -Recurse -Force -ErrorAction Stop; break }
                catch { Start-Sleep -Seconds 1 }
            }
            Start-Process -FilePath $Exe -WorkingDirectory $Target
            """);
        ProcessStartInfo psi = new("powershell.exe")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
        };
        // Passing each argument through ArgumentList keeps paths that contain spaces as single
        // arguments. Bypass lets the script run under a restrictive execution policy.
        foreach (string arg in new[] { "-NoProfile", "-ExecutionPolicy", "Bypass", "-File", script,
            "-AppPid", Environment.ProcessId.ToString(), "-Source", source, "-Target", target, "-Exe", exe! })
        {
            psi.ArgumentList.Add(arg);
        }

        System.Diagnostics.Process.Start(psi);
        // Quitting on the UI thread ends this process, which lets the script's Wait-Process return
        // and the copy replace the unlocked files.
        Microsoft.Maui.Controls.Application.Current?.Dispatcher.Dispatch(() => Microsoft.Maui.Controls.Application.Current.Quit());
    }
}
