/*
 * Immutable list-row shape for a bank reconciliation entry, pairing statement figures with
 * optional book figures, status text and an active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record BankReconciliationEntryListItem
{
    public int Id { get; init; }
    public int BankAccountId { get; init; }
    public string? BankName { get; init; }
    public long? BankTransactionId { get; init; }
    public DateOnly StatementDate { get; init; }
    public string StatementRefNo { get; init; }
    public decimal StatementAmount { get; init; }
    /// <summary>
    /// BookAmount and Difference may be null; nothing here derives Difference from the two amounts.
    /// </summary>
    public decimal? BookAmount { get; init; }
    public decimal? Difference { get; init; }
    public string ReconciliationStatus { get; init; }
    public bool IsActive { get; init; }
}
