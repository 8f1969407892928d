namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Carries the data required to create a single line (debit or credit) within a new voucher.
/// </summary>
public sealed record CreateVoucherLineRequest
{
    /// <summary>Display order of this line within the voucher.</summary>
    public int     SortOrder      { get; init; }

    /// <summary>Identifier of the ledger account to debit or credit.</summary>
    public int     LedgerAccountId { get; init; }

    /// <summary>Monetary amount to debit against the ledger account.</summary>
    public decimal DebitAmount     { get; init; }

    /// <summary>Monetary amount to credit against the ledger account.</summary>
    public decimal CreditAmount    { get; init; }

    /// <summary>Optional free-text note specific to this line.</summary>
    public string? Narration       { get; init; }

    /// <summary>Optional cost center for this line.</summary>
    public int?    CostCenterId    { get; init; }

    /// <summary>Optional profit center for this line.</summary>
    public int?    ProfitCenterId  { get; init; }

    /// <summary>Classification of the external party.</summary>
    public string? PartyType       { get; init; }

    /// <summary>Identifier of the external party.</summary>
    public int?    PartyId         { get; init; }

    /// <summary>Type of document or record this line references.</summary>
    public string? ReferenceType   { get; init; }

    /// <summary>Identifier of the specific referenced document or record.</summary>
    public int?    ReferenceId     { get; init; }

    /// <summary>Indicates whether this line is active; defaults to <see langword="true"/>.</summary>
    public bool    IsActive        { get; init; } = true;
}
