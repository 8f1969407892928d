/*
 * Holds the fields a caller can send to change an existing customer, as an immutable record with
 * init-only properties. Almost every member can be left null, while the two bool flags always
 * carry a value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

/// <summary>
/// <b>Write DTO — customer update.</b>
/// Most fields are nullable, so callers send only what they want to change.
/// </summary>
public sealed record UpdateCustomerRequest
{
    /// <summary>
    /// The ids are nullable ints, so an omitted id (null) and an explicit 0 are different values
    /// that a handler can tell apart.
    /// </summary>
    public int?    BranchId            { get; init; }
    public int?    FinancialYearId     { get; init; }
    public string? CustomerCode        { get; init; }
    public string? LegalName           { get; init; }
    public string? TradeName           { get; init; }
    public string? CustomerType        { get; init; }
    public string? PartyCategory       { get; init; }
    public string? Gstin               { get; init; }
    public string? Pan                 { get; init; }
    public int?    TaxTreatmentId      { get; init; }
    /// <summary>
    /// Unlike the nullable fields around it, this bool always has a value: a request that leaves it
    /// out carries false, the type's default.
    /// </summary>
    public bool    IsRegisteredUnderGst { get; init; }

    public int?     DefaultPlaceOfSupplyId { get; init; }
    public int?     DefaultCurrencyId      { get; init; }
    public decimal? CreditLimit            { get; init; }
    public int?     CreditDays             { get; init; }
    public decimal? DefaultDiscountPct     { get; init; }
    public int?     PaymentTermId          { get; init; }
    public int?     DefaultLedgerAccountId { get; init; }

    public string? Email   { get; init; }
    public string? Phone   { get; init; }
    public string? Website { get; init; }

    public string? Status   { get; init; }
    /// <summary>
    /// IsActive is also a plain bool, so leaving it out sends false rather than null.
    /// </summary>
    public bool    IsActive { get; init; }
    public string? Remarks  { get; init; }

    public string? SourceSystem   { get; init; }
    public string? ExternalRefNo  { get; init; }

    /// <summary>Optimistic-concurrency token from the loaded snapshot.</summary>
    public byte[]? RowVersion { get; init; }
}
