/*
 * Immutable input shape for updating a bank reconciliation entry; it adds Remarks and RowVersion
 * and sets no defaults.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record UpdateBankReconciliationEntryRequest
{
    public int BankAccountId { get; init; }
    public long? BankTransactionId { get; init; }
    public DateOnly StatementDate { get; init; }
    public string StatementRefNo { get; init; }
    public decimal StatementAmount { get; init; }
    public decimal? BookAmount { get; init; }
    public decimal? Difference { get; init; }
    public string ReconciliationStatus { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// With no initializer, omitting this yields false, unlike the create request's true.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// Row-version bytes sent with the update; null if the caller omits them.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
