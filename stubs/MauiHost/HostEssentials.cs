// Stands in for the device implementations of MAUI Essentials and the UI thread's dispatcher,
// which MAUI's plain net10.0 build leaves unimplemented: files in a data folder instead of a device.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace MauiHost;

static class HostEssentials
{
    /// <summary>Sets the implementations behind Preferences.Default, FileSystem.Current and the rest.</summary>
    public static void Install(string dataFolder, string platform, Action<string> log)
    {
        var files = new HostFileSystem(dataFolder);
        Directory.CreateDirectory(files.AppDataDirectory);
        Directory.CreateDirectory(files.CacheDirectory);

        DispatcherProvider.SetCurrent(new HostDispatcherProvider());
        Set(typeof(Preferences), "SetDefault", new HostPreferences(Path.Combine(files.AppDataDirectory, "preferences.json")));
        Set(typeof(SecureStorage), "SetDefault", new HostSecureStorage(Path.Combine(files.AppDataDirectory, "securestorage.json")));
        Set(typeof(FileSystem), "SetCurrent", files);
        Set(typeof(Launcher), "SetDefault", new HostLauncher(log));
        Set(typeof(Share), "SetDefault", new HostShare(Path.Combine(dataFolder, "Shared"), log));
        var picker = new HostPicker(Path.Combine(dataFolder, "Pick"));
        Set(typeof(FilePicker), "SetDefault", picker);
        Set(typeof(MediaPicker), "SetDefault", picker);
        Set(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo(DevicePlatform.Create(platform)));
    }

    // The setters are internal to Essentials: the platform layer is the only caller on a device.
    static void Set(Type api, string setter, object implementation)
        => api.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, [implementation]);
}

/// <summary>One dispatcher for every thread: work runs where it is asked, posted work on the thread pool.</summary>
sealed class HostDispatcherProvider : IDispatcherProvider
{
    readonly HostDispatcher _dispatcher = new();
    /// <summary>
    /// Returns the same dispatcher on every thread, unlike MAUI on a device, which gives null on a
    /// thread that has no dispatcher.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => _dispatcher;
}

sealed class HostDispatcher : IDispatcher
{
    /// <summary>
    /// Always false, whereas MAUI's dispatchers report true off their UI thread, so work that would
    /// be marshalled runs in place on the caller's thread.
    /// </summary>
    public bool IsDispatchRequired => false;
    /// <summary>
    /// Queues work on the thread pool instead of a single UI thread as MAUI does, so dispatched
    /// actions may run at once on different threads and in any order.
    /// </summary>
    public bool Dispatch(Action action) => ThreadPool.QueueUserWorkItem(_ => action());
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => action());
        return true;
    }
    public IDispatcherTimer CreateTimer() => new HostTimer();
}

sealed class HostTimer : IDispatcherTimer
{
    Timer? _timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer is not null;
    public event EventHandler? Tick;

    public void Start()
    {
        Stop();
        _timer = new Timer(_ =>
        {
            if (!IsRepeating) Stop();
            // Tick is raised on a thread-pool thread, unlike MAUI, where it fires on the
            // dispatcher's thread.
            Tick?.Invoke(this, EventArgs.Empty);
        }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}

/// <summary>Key/value pairs in a JSON file, one group for each shared name.</summary>
class JsonStore(string path)
{
    protected readonly object Gate = new();

    protected Dictionary<string, Dictionary<string, JsonElement>> Read()
        => File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(path)) ?? []
            : [];

    protected void Write(Dictionary<string, Dictionary<string, JsonElement>> all)
        => File.WriteAllText(path, JsonSerializer.Serialize(all));
}

sealed class HostPreferences(string path) : JsonStore(path), IPreferences
{
    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (Gate) return Read().TryGetValue(sharedName ?? "", out var g) && g.ContainsKey(key);
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (Gate)
        {
            var all = Read();
            if (all.TryGetValue(sharedName ?? "", out var g) && g.Remove(key))
                Write(all);
        }
    }

    public void Clear(string? sharedName = null)
    {
        lock (Gate)
        {
            var all = Read();
            if (all.Remove(sharedName ?? ""))
                Write(all);
        }
    }

    /// <summary>
    /// Any value that System.Text.Json can serialize is kept here, whereas MAUI's Preferences
    /// accepts only a fixed set of types and throws NotSupportedException for the rest.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (Gate)
        {
            var all = Read();
            if (!all.TryGetValue(sharedName ?? "", out var g))
                all[sharedName ?? ""] = g = [];
            if (value is null)
                g.Remove(key);
            else
                g[key] = JsonSerializer.SerializeToElement(value);
            Write(all);
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (Gate)
            return Read().TryGetValue(sharedName ?? "", out var g) && g.TryGetValue(key, out var v)
                ? v.Deserialize<T>()! : defaultValue;
    }
}

sealed class HostSecureStorage(string path) : JsonStore(path), ISecureStorage
{
    public Task<string?> GetAsync(string key)
    {
        lock (Gate)
            return Task.FromResult(Read().TryGetValue("", out var g) && g.TryGetValue(key, out var v) ? v.GetString() : null);
    }

    public Task SetAsync(string key, string value)
    {
        lock (Gate)
        {
            var all = Read();
            if (!all.TryGetValue("", out var g))
                all[""] = g = [];
            g[key] = JsonSerializer.SerializeToElement(value);
            Write(all);
        }
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (Gate)
        {
            var all = Read();
            bool removed = all.TryGetValue("", out var g) && g.Remove(key);
            if (removed)
                Write(all);
            return removed;
        }
    }

    public void RemoveAll()
    {
        lock (Gate) Write([]);
    }
}

/// <summary>App data and cache under the data folder; the app package is the program's own folder.</summary>
sealed class HostFileSystem(string dataFolder) : IFileSystem
{
    public string CacheDirectory { get; } = Path.Combine(dataFolder, "Cache");
    public string AppDataDirectory { get; } = Path.Combine(dataFolder, "AppData");

    public Task<Stream> OpenAppPackageFileAsync(string filename)
        => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename)
        => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>Nothing is opened on this machine: what would open is written to the log.</summary>
sealed class HostLauncher(Action<string> log) : ILauncher
{
    /// <summary>
    /// Always true, unlike MAUI, which asks the system whether anything can open the address.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        log($"Open {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        log($"Open file {request.File?.FullPath}");
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

/// <summary>Shared text and files are saved in a folder and named in the log.</summary>
sealed class HostShare(string folder, Action<string> log) : IShare
{
    public async Task RequestAsync(ShareTextRequest request)
    {
        string path = Target($"share-{DateTime.Now:yyyyMMdd-HHmmss}.txt");
        await File.WriteAllTextAsync(path, string.Join(Environment.NewLine,
            new[] { request.Title, request.Subject, request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s))));
        log($"Shared {path}");
    }

    public Task RequestAsync(ShareFileRequest request) => Copy(request.File);

    public async Task RequestAsync(ShareMultipleFilesRequest request)
    {
        foreach (var file in request.Files ?? [])
            await Copy(file);
    }

    async Task Copy(ShareFile? file)
    {
        if (file is null)
            return;
        string path = Target(Path.GetFileName(file.FullPath));
        File.Copy(file.FullPath, path, true);
        log($"Shared {path}");
        await Task.CompletedTask;
    }

    string Target(string name)
    {
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, name);
    }
}

/// <summary>
/// Stands in for the file dialog: a pick takes the newest file put into the folder (&lt;data&gt;/Pick),
/// and is cancelled when it is empty. No camera here: media picks are cancelled.
/// </summary>
sealed class HostPicker(string folder) : IFilePicker, IMediaPicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        Directory.CreateDirectory(folder);
        var newest = new DirectoryInfo(folder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
        return Task.FromResult(newest is null ? null : HostFileResult.Create(newest.FullName));
    }

    public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
        await PickAsync(options) is { } one ? [one] : [];

    public bool IsCaptureSupported => false;
    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => Task.FromResult(new List<FileResult>());
    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);
    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => Task.FromResult(new List<FileResult>());
    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);
}

sealed class HostDeviceInfo(DevicePlatform platform) : IDeviceInfo
{
    public string Model => "Browser";
    public string Manufacturer => "MauiHost";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.Version.ToString();
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => platform;
    public DeviceIdiom Idiom => DeviceIdiom.Desktop;
    public DeviceType DeviceType => DeviceType.Physical;
}
