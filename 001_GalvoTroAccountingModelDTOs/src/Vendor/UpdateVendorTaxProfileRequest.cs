/*
 * Update counterpart of the create request, with the same fields plus RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record UpdateVendorTaxProfileRequest
{
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public int? TaxTreatmentId { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    public bool IsMsmeRegistered { get; init; }
    public string? MsmeNumber { get; init; }
    /// <summary>
    /// Has no initializer, so an omitted value is false, unlike the create request's true.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// Null unless the caller sets it, since nothing here initializes it.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
