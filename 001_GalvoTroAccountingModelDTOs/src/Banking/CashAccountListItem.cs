namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Compact item for the cash account list tab.
/// </summary>
public sealed record CashAccountListItem
{
    public int Id { get; init; }

    public string CashAccountName { get; init; }

    /// <summary>
    /// Carries names only, without ledger or branch ids; those come with CashAccountResponse.
    /// </summary>
    public string LedgerAccountName { get; init; }

    /// <summary>Nullable.</summary>
    public string? BranchName { get; init; }

    public bool IsActive { get; init; }
}
