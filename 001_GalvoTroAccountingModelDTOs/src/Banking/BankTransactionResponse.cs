/*
 * Immutable record that returns a stored bank transaction, adding Id, CompanyId, BankName,
 * ReconciledOn and RowVersion, which the create request lacks.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record BankTransactionResponse
{
    public long Id { get; init; }
    public int CompanyId { get; init; }
    public int BankAccountId { get; init; }
    /// <summary>
    /// The default! initializer only silences the nullable warning, so an unset BankName is still
    /// null at runtime.
    /// </summary>
    public string BankName { get; init; } = default!;
    public DateOnly TransactionDate { get; init; }
    public string TransactionType { get; init; } = default!;
    public decimal Amount { get; init; }
    public decimal? RunningBalance { get; init; }
    public string? ReferenceDocumentType { get; init; }
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public string? Description { get; init; }
    public bool IsReconciled { get; init; }
    public DateTime? ReconciledOn { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Returned here so a client can send it back in UpdateBankTransactionRequest.RowVersion.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
