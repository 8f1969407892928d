/*
 * Init-only record with the fields for creating a bank transaction; it carries no Id, CompanyId or
 * RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record CreateBankTransactionRequest
{
    public int BankAccountId { get; init; }
    public DateOnly TransactionDate { get; init; }
    public string TransactionType { get; init; } = default!;
    public decimal Amount { get; init; }
    public decimal? RunningBalance { get; init; }
    public string? ReferenceDocumentType { get; init; }
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public string? Description { get; init; }
    public bool IsReconciled { get; init; }
    /// <summary>
    /// Defaults to true, so a request that omits IsActive creates an active transaction.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
