using System.Diagnostics;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// What the app needs from the device it runs on: its version, the printers, where files go,
/// showing a file, picking one, and installing an update.
/// </summary>
public sealed class AppPlatform : IPlatformProbe
{
    /// <summary>This build's version, as the update check compares it: "1.2.3".</summary>
    public static string Version { get; } = typeof(AppPlatform).Assembly.GetName().Version?.ToString(3) ?? "1.0.0";

    public static bool IsWindows => OperatingSystem.IsWindows();

    /// <summary>The print queues; only Windows has the spooler the receipt printer goes through.</summary>
    public IReadOnlyList<string> Printers() =>
        IsWindows ? Mobile.BusinessApp.Services.RawPrinter.List() : [];

    public string DefaultPdfFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "Mini Billing");

    /// <summary>Shows a file: selected in Explorer on Windows, handed to the share window elsewhere.</summary>
    public static async Task RevealAsync(string path)
    {
        if (IsWindows)
            Process.Start("explorer.exe", $"/select,\"{path}\"");
        else
            await Share.Default.RequestAsync(new ShareFileRequest(Path.GetFileName(path), new ShareFile(path)));
    }

    /// <summary>Asks for a backup file; null when the picker is cancelled.</summary>
    public static async Task<string?> PickBackupFileAsync(string extension)
    {
        var result = await FilePicker.Default.PickAsync(new PickOptions { PickerTitle = $"Choose the backup file ({extension})" });
        return result?.FullPath;
    }

    /// <summary>
    /// Asks for a folder; null when cancelled. The folder dialog belongs to the Windows host (the
    /// WinUI head, not built here) and phones have none, so here the answer is always null and the
    /// callers keep the folder they had.
    /// </summary>
    public static Task<string?> PickFolderAsync() => Task.FromResult<string?>(null);

    /// <summary>Downloads and checks the update, starts its installer, and closes the app so it can run.</summary>
    public static async Task InstallUpdateAsync(UpdateService updates)
    {
        await updates.PrepareAndStartAsync(AppContext.BaseDirectory, Environment.ProcessPath!, Environment.ProcessId);
        Application.Current?.Quit();
    }
}
