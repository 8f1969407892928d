namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// Payload used to create a vendor compliance flag.
/// </summary>
public sealed record CreateVendorComplianceFlagRequest
{
    /// <summary>
    /// null! only silences the compiler, so a payload that omits FlagType leaves it null.
    /// </summary>
    public string FlagType { get; init; } = null!;

    public string FlagValue { get; init; } = null!;

    public DateOnly? FlagDate { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; } = true;
}
