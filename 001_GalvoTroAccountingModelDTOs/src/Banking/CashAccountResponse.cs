namespace GalvoTro.Accounting.Model.DTOs.Banking;

/// <summary>
/// Full cash account detail returned by create / read / update.
/// </summary>
public sealed record CashAccountResponse
{
    public int Id { get; init; }

    public int LedgerAccountId { get; init; }

    public string LedgerAccountName { get; init; }

    public string CashAccountName { get; init; }

    /// <summary>Nullable.</summary>
    public int? BranchId { get; init; }

    /// <summary>Nullable.</summary>
    public string? BranchName { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Clients send this RowVersion back in UpdateCashAccountRequest so updates can be checked
    /// against concurrent changes.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
