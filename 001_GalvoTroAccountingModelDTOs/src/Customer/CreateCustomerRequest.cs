/*
 * Holds the input for creating a customer as a sealed, init-only record, so values are fixed once
 * built; most fields are nullable so callers can leave them out.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CreateCustomerRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? CustomerCode { get; init; }
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? CustomerType { get; init; }
    public string? PartyCategory { get; init; }
    public string? Gstin { get; init; }
    public string? Pan { get; init; }
    public int? TaxTreatmentId { get; init; }
    /// <summary>
    /// Defaults to true when the caller leaves it out, unlike the nullable fields, which default to
    /// null.
    /// </summary>
    public bool IsRegisteredUnderGst { get; init; } = true;
    public int? DefaultPlaceOfSupplyId { get; init; }
    public int? DefaultCurrencyId { get; init; }
    public decimal? CreditLimit { get; init; }
    public int? CreditDays { get; init; }
    public decimal? DefaultDiscountPct { get; init; }
    public int? PaymentTermId { get; init; }
    public int? DefaultLedgerAccountId { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Website { get; init; }
    public string? Status { get; init; }
    /// <summary>
    /// Also defaults to true, so an omitted value gives an active customer.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
    public string? SourceSystem { get; init; }
    public string? ExternalRefNo { get; init; }
}
