/*
 * Carries one vendor's data as an immutable, sealed record: identity and company or branch scope,
 * tax registration, payment and ledger defaults, contact details and status, with several optional
 * ids each paired with a display name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// Properties are init-only, so values are set only in an object initializer or a with-expression,
/// and the generated equality compares every property.
/// </summary>
public sealed record VendorResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string BranchName { get; init; }

    public int? FinancialYearId { get; init; }
    public string VendorCode { get; init; }
    public string LegalName { get; init; }
    public string? TradeName { get; init; }
    public string VendorType { get; init; }
    public string? Gstin { get; init; }
    public string? Pan { get; init; }
    public int? TaxTreatmentId { get; init; }
    public string TaxTreatmentName { get; init; }

    public bool IsRegisteredUnderGst { get; init; }
    public bool ReverseChargeApplicability { get; init; }
    public int? PaymentTermId { get; init; }
    public string PaymentTermName { get; init; }

    /// <summary>
    /// The record does not derive CreditDays from PaymentTermId; the two are set independently, and
    /// either may be null.
    /// </summary>
    public int? CreditDays { get; init; }
    public decimal? DefaultDiscountPct { get; init; }
    public int? DefaultExpenseLedgerId { get; init; }
    public string DefaultExpenseLedgerName { get; init; }
    public int? DefaultPurchaseLedgerId { get; init; }
    public string DefaultPurchaseLedgerName { get; init; }
    public int? DefaultLedgerAccountId { get; init; }
    public string? DefaultLedgerAccountName { get; init; }

    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Website { get; init; }
    public string Status { get; init; }
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    public string? SourceSystem { get; init; }
    public string? ExternalRefNo { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two responses holding equal bytes in
    /// different arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
