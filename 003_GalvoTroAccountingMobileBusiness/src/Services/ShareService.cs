using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Native share sheet and WhatsApp hand-off for sales documents. The shared back-end produces a
/// PDF or XLSX; this saves it to a file and opens the system share sheet, or saves it to Downloads.
/// </summary>
public sealed class ShareService
{
    private static string SafeName(string fileName)
        => string.Concat(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c is '/' or '\\' ? '_' : c));

    private static async Task<string> CacheAsync(byte[] bytes, string fileName)
    {
        var path = Path.Combine(FileSystem.Current.CacheDirectory, SafeName(fileName));
        await File.WriteAllBytesAsync(path, bytes);
        return path;
    }

    /// <summary>Bare WhatsApp number (country code, no '+' or spaces): ten-digit domestic gets 91;
    /// wa.me needs the international form. Null when the value is not 11-15 digits.</summary>
    public static string? WhatsAppNumber(string? phone)
    {
        // Leading zeros are dropped after the non-digits go, so a 0-prefixed 11-digit domestic
        // number becomes 10 digits and then gets 91. Null or empty input gives "" and then null.
        var digits = new string((phone ?? "").Where(char.IsAsciiDigit).ToArray()).TrimStart('0');
        if (digits.Length == 10) digits = "91" + digits;
        return digits.Length is >= 11 and <= 15 ? digits : null;
    }

    /// <summary>
    /// Opens a WhatsApp chat with the text prefilled, addressed to the given number.
    /// </summary>
    public async Task<bool> WhatsAppTextAsync(string phone, string text)
    {
        try
        {
            var number = WhatsAppNumber(phone);
            var uri = new Uri("https://wa.me/" + number + "?text=" + Uri.EscapeDataString(text));
            return await Launcher.Default.OpenAsync(uri);
        }
        catch
        {
            // No WhatsApp or no handler for the link. The caller falls back to copying the text.
            return false;
        }
    }

    public async Task<bool> WhatsAppFileAsync(byte[] bytes, string fileName, string text)
    {
        // wa.me has no attachment support, so a file cannot be sent this way.
        await Task.CompletedTask;
        return false;
    }

    /// <summary>
    /// Writes the bytes to the user's Downloads folder under a name not yet taken and returns that
    /// file name, or null when it cannot.
    /// </summary>
    public async Task<string?> DownloadAsync(byte[] bytes, string fileName)
    {
        var name = SafeName(fileName);
        try
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            Directory.CreateDirectory(dir);
            // Tries "name (1).ext", then "(2)", and so on until a free name turns up. For example,
            // "Invoice/7.pdf" is saved as "Invoice_7.pdf" and then as "Invoice_7 (1).pdf".
            for (int n = 1; File.Exists(Path.Combine(dir, name)); n++)
                name = $"{Path.GetFileNameWithoutExtension(SafeName(fileName))} ({n}){Path.GetExtension(fileName)}";
            await File.WriteAllBytesAsync(Path.Combine(dir, name), bytes);
            return name;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Saves the bytes to a temporary file, then opens the system share sheet. The file has to exist
    /// as a real file because the share intent grants the receiving app a content URI to read it.
    /// </summary>
    public async Task<bool> ShareFileAsync(byte[] bytes, string fileName, string title = "Share")
    {
        try
        {
            // The cache file keeps the document's name, so sharing the same name again overwrites
            // the earlier file.
            var safe = string.Concat(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            var path = Path.Combine(FileSystem.Current.CacheDirectory, safe);
            await File.WriteAllBytesAsync(path, bytes);
            await Share.Default.RequestAsync(new ShareFileRequest { Title = title, File = new ShareFile(path) });
            return true;
        }
        catch
        {
            return false;
        }
    }
}
