// Stands in for MAUI's platform layer: starts the app, opens its window, and shows the window's
// BlazorWebView in a browser, served by ASP.NET Core on this machine.
//
// Settings (environment variables or --NAME=value arguments):
//   HOST_PORT      port on 127.0.0.1 (default 5000); --urls / ASPNETCORE_URLS replace the address
//   HOST_DATA      folder for Essentials' app data, cache and shared files
//                  (default: the local application data folder / the program's name)
//   HOST_PLATFORM  what DeviceInfo.Platform reports (default WinUI)
//   HOST_CHROMIUM  the browser that prints PDFs (default /usr/bin/chromium)
using System.Net.WebSockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Web.WebView2.Core;

namespace MauiHost;

public static class BrowserHost
{
    /// <summary>Runs the app until the process is stopped (or <paramref name="stop"/> is cancelled).</summary>
    public static async Task RunAsync(Func<MauiApp> createMauiApp, string[] args, CancellationToken stop = default)
    {
        var settings = new ConfigurationBuilder().AddEnvironmentVariables().AddCommandLine(args).Build();
        string name = Assembly.GetEntryAssembly()?.GetName().Name ?? "MauiHost";
        string data = settings["HOST_DATA"]
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), name);
        CoreWebView2.Chromium = settings["HOST_CHROMIUM"] ?? CoreWebView2.Chromium;
        HostEssentials.Install(data, settings["HOST_PLATFORM"] ?? "WinUI", m => Console.WriteLine($"host: {m}"));

        // What the platform does on a device: the app, its window, and the web view on its page.
        MauiApp mauiApp = createMauiApp();
        var application = mauiApp.Services.GetRequiredService<IApplication>();
        var window = (Window)application.CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
        var view = window.Page?.GetVisualTreeDescendants().OfType<BlazorWebView>().FirstOrDefault()
            ?? throw new InvalidOperationException("The app's window holds no BlazorWebView.");
        string hostPage = view.HostPage ?? "wwwroot/index.html";

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
            WebRootPath = Path.GetDirectoryName(hostPage) is { Length: > 0 } root ? root : ".",
        });
        builder.WebHost.UseStaticWebAssets();
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        if (builder.Configuration["urls"] is null)
            builder.WebHost.UseUrls($"http://127.0.0.1:{settings["HOST_PORT"] ?? "5000"}");
        var web = builder.Build();

        var files = web.Environment.WebRootFileProvider;
        string page = Path.GetFileName(hostPage);
        string script = new StreamReader(typeof(BrowserHost).Assembly.GetManifestResourceStream("HostPage.js")!).ReadToEnd();
        // A manager with no page, only to serve files as the web view would.
        var server = new SocketWebViewManager(mauiApp.Services, new Uri("http://0.0.0.0/"), files, page, null);

        web.UseWebSockets();
        web.Use(async (context, next) =>
        {
            if (context.Request.Path != "/_host/socket" || !context.WebSockets.IsWebSocketRequest)
            {
                await next();
                return;
            }
            // One web view for each page that connects.
            using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
            var baseUri = new Uri($"{context.Request.Scheme}://{context.Request.Host}/");
            var manager = new SocketWebViewManager(mauiApp.Services, baseUri, files, page, socket);
            try
            {
                foreach (var root in view.RootComponents)
                    await manager.Dispatcher.InvokeAsync(() => manager.AddRootComponentAsync(root.ComponentType!, root.Selector!,
                        ParameterView.FromDictionary(root.Parameters ?? new Dictionary<string, object?>())));
                view.OnInitialized(new BlazorWebViewInitializedEventArgs { WebView = manager.WebView });
                // Ends when the page goes away or the program stops (Kestrel would wait for it otherwise).
                using var ended = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, web.Lifetime.ApplicationStopping);
                await manager.RunAsync(ended.Token);
            }
            finally
            {
                // A page that is gone answers no script call, so a component whose disposal waits on one
                // (BusinessApp's shortcut host) would hold this request and the program's stop: let it go.
                await Task.WhenAny(manager.DisposeAsync().AsTask(), Task.Delay(2000));
            }
        });
        web.Use(async (context, next) =>
        {
            if (!HttpMethods.IsGet(context.Request.Method)
                || !server.TryGetFile(context.Request.Path, out int status, out var content, out var headers)
                || status != 200)
            {
                await next();
                return;
            }
            await using var body = content;
            foreach (var (key, value) in headers)
                context.Response.Headers[key] = value;
            if (headers.TryGetValue("Content-Type", out var type) && type.StartsWith("text/html"))
            {
                // The host page, with the web view's message channel put before Blazor's script.
                string html = await new StreamReader(body).ReadToEndAsync();
                int at = html.IndexOf("<script src=\"_framework/blazor.webview.js\"", StringComparison.Ordinal);
                html = at < 0 ? html : html.Insert(at, $"<script>{script}</script>\n    ");
                context.Response.Headers.ContentLength = null;
                await context.Response.WriteAsync(html);
                return;
            }
            await body.CopyToAsync(context.Response.Body);
        });
        web.UseStaticFiles();

        await web.StartAsync();
        foreach (var address in web.Urls)
            web.Logger.LogInformation("{Page} is served at {Address}", hostPage, address);
        await web.WaitForShutdownAsync(stop);
    }
}
