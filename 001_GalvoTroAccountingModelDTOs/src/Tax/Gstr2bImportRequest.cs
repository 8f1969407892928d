namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>A raw GSTR-2B JSON file, passed through for parsing. FileName is display info only.</summary>
public sealed record Gstr2bImportRequest
{
    /// <summary>
    /// Display only: a later import replaces an earlier one by book-year, filer and period, never
    /// by file name.
    /// </summary>
    public string FileName { get; init; }
    public string Json { get; init; }
}
