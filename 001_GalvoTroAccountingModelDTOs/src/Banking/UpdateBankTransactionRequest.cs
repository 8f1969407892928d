/*
 * Init-only record for updating a bank transaction; unlike the create request, it carries
 * RowVersion and gives IsActive no default.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record UpdateBankTransactionRequest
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
    /// Has no default, so an omitted IsActive arrives as false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// Matches BankTransactionResponse.RowVersion; default! does not supply a value, so an omitted
    /// one stays null.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
