/*
 * Plain request and result records for bank statement work: reviewing a statement line, mapping a
 * statement to a bank account, reading a statement with an optional password, manually matching a
 * line to a bank transaction, and listing unreconciled transactions. They only carry data, and
 * their init-only properties fix each value once an instance is built.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record ReviewBankStatementLineRequest
{
    /// <summary>
    /// When not set, this defaults to an empty string rather than null.
    /// </summary>
    public string PostingType { get; init; } = string.Empty;
    public bool Approve { get; init; }
    public string? PartyType { get; init; }
    public int? PartyId { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? DocumentType { get; init; }
    public int? DocumentId { get; init; }
    public int? DestinationCashBankAccountId { get; init; }
}

public sealed record MapStatementBankAccountRequest
{
    public int BankAccountId { get; init; }
    public bool Confirm { get; init; }
}

public sealed record ReadBankStatementRequest
{
    public string? Password { get; init; }
}

public sealed record ManualMatchStatementLineRequest
{
    /// <summary>
    /// This is a long, the same type as the Id of UnreconciledBankTransactionItem.
    /// </summary>
    public long BankTransactionId { get; init; }
}

public sealed record UnreconciledBankTransactionItem
{
    public long Id { get; init; }
    public int BankAccountId { get; init; }
    public DateOnly TransactionDate { get; init; }
    public string TransactionType { get; init; }
    public decimal Amount { get; init; }
    public string? ReferenceDocumentType { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public string? Description { get; init; }
}
