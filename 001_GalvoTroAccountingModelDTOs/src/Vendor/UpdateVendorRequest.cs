/*
 * Immutable, init-only record carrying a vendor's update fields; almost every field is nullable,
 * so a caller may leave most of them unset.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record UpdateVendorRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? VendorCode { get; init; }
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? VendorType { get; init; }
    public string? Gstin { get; init; }
    public string? Pan { get; init; }
    public int? TaxTreatmentId { get; init; }
    /// <summary>
    /// These bools cannot be left unset: an omitted value arrives as false, the same as an explicit
    /// false.
    /// </summary>
    public bool IsRegisteredUnderGst { get; init; }
    public bool ReverseChargeApplicability { get; init; }
    public int? PaymentTermId { get; init; }
    public int? CreditDays { get; init; }
    public decimal? DefaultDiscountPct { get; init; }

    public int? DefaultExpenseLedgerId { get; init; }
    public int? DefaultPurchaseLedgerId { get; init; }
    public int? DefaultLedgerAccountId { get; init; }

    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Website { get; init; }

    public string? Status { get; init; }
    /// <summary>
    /// Also a plain bool, so omitting it yields false.
    /// </summary>
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    public string? SourceSystem { get; init; }
    public string? ExternalRefNo { get; init; }

    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make
    /// requests unequal.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
