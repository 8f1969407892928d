namespace GalvoTro.Accounting.MiniBilling;

/// <summary>Starts the app on the host of stubs/MauiHost, in place of the Windows platform layer.</summary>
public static class Program
{
    public static Task Main(string[] args) => MauiHost.BrowserHost.RunAsync(MauiProgram.CreateMauiApp, args);
}
