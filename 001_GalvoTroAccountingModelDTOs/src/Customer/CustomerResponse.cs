/*
 * Carries one customer's master data as a sealed record whose init-only properties are fixed once
 * the object initializer finishes, with several references held as a nullable id beside a nullable
 * display name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    public int? FinancialYearId { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings, so CustomerCode, LegalName and Status
    /// stay null at runtime when an initializer omits them.
    /// </summary>
    public string CustomerCode { get; init; } = null!;
    public string LegalName { get; init; } = null!;
    public string? TradeName { get; init; }
    public string? CustomerType { get; init; }
    public string? PartyCategory { get; init; }
    public string? Gstin { get; init; }
    public string? Pan { get; init; }
    /// <summary>
    /// Each id and its matching name are set independently, and the record keeps no link between
    /// them.
    /// </summary>
    public int? TaxTreatmentId { get; init; }
    public string? TaxTreatmentName { get; init; }
    public bool IsRegisteredUnderGst { get; init; }
    public int? DefaultPlaceOfSupplyId { get; init; }
    public string? DefaultPlaceOfSupplyName { get; init; }
    public int? DefaultCurrencyId { get; init; }
    public string? DefaultCurrencyName { get; init; }
    public decimal? CreditLimit { get; init; }
    public int? CreditDays { get; init; }
    public decimal? DefaultDiscountPct { get; init; }
    public int? PaymentTermId { get; init; }
    public string? PaymentTermName { get; init; }
    public int? DefaultLedgerAccountId { get; init; }
    public string? DefaultLedgerAccountName { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Website { get; init; }
    public string Status { get; init; } = null!;
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    public string? SourceSystem { get; init; }
    public string? ExternalRefNo { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make two
    /// responses unequal.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
