using GalvoTro.Accounting.Mobile.BusinessApp;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Bunit;

namespace BusinessApp.Tests.Components;

/// <summary>
/// A page rendered with the app's own services (MauiProgram's container), talking to the fake
/// servers of <see cref="Api"/> on 127.0.0.1, signed in as an administrator of company 7.
/// </summary>
public abstract class PageTest : BunitContext
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
    protected AuthService Auth => Services.GetRequiredService<AuthService>();
    protected NavigationManager Nav => Services.GetRequiredService<NavigationManager>();

    protected PageTest()
    {
        Device.Reset();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddFallbackServiceProvider(MauiProgram.CreateMauiApp().Services);
    }

    /// <summary>Clicks the first button or link reading the text, once the page shows one.</summary>
    protected static void Click<T>(IRenderedComponent<T> cut, string text, string scope = "") where T : IComponent
        => cut.WaitForAssertion(() => cut.FindAll($"{scope} button, {scope} a").First(b => b.TextContent.Contains(text)).Click(), Wait);

    /// <summary>Signs in through the app's AuthService with a company-scoped administrator token.</summary>
    protected async Task SignInAsync()
    {
        string token = Api.Jwt(new { company_id = 7, app_id = 3, role = new[] { "ACC_ADMIN" }, full_name = "Asha" });
        Api.On("POST /api/auth/login", 200, Api.Ok(new { accessToken = token, refreshToken = "r1", user = new { fullName = "Asha" } }));
        Assert.True((await Auth.LoginAsync("asha", "pw")).Success);
    }
}
