/*
 * Read model of a vendor tax profile: the create and update fields plus Id, VendorId, and names
 * beside the state and tax treatment ids.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorTaxProfileResponse
{
    public int Id { get; init; }
    public int VendorId { get; init; }
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public string? PlaceOfSupplyStateName { get; init; }
    public int? TaxTreatmentId { get; init; }
    public string? TaxTreatmentName { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    public bool IsMsmeRegistered { get; init; }
    public string? MsmeNumber { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Unlike the contact list item's RowVersion, this has no initializer, so it stays null when
    /// unset.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
