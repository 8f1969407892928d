/*
 * Immutable input shape for creating a bank reconciliation entry, with defaults for fields the
 * caller leaves unset.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record CreateBankReconciliationEntryRequest
{
    public int BankAccountId { get; init; }
    public long? BankTransactionId { get; init; }
    public DateOnly StatementDate { get; init; }
    /// <summary>
    /// Defaults to an empty string rather than null when the caller omits it.
    /// </summary>
    public string StatementRefNo { get; init; } = string.Empty;
    public decimal StatementAmount { get; init; }
    public decimal? BookAmount { get; init; }
    public decimal? Difference { get; init; }
    public string ReconciliationStatus { get; init; } = string.Empty;
    public string? Remarks { get; init; }
    /// <summary>
    /// Defaults to true, so omitting the flag creates an active entry.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
