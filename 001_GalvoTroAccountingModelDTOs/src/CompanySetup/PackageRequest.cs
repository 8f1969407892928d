namespace GalvoTro.Accounting.Model.DTOs.CompanySetup;

/// <summary>
/// A whole setup package: the rows of each PackageSchema section, each row keyed by the
/// section's canonical column names.
/// </summary>
public sealed class PackageRequest
{
    public bool DryRun { get; set; }
    public string? FileName { get; set; }
    public List<Dictionary<string, string?>> Accounts { get; set; } = new();
    public List<Dictionary<string, string?>> Parties { get; set; } = new();
    public List<Dictionary<string, string?>> Items { get; set; } = new();
    public List<Dictionary<string, string?>> Bills { get; set; } = new();
    public List<Dictionary<string, string?>> Vouchers { get; set; } = new();
}
