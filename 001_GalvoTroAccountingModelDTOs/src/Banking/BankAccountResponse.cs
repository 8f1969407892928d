/*
 * Immutable, init-only record describing a stored bank account: its bank details, the linked
 * ledger account's id and name, an active flag, a row-version byte array, and an optional opening
 * balance with its date.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record BankAccountResponse
{
    public int Id { get; init; }

    public int LedgerAccountId { get; init; }

    public string LedgerAccountName { get; init; } = null!;

    public string BankName { get; init; } = null!;

    public string AccountNumber { get; init; } = null!;

    public string? AccountHolderName { get; init; }

    public string? Ifsccode { get; init; }

    public string? BranchName { get; init; }

    public string? AccountType { get; init; }

    public string? SwiftCode { get; init; }

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;

    /// <summary>Opening-balance JE amount. <c>null</c> = not yet set.</summary>
    public decimal? OpeningBalance { get; init; }

    /// <summary>
    /// Nullable like OpeningBalance, so both can be absent when no opening balance is set.
    /// </summary>
    public DateOnly? OpeningBalanceDate { get; init; }
}
