/*
 * A bank account's list row, with bank name and account number declared non-nullable and the
 * linked ledger shown only by name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record BankAccountListItem
{
    public int Id { get; init; }
    public string BankName { get; init; } = null!;
    public string AccountNumber { get; init; } = null!;
    public string? AccountHolderName { get; init; }
    public string? Ifsccode { get; init; }
    public string? BranchName { get; init; }
    public string? AccountType { get; init; }
    public string? LedgerAccountName { get; init; }
    public bool IsActive { get; init; }
}
