/*
 * Immutable record returning one vendor-to-ledger-account link, with both the account Id and its
 * display name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// API response shape for vendor ledger links.
/// </summary>
public sealed record VendorLedgerLinkResponse
{
    public int Id { get; init; }

    public int VendorId { get; init; }

    public int LedgerAccountId { get; init; }

    public string LedgerAccountName { get; init; } = null!;

    public string LinkType { get; init; } = null!;

    public bool IsDefault { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Carries the same bytes that UpdateVendorLedgerLinkRequest sends back in its RowVersion
    /// field.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
