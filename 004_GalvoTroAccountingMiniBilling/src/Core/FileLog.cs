namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// The rolling text log: one file a day under the data folder's logs folder. Writing never
/// throws, so a full disk or a locked file cannot break what was being logged.
/// </summary>
public sealed class FileLog
{
    private readonly object _gate = new();

    public FileLog(string dataFolder) => Folder = Path.Combine(dataFolder, "logs");

    /// <summary>Where the *.log files are kept.</summary>
    public string Folder { get; }

    public void Write(string level, string area, string message)
    {
        try
        {
            lock (_gate)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Path.Combine(Folder, $"minibilling-{DateTime.Now:yyyyMMdd}.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level,-7} {area}: {message}{Environment.NewLine}");
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }

    public void Error(string area, Exception exception) => Write("Error", area, exception.ToString());

    /// <summary>Deletes the day files older than <paramref name="keepDays"/> days.</summary>
    public void Trim(int keepDays)
    {
        if (!Directory.Exists(Folder)) return;
        foreach (var file in new DirectoryInfo(Folder).GetFiles("*.log"))
        {
            try { if (file.LastWriteTime < DateTime.Now.AddDays(-keepDays)) file.Delete(); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        }
    }
}
