/*
 * Records for a customer's tax profile. The response pairs each optional state id and tax
 * treatment id with its name. The create request holds only the inputs and has no Id, CustomerId,
 * names or RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerTaxProfileResponse
{
    public int Id { get; init; }
    public int CustomerId { get; init; }
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public string? PlaceOfSupplyStateName { get; init; }
    public int? TaxTreatmentId { get; init; }
    public string? TaxTreatmentName { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    public bool IsExportCustomer { get; init; }
    public bool IsSezCustomer { get; init; }
    public bool IsActive { get; init; }

    /// <summary>
    /// This has no default, so it is null unless the response is built with a value.
    /// </summary>
    public byte[] RowVersion { get; init; }
}

public sealed record CreateCustomerTaxProfileRequest
{
    public string? Gstin { get; init; }
    public string? GstRegistrationType { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public int? TaxTreatmentId { get; init; }
    public bool IsReverseChargeApplicable { get; init; }
    public bool IsExportCustomer { get; init; }
    public bool IsSezCustomer { get; init; }
    /// <summary>
    /// A new profile is active unless the request sets IsActive to false, because leaving the field
    /// out gives true rather than the bool default.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
