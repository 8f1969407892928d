namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>One exported table: what it is called in the file, its columns, and its rows.</summary>
public sealed record MigrationTable(string Section, string Name, string[] Headers, List<string[]> Rows);

/// <summary>Everything in the exchange file.</summary>
public sealed record MigrationData(
    string Format, int Version,
    string Shop, string Gstin, DateTime ExportedUtc,
    List<string> Notes, List<MigrationTable> Tables)
{
    /// <summary>How many rows the named section carried in this file.</summary>
    public int Count(string section) => Tables.Where(t => t.Section == section).Sum(t => t.Rows.Count);
}

/// <summary>What the exporter managed to send, for the screen.</summary>
public sealed record MigrationSummary(
    string Path, int Parties, int Items, int BillRows,
    decimal ToReceive, decimal ToPay,
    IReadOnlyList<string> Notes);
