/*
 * One reconciliation entry as returned to clients: a statement line's date, reference and amount
 * set beside a book amount and their Difference, with a status string.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record BankReconciliationEntryResponse
{
    public int Id { get; init; }
    public int BankAccountId { get; init; }
    public string? BankName { get; init; }
    public long? BankTransactionId { get; init; }
    public DateOnly StatementDate { get; init; }
    public string StatementRefNo { get; init; } = string.Empty;
    public decimal StatementAmount { get; init; }
    /// <summary>
    /// BookAmount and Difference are both nullable, so an entry can be returned without either.
    /// </summary>
    public decimal? BookAmount { get; init; }
    public decimal? Difference { get; init; }
    public string ReconciliationStatus { get; init; } = string.Empty;
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}
