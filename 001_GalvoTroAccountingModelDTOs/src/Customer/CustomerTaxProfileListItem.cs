/*
 * List row and update body for a customer's tax profile; the list row shows the place-of-supply
 * state and the tax treatment by name, while the update body takes their ids.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerTaxProfileListItem
{
    public int Id { get; init; }
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public string? PlaceOfSupplyStateName { get; init; }
    public string? TaxTreatmentName { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record UpdateCustomerTaxProfileRequest
{
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public int? TaxTreatmentId { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    /// <summary>
    /// These two flags appear only in the update body, not in the list row.
    /// </summary>
    public bool IsExportCustomer { get; init; }
    public bool IsSezCustomer { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Non-nullable in type but null until the body sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
