namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// Payload used to assign a ledger account to a vendor.
/// </summary>
public sealed record CreateVendorLedgerLinkRequest
{
    public int LedgerAccountId { get; init; }

    public string? LinkType { get; init; }

    public bool IsDefault { get; init; }

    /// <summary>
    /// Defaults to true, so a payload that omits IsActive creates an active link.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
