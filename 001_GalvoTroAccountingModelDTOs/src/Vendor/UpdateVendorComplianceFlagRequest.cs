/*
 * Holds the edited values for one vendor compliance flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record UpdateVendorComplianceFlagRequest
{
    public string FlagType { get; init; } = null!;
    public string? FlagValue { get; init; }
    public DateOnly? FlagDate { get; init; }
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The null! initializer leaves this null until a caller sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
