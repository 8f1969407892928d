/*
 * A short summary of one vendor compliance flag, without remarks or row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorComplianceFlagListItem
{
    public int Id { get; init; }
    public string FlagType { get; init; } = null!;
    public string? FlagValue { get; init; }
    public DateOnly? FlagDate { get; init; }
    public bool IsActive { get; init; }
}
