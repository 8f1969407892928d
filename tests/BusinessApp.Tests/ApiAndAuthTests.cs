/*
 * Drives the app's ApiClient, AuthService and UpdateService against the fake servers of Api. Each
 * test starts from Device.Boot, Device.SignedInAsync or Device.Reset, so device storage, canned
 * routes and recorded calls begin empty. A test registers answers with Api.On before the call
 * under test. It then checks the returned result against Api.Calls, which holds the requests the
 * fake server saw, and against the session the AuthService keeps. Routes are keyed by method and
 * path, so a later On for the same route replaces the earlier answer.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace BusinessApp.Tests;

public class ApiClientTests
{
    [Fact]
    public async Task Reads_the_envelope_and_the_paged_envelope_with_the_bearer_token()
    {
        var (auth, api) = await Device.SignedInAsync();
        Api.On("GET /api/things/5", 200, Api.Ok(new { name = "Bolt" }));
        // Paged sets hasPrevious from page > 1 and hasNext from page < totalPages, so page 2 of 3
        // gives true and true. The tuple assertion below expects exactly that, with total 45
        // rather than the row count of 2.
        Api.On("GET /api/things", 200, Api.Paged([new { name = "A" }, new { name = "B" }], page: 2, totalPages: 3, total: 45));

        var one = await api.GetAsync<JsonElement>("api/things/5");
        // The empty search value is expected to be dropped, leaving only ?page=2 on the recorded
        // request.
        var page = await api.GetPagedAsync<JsonElement>(api.BuildQuery("api/things", new() { ["page"] = "2", ["search"] = "" }));

        Assert.True(one.Success);
        Assert.Equal("Bolt", one.Data.GetProperty("name").GetString());
        // Calls.Last() is the paged request, made after the single GET, so the bearer and query
        // checks apply to the second call.
        Assert.Equal(auth.AccessToken, Api.Calls.Last().Bearer);
        Assert.Equal("?page=2", Api.Calls.Last().Query);
        Assert.True(page.Success);
        Assert.Equal((2, 3, 45, true, true), (page.CurrentPage, page.TotalPages, page.TotalCount, page.HasPrevious, page.HasNext));
        Assert.Equal(["A", "B"], page.Data.Select(d => d.GetProperty("name").GetString()));
    }

    [Fact]
    public async Task An_expired_token_is_refreshed_first_and_a_401_is_retried_once()
    {
        // Jwt adds exp only when the claims lack it, so this past exp wins and the token is
        // already expired at sign-in.
        var (auth, api) = await Device.SignedInAsync(new { company_id = 7, exp = DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds() });
        string fresh = Api.Jwt(new { company_id = 7, app_id = 3 });
        Api.On("POST /api/auth/refresh", 200, Api.Ok(new { accessToken = fresh, refreshToken = "r2" }));
        int hits = 0;
        // The && skips the increment unless the refreshed token is sent, so hits counts only
        // fresh-token requests. The first of them gets 401 and the second gets 200.
        Api.On("GET /api/x", r => r.Bearer == fresh && ++hits > 1 ? (200, Api.Ok(1)) : (401, ""));

        var r = await api.GetAsync<int>("api/x");

        Assert.True(r.Success);
        Assert.Equal(1, r.Data);
        Assert.Equal(2, hits);
        Assert.Single(Api.Calls, c => c.Path == "/api/auth/refresh");
        // r2 from the refresh answer is expected to replace the login's r1 in the kept session.
        Assert.Equal("r2", auth.Session!.RefreshToken);
    }

    [Fact]
    public async Task Session_ends_when_the_retry_is_refused_and_setup_gate_raises_its_event()
    {
        var (auth, api) = await Device.SignedInAsync();
        int expired = 0, setup = 0;
        auth.SessionExpired += () => expired++;
        auth.SetupRequired += () => setup++;

        // The body's code, not its message "x", is expected to decide the reply: the app's own
        // setup message and one SetupRequired event.
        Api.On("GET /api/setup", 403, new { success = false, message = "x", code = "COMPANY_SETUP_INCOMPLETE" });
        var gated = await api.GetAsync<object>("api/setup");
        Assert.False(gated.Success);
        Assert.Equal("Finish your company setup first.", gated.Message);
        Assert.Equal(1, setup);

        // Every request to /api/x answers 401. No refresh route is registered, so a refresh
        // attempt gets the fake's 404, and the session is expected to be dropped.
        Api.On("GET /api/x", 401, "");
        var r = await api.GetAsync<object>("api/x");

        Assert.False(r.Success);
        Assert.Equal("Session expired. Please sign in again.", r.Message);
        Assert.Null(auth.Session);
        Assert.Equal(1, expired);
    }

    [Fact]
    public async Task Failing_status_overrides_the_body_and_gateway_errors_are_transient()
    {
        var (_, api) = await Device.SignedInAsync();
        // The status alone is expected to decide failure even under a successful envelope, and a
        // 500 is not transient.
        Api.On("GET /api/a", 500, Api.Ok(5));
        // A non-JSON 503 body is expected to count as transient, with a message starting with the
        // status.
        Api.On("GET /api/b", 503, "<html>down</html>");
        // A 200 envelope with success false and an empty message is expected to fall back to
        // "Request failed." and to an empty Data rather than null.
        Api.On("GET /api/c", 200, new { success = false, message = "", data = (object?)null });

        var a = await api.GetAsync<int>("api/a");
        var b = await api.GetAsync<int>("api/b");
        var c = await api.GetPagedAsync<int>("api/c");

        Assert.False(a.Success);
        Assert.False(a.IsTransient);
        Assert.False(b.Success);
        Assert.True(b.IsTransient);
        Assert.StartsWith("Request failed (503)", b.Message);
        Assert.False(c.Success);
        Assert.Equal("Request failed.", c.Message);
        Assert.Empty(c.Data);
    }
}

public class AuthServiceTests
{
    [Fact]
    public async Task Login_keeps_the_session_so_the_next_start_opens_the_dashboard()
    {
        var (auth, _) = await Device.SignedInAsync();
        Assert.Equal(7, auth.CompanyId);
        Assert.Equal("Asha", auth.DisplayName);
        // The login request body is read back from the recorded calls to check that it carries an
        // appCode field.
        string login = Api.Calls.Single(c => c.Path == "/api/auth/login").Body;
        Assert.Contains("\"appCode\"", login);

        // A new AuthService and SessionStore stand for the next app start. Device storage is not
        // reset in between, so the first sign-in's session is expected to carry over.
        var next = new AuthService(new SessionStore(), new HttpClient());
        Assert.Equal(StartupRoute.Dashboard, await next.InitializeAsync());
        Assert.Equal(auth.AccessToken, next.AccessToken);
    }

    [Fact]
    public async Task Login_refusals_keep_no_session()
    {
        var (auth, _) = Device.Boot();
        // The 401 body claims "Success", but the app's own refusal message is expected instead.
        Api.On("POST /api/auth/login", 401, new { success = false, message = "Success" });
        var bad = await auth.LoginAsync("asha", "nope");
        Assert.Equal((false, "Invalid username or password."), (bad.Success, bad.Message));

        // A token that comes with twoFactorRequired is expected to fail the login and keep
        // nothing, so the next start goes to Login.
        Api.On("POST /api/auth/login", 200, Api.Ok(new { accessToken = Api.Jwt(new { }), twoFactorRequired = true }));
        var twoFactor = await auth.LoginAsync("asha", "pw");
        Assert.False(twoFactor.Success);
        Assert.Null(auth.Session);
        Assert.Equal(StartupRoute.Login, await auth.InitializeAsync());
    }

    [Fact]
    public async Task Startup_route_follows_the_token_and_the_refresh_outcome()
    {
        // A valid token without a company asks for one.
        var (auth, _) = await Device.SignedInAsync(new { app_id = 3 });
        // Jwt adds a 30-minute exp, so this token is valid but has no company_id.
        Assert.Equal(StartupRoute.SelectCompany, await auth.InitializeAsync());

        // An expired token whose refresh is refused goes back to sign-in.
        (auth, _) = await Device.SignedInAsync(new { company_id = 7, exp = DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeSeconds() });
        Api.On("POST /api/auth/refresh", 400, new { success = false });
        var restart = new AuthService(new SessionStore(), new HttpClient());
        Assert.Equal(StartupRoute.Login, await restart.InitializeAsync());

        // A server error keeps the stored session: the app opens offline on the last company.
        (auth, _) = await Device.SignedInAsync(new { company_id = 7, exp = DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeSeconds() });
        // A 502 on refresh is expected to keep the stored session and open the Dashboard.
        Api.On("POST /api/auth/refresh", 502, "");
        restart = new AuthService(new SessionStore(), new HttpClient());
        Assert.Equal(StartupRoute.Dashboard, await restart.InitializeAsync());
        Assert.NotNull(restart.Session);
    }

    [Fact]
    public async Task Refresh_without_a_company_claim_selects_the_last_company_again()
    {
        var (auth, _) = await Device.SignedInAsync(new { company_id = 7, exp = DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeSeconds() });
        string scoped = Api.Jwt(new { company_id = 7 });
        // The refreshed token lacks company_id, so the app is expected to call select/7 and take
        // the scoped token and the company name from that answer.
        Api.On("POST /api/auth/refresh", 200, Api.Ok(new { accessToken = Api.Jwt(new { app_id = 3 }) }));
        Api.On("POST /api/app-onboarding/select/7", 200, Api.Ok(new { accessToken = scoped, companyId = 7, companyName = "Shree Traders" }));

        Assert.Equal(AuthService.RefreshOutcome.Refreshed, await auth.RefreshAsync());
        Assert.Equal(scoped, auth.AccessToken);
        Assert.Equal("Shree Traders", auth.CompanyName);
    }
}

public class UpdateServiceTests
{
    [Fact]
    public async Task An_android_update_is_handed_to_the_system_installer()
    {
        Device.Reset();
        Device.Platform = Microsoft.Maui.Devices.DevicePlatform.Android;
        string package = "new build";
        // Answer writes a string body as raw UTF-8, so the downloaded bytes equal package and
        // their SHA-256 matches this uppercase hex.
        string hash = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(package)));
        Api.On("GET /downloads/latest.json", 200, new { version = "9.9.9", mandatory = false, files = new { android = new { fileName = "app.apk", sha256 = hash } } });
        Api.On("GET /downloads/app.apk", 200, package);
        var updates = new UpdateService();
        await updates.CheckAsync(force: true);

        await updates.DownloadAndInstallAsync();

        // Device.Opened holds the path TestLauncher received. Afterwards the state is expected to
        // return to Available with no message.
        Assert.EndsWith("app.apk", Assert.Single(Device.Opened));
        Assert.Equal((UpdateState.Available, null), (updates.State, updates.Message));
    }
}
