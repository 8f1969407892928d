/*
 * Input for creating a vendor tax profile; unlike the update request, it carries no RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record CreateVendorTaxProfileRequest
{
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public int? TaxTreatmentId { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    public bool IsMsmeRegistered { get; init; }
    public string? MsmeNumber { get; init; }
    /// <summary>
    /// Defaults to true, so an omitted value creates the profile as active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
