/*
 * Immutable records for a ledger account's opening debit and credit in one financial year: a full
 * response, create and update requests, and a slimmer list row.
 */
namespace GalvoTro.Accounting.Model.DTOs.Ledger;

public sealed record LedgerOpeningBalanceResponse
{
    public int Id { get; init; }
    public int LedgerAccountId { get; init; }
    public string LedgerAccountName { get; init; }
    public int FinancialYearId { get; init; }
    public decimal OpeningDebit { get; init; }
    public decimal OpeningCredit { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Opaque version bytes a client can copy into the update request's RowVersion; null when none
    /// was supplied.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateLedgerOpeningBalanceRequest
{
    public int LedgerAccountId { get; init; }
    public int FinancialYearId { get; init; }
    public decimal OpeningDebit { get; init; }
    public decimal OpeningCredit { get; init; }
    /// <summary>
    /// New balances are active unless stated otherwise, but the update request has no initializer,
    /// so omitting IsActive there gives false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateLedgerOpeningBalanceRequest
{
    public int LedgerAccountId { get; init; }
    public int FinancialYearId { get; init; }
    public decimal OpeningDebit { get; init; }
    public decimal OpeningCredit { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

/// <summary>
/// Leaves out the account id and row version, so a list row alone cannot fill an update request.
/// </summary>
public sealed record LedgerOpeningBalanceListItem
{
    public int Id { get; init; }
    public string LedgerAccountName { get; init; }
    public int FinancialYearId { get; init; }
    public decimal OpeningDebit { get; init; }
    public decimal OpeningCredit { get; init; }
    public bool IsActive { get; init; }
}
