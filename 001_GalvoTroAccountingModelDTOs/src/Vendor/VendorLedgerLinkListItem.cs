namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// Lightweight list item shape for vendor ledger links.
/// </summary>
public sealed record VendorLedgerLinkListItem
{
    /// <summary>
    /// Holds no RowVersion, so an update needs the one from the full response.
    /// </summary>
    public int Id { get; init; }

    public string LedgerAccountName { get; init; } = null!;

    public string LinkType { get; init; } = null!;

    public bool IsDefault { get; init; }

    public bool IsActive { get; init; }
}
