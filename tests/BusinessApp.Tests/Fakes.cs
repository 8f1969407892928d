// Test-side stand-ins: the accounting and sign-in servers (one HttpListener on 127.0.0.1 that
// answers each test's canned JSON) and the device side of MAUI Essentials, which the plain
// net10.0 build leaves unimplemented (set by reflection, as the host does on a device).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BusinessApp.Tests;

/// <summary>
/// One request as the fake server saw it. Bearer holds the token without its scheme, or null when
/// there is no Bearer header.
/// </summary>
public sealed record Req(string Method, string Path, string Query, string Body, string? Bearer);

/// <summary>The servers the app talks to, answering what the running test put in <see cref="On"/>.</summary>
public static class Api
{
    /// <summary>
    /// Handlers are keyed "METHOD /path". Every read and write takes the dictionary's lock, because
    /// requests are answered on pool threads while tests register routes.
    /// </summary>
    static readonly Dictionary<string, Func<Req, (int Status, object Body)>> Routes = new();
    /// <summary>
    /// Each request is enqueued before its handler is looked up, so calls that end in 404 are
    /// recorded too.
    /// </summary>
    public static readonly ConcurrentQueue<Req> Calls = new();
    public static readonly string BaseUrl;

    static Api()
    {
        // Binding port 0 lets the OS pick a free loopback port. The port is read, then released
        // for HttpListener to claim.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var ctx = await listener.GetContextAsync();
                // Each request is answered on its own task, so a slow handler does not hold up the
                // accept loop, which runs for the life of the test process.
                _ = Task.Run(() => Answer(ctx));
            }
        });
    }

    static void Answer(HttpListenerContext ctx)
    {
        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
        string? auth = ctx.Request.Headers["Authorization"];
        var req = new Req(ctx.Request.HttpMethod, ctx.Request.Url!.AbsolutePath, ctx.Request.Url.Query, body,
            auth?.StartsWith("Bearer ") == true ? auth[7..] : null);
        Calls.Enqueue(req);
        Func<Req, (int, object)>? handler;
        // The key joins method and path without the query, so "GET /api/things?page=2" matches the
        // route "GET /api/things".
        lock (Routes) Routes.TryGetValue($"{req.Method} {req.Path}", out handler);
        // An unregistered route answers 404 with an envelope whose success is false.
        var (status, reply) = handler?.Invoke(req) ?? (404, new { success = false, message = "Not found" });
        // A string reply is sent as raw UTF-8, which lets tests return HTML or empty bodies. Any
        // other object is serialized to JSON. The content type says JSON in both cases.
        byte[] bytes = reply is string s ? Encoding.UTF8.GetBytes(s) : JsonSerializer.SerializeToUtf8Bytes(reply);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }

    /// <summary>Answers "GET /api/x" (method and path, no query) with the handler's status and body.</summary>
    public static void On(string route, Func<Req, (int, object)> handler)
    {
        // Registering a route again replaces its handler, which tests use to change an answer
        // partway through.
        lock (Routes) Routes[route] = handler;
    }

    public static void On(string route, int status, object body) => On(route, _ => (status, body));

    /// <summary>The ApiResult envelope.</summary>
    public static object Ok(object? data) => new { success = true, message = "Success", data, errors = Array.Empty<string>() };

    /// <summary>A paged ApiResult envelope.</summary>
    public static object Paged(object[] rows, int page = 1, int totalPages = 1, int total = -1) => Ok(new
    {
        data = rows, currentPage = page, pageSize = 20, totalCount = total < 0 ? rows.Length : total, totalPages,
        hasPrevious = page > 1, hasNext = page < totalPages,
    });

    public static void Reset()
    {
        lock (Routes) Routes.Clear();
        Calls.Clear();
    }

    /// <summary>A JWT-shaped token carrying these claims (unsigned: the app only reads claims).</summary>
    public static string Jwt(object claims, int minutes = 30)
    {
        // Serializing the anonymous claims and rebuilding them as a dictionary lets exp be added
        // to any claim set.
        var all = JsonSerializer.SerializeToElement(claims).EnumerateObject().ToDictionary(p => p.Name, p => (object)p.Value);
        // TryAdd keeps an exp the caller passed, so a past exp makes an expired token. Otherwise
        // exp is now plus minutes, 30 by default.
        all.TryAdd("exp", DateTimeOffset.UtcNow.AddMinutes(minutes).ToUnixTimeSeconds());
        // Base64url without padding: '+' becomes '-', '/' becomes '_', and trailing '=' are cut,
        // as JWT segments are written.
        string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // Header, claims and a placeholder signature are joined by dots, giving the three-segment
        // token shape.
        return B64("{\"alg\":\"none\"}") + "." + B64(JsonSerializer.Serialize(all)) + ".x";
    }
}

/// <summary>A fresh device per test: empty preferences and secure storage, an empty app-data folder.</summary>
public static class Device
{
    /// <summary>
    /// These are installed once by the static constructor, so Reset empties them in place rather
    /// than replacing them.
    /// </summary>
    static readonly MemoryPreferences Prefs = new();
    static readonly MemorySecureStorage Secure = new();
    static readonly TestFileSystem Files = new();

    /// <summary>The platform DeviceInfo reports; each test starts on a plain test device.</summary>
    public static DevicePlatform Platform { get; set; } = DevicePlatform.Create("Test");

    /// <summary>The files handed to the launcher, as the device would open them.</summary>
    public static readonly List<string> Opened = new();

    /// <summary>
    /// Runs on first use of Device and installs every fake before AppConfig.Load is called, so that
    /// call already meets the fake file system.
    /// </summary>
    static Device()
    {
        Set(typeof(Preferences), "SetDefault", Prefs);
        Set(typeof(SecureStorage), "SetDefault", Secure);
        Set(typeof(FileSystem), "SetCurrent", Files);
        Set(typeof(DeviceInfo), "SetCurrent", new TestDeviceInfo());
        Set(typeof(Launcher), "SetDefault", new TestLauncher());
        AppConfig.Load();
    }

    /// <summary>
    /// Looks the setter up whether public or not and invokes it with the fake as its only argument.
    /// </summary>
    static void Set(Type api, string setter, object impl) =>
        api.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [impl]);

    /// <summary>
    /// Clears everything one test could leave for the next: stored values, files, routes, recorded
    /// calls, the platform and the opened list.
    /// </summary>
    public static void Reset()
    {
        Prefs.Clear();
        Secure.RemoveAll();
        // Moves the app-data and cache folders to a new temporary folder rather than deleting the
        // old one.
        Files.Fresh();
        Api.Reset();
        Platform = DevicePlatform.Create("Test");
        Opened.Clear();
    }

    /// <summary>The services as MauiProgram joins them.</summary>
    public static (AuthService Auth, ApiClient Client) Boot()
    {
        // Because Boot resets first, each test that uses Boot or SignedInAsync starts on a blank
        // device and server.
        Reset();
        var auth = new AuthService(new SessionStore(), new HttpClient());
        return (auth, new ApiClient(new HttpClient(), auth, NullLogger<ApiClient>.Instance));
    }

    /// <summary>Signs in against the fake sign-in server with a company-scoped token.</summary>
    public static async Task<(AuthService Auth, ApiClient Client)> SignedInAsync(object? extraClaims = null)
    {
        var (auth, client) = Boot();
        // extraClaims replaces the default claims wholesale. Passing { app_id = 3 } gives a token
        // with no company_id and no roles.
        string token = Api.Jwt(extraClaims ?? new { company_id = 7, app_id = 3, roles = new[] { "ACC_ADMIN" } });
        Api.On("POST /api/auth/login", 200, Api.Ok(new { accessToken = token, refreshToken = "r1", user = new { fullName = "Asha" } }));
        Assert.True((await auth.LoginAsync("asha", "pw")).Success);
        return (auth, client);
    }

    sealed class MemoryPreferences : IPreferences
    {
        readonly ConcurrentDictionary<string, object?> _v = new();
        public bool ContainsKey(string key, string? sharedName = null) => _v.ContainsKey(key);
        public void Remove(string key, string? sharedName = null) => _v.TryRemove(key, out _);
        public void Clear(string? sharedName = null) => _v.Clear();
        public void Set<T>(string key, T value, string? sharedName = null) => _v[key] = value;
        /// <summary>
        /// A stored value of another type than T returns defaultValue. For example, an int stored
        /// and read as long gives the default.
        /// </summary>
        public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
            _v.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
    }

    sealed class MemorySecureStorage : ISecureStorage
    {
        readonly ConcurrentDictionary<string, string> _v = new();
        public Task<string?> GetAsync(string key) => Task.FromResult(_v.TryGetValue(key, out var v) ? v : null);
        public Task SetAsync(string key, string value) { _v[key] = value; return Task.CompletedTask; }
        public bool Remove(string key) => _v.TryRemove(key, out _);
        public void RemoveAll() => _v.Clear();
    }

    sealed class TestFileSystem : IFileSystem
    {
        /// <summary>
        /// Stays empty until Fresh runs, which Device.Reset does before any test touches the
        /// folders.
        /// </summary>
        string _root = "";
        public void Fresh()
        {
            // Each call makes a new uniquely named temporary folder under the system temp path.
            _root = Directory.CreateTempSubdirectory("businessapp-").FullName;
            Directory.CreateDirectory(AppDataDirectory);
            Directory.CreateDirectory(CacheDirectory);
        }

        public string CacheDirectory => Path.Combine(_root, "Cache");
        public string AppDataDirectory => Path.Combine(_root, "AppData");

        // The app package holds appsettings.json pointing both servers at the fake one.
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(new MemoryStream(
            JsonSerializer.SerializeToUtf8Bytes(new { ApiBaseUrl = Api.BaseUrl, AuthApiBaseUrl = Api.BaseUrl, UpdateManifestUrl = Api.BaseUrl + "downloads/latest.json" })));

        /// <summary>
        /// Only appsettings.json exists in the package. OpenAppPackageFileAsync above returns those
        /// settings whatever name it is given.
        /// </summary>
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(filename == "appsettings.json");
    }

    sealed class TestDeviceInfo : IDeviceInfo
    {
        public string Model => "Test";
        public string Manufacturer => "Test";
        public string Name => "Test";
        public string VersionString => "1.0";
        public Version Version => new(1, 0);
        /// <summary>
        /// Reads Device.Platform on every call, so a test that sets Platform changes what
        /// DeviceInfo reports at once.
        /// </summary>
        public DevicePlatform Platform => Device.Platform;
        public DeviceIdiom Idiom => DeviceIdiom.Desktop;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class TestLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) => Task.FromResult(true);
        /// <summary>
        /// Records the file's full path for tests to read from Device.Opened. The URI overloads
        /// only answer true.
        /// </summary>
        public Task<bool> OpenAsync(OpenFileRequest request) { Opened.Add(request.File!.FullPath); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => Task.FromResult(true);
    }
}
