namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Request body for updating a cash account.
/// Includes RowVersion for concurrency.
/// </summary>
public sealed record UpdateCashAccountRequest
{
    public int LedgerAccountId { get; init; }

    public string CashAccountName { get; init; }

    /// <summary>Nullable.</summary>
    public int? BranchId { get; init; }

    /// <summary>
    /// Unlike create, there is no default here, so a body that omits IsActive sends false.
    /// </summary>
    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; }
}
