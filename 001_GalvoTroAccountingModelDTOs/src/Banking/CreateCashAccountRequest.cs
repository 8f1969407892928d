namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Request body for creating a new cash account.
/// </summary>
public sealed record CreateCashAccountRequest
{
    public int LedgerAccountId { get; init; }

    public string CashAccountName { get; init; }

    /// <summary>Nullable.</summary>
    public int? BranchId { get; init; }

    /// <summary>
    /// Defaults to true, so a body that omits IsActive creates an active account.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
