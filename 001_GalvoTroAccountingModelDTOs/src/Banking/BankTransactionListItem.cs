/*
 * Immutable record holding one bank transaction row; init-only properties fix its values at
 * creation, and record equality compares every property.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Compact item for the bank transaction list tab.
/// </summary>
public sealed record BankTransactionListItem
{
    public long Id { get; init; }

    /// <summary>
    /// Owning bank account's key, carried next to its display name in BankName.
    /// </summary>
    public int BankAccountId { get; init; }

    public string BankName { get; init; }

    public DateOnly TransactionDate { get; init; }

    public string TransactionType { get; init; }

    public decimal Amount { get; init; }

    /// <summary>Nullable.</summary>
    public decimal? RunningBalance { get; init; }

    /// <summary>Nullable.</summary>
    public string? ReferenceDocumentNo { get; init; }

    public bool IsReconciled { get; init; }

    public bool IsActive { get; init; }
}
