namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Represents a single line (debit or credit) within a voucher.
/// </summary>
public sealed record VoucherLineResponse
{
    /// <summary>Unique identifier of the voucher line.</summary>
    public long    Id                  { get; init; }

    /// <summary>Identifier of the parent voucher this line belongs to.</summary>
    public int     VoucherId           { get; init; }

    /// <summary>Display order of this line within the voucher.</summary>
    public int     SortOrder           { get; init; }

    /// <summary>Identifier of the ledger account being debited or credited.</summary>
    public int     LedgerAccountId     { get; init; }

    /// <summary>Display name of the debited or credited ledger account.</summary>
    public string  LedgerAccountName   { get; init; } = null!;

    /// <summary>Monetary amount debited on this line.</summary>
    public decimal DebitAmount         { get; init; }

    /// <summary>Monetary amount credited on this line.</summary>
    public decimal CreditAmount        { get; init; }

    /// <summary>Optional free-text note specific to this line.</summary>
    public string? Narration           { get; init; }

    /// <summary>Identifier of the associated cost center, if any.</summary>
    public int?    CostCenterId        { get; init; }

    /// <summary>Display name of the cost center, if assigned.</summary>
    public string? CostCenterName      { get; init; }

    /// <summary>Identifier of the associated profit center, if any.</summary>
    public int?    ProfitCenterId      { get; init; }

    /// <summary>Display name of the profit center, if assigned.</summary>
    public string? ProfitCenterName    { get; init; }

    /// <summary>Classification of the external party on this line.</summary>
    public string? PartyType           { get; init; }

    /// <summary>Identifier of the external party on this line, if any.</summary>
    public int?    PartyId             { get; init; }

    /// <summary>Type of document or record this line references.</summary>
    public string? ReferenceType       { get; init; }

    /// <summary>Identifier of the specific referenced document or record, if any.</summary>
    public int?    ReferenceId         { get; init; }

    /// <summary>Indicates whether this line is currently active.</summary>
    public bool    IsActive            { get; init; }

    /// <summary>Concurrency token of the line.</summary>
    public byte[]  RowVersion          { get; init; } = null!;
}
