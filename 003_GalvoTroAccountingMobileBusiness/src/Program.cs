namespace GalvoTro.Accounting.Mobile.BusinessApp;

/// <summary>Starts the app on the host of stubs/MauiHost, in place of the platform layer.</summary>
public static class Program
{
    public static Task Main(string[] args) => MauiHost.BrowserHost.RunAsync(MauiProgram.CreateMauiApp, args);
}
