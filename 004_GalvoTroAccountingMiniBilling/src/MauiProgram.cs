/*
 * Builds the app's MAUI host. Blazor web view support is added first. A file log is then opened in
 * a per-user data folder and hooked to process-wide fault events. Services are then registered as
 * singletons, so each resolves to one shared instance per container. The database reuses that same
 * folder with the registered key protector.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;

namespace GalvoTro.Accounting.MiniBilling;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        builder.Services.AddMauiBlazorWebView();

        // The data folder and its log are set up first, so faults from
        // everything after this point are written down.
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GalvoTro", "MiniBilling");
        var log = new FileLog(folder);
        CatchEverything(log);

        builder.Services.AddSingleton(log);
        builder.Services.AddSingleton<IKeyProtector, DpapiKeyProtector>();
        builder.Services.AddSingleton<IDeviceKey, WindowsDeviceKey>();
        builder.Services.AddSingleton<IPlatformProbe, AppPlatform>();
        // A factory is used so the database is built on first request, taking the captured folder
        // and whichever IKeyProtector is registered above.
        builder.Services.AddSingleton(sp => new MiniDatabase(folder, sp.GetRequiredService<IKeyProtector>()));

        // One HttpClient is shared by every service that asks for it; its 60-second timeout
        // replaces the default of 100 seconds.
        builder.Services.AddSingleton(new HttpClient { Timeout = TimeSpan.FromSeconds(60) });
        builder.Services.AddSingleton<LicenceService>();
        builder.Services.AddSingleton<ActivationClient>();
        builder.Services.AddSingleton<SettingsService>();
        builder.Services.AddSingleton<ProductService>();
        builder.Services.AddSingleton<CustomerService>();
        builder.Services.AddSingleton<VendorService>();
        builder.Services.AddSingleton<OrderService>();
        builder.Services.AddSingleton<PurchaseService>();
        builder.Services.AddSingleton<MoneyService>();
        builder.Services.AddSingleton<ReportService>();
        builder.Services.AddSingleton<InsightsService>();
        builder.Services.AddSingleton<BackupService>();
        builder.Services.AddSingleton<MigrationService>();
        builder.Services.AddSingleton<HealthService>();
        builder.Services.AddSingleton<PinService>();
        builder.Services.AddSingleton<UpiService>();
        builder.Services.AddSingleton<UpdateService>();
        builder.Services.AddSingleton<Services.UiState>();
        builder.Services.AddSingleton<Services.BillOutput>();
        builder.Services.AddSingleton<Services.Autopilot>();

        return builder.Build();
    }

    /// <summary>
    /// Writes every unhandled crash and every unobserved background fault
    /// to the log.
    /// </summary>
    static void CatchEverything(FileLog log)
    {
        AppDomain.CurrentDomain.UnhandledException +=
            (_, e) =>
            {
                // ExceptionObject is typed as object, so a thrown value that is not an Exception
                // is skipped rather than logged.
                if (e.ExceptionObject is Exception ex)
                    log.Error("Crash", ex);
            };

        TaskScheduler.UnobservedTaskException +=
            (_, e) =>
            {
                log.Error("Background", e.Exception);
                // Marking the fault observed after logging stops the runtime from treating it as
                // unhandled.
                e.SetObserved();
            };
    }
}
