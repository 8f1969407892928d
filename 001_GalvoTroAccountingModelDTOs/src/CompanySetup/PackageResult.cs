namespace GalvoTro.Accounting.Model.DTOs.CompanySetup;

/// <summary>
/// Outcome of a setup package import: one ImportResult per PackageSchema section that had rows.
/// </summary>
public sealed class PackageResult
{
    public bool Success { get; set; }
    public bool DryRun { get; set; }
    public string? FileName { get; set; }
    public string? Summary { get; set; }
    public Dictionary<string, ImportResult> Sections { get; set; } = new();
}

/// <summary>
/// A package import running in the background; poll it by Id until Status is final.
/// </summary>
public sealed class ImportJobInfo
{
    public Guid Id { get; set; }
    /// <summary>Queued, Running, Completed, Failed or Cancelled.</summary>
    public string Status { get; set; } = string.Empty;
    public string? Stage { get; set; }
    public int ProcessedRows { get; set; }
    public int TotalRows { get; set; }
    public DateTime? StartedOn { get; set; }
    public DateTime? FinishedOn { get; set; }
    public string? Error { get; set; }
    public PackageResult? Result { get; set; }
}
