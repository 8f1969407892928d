namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// Payload used to update an existing vendor ledger link.
/// </summary>
public sealed record UpdateVendorLedgerLinkRequest
{
    public int LedgerAccountId { get; init; }

    public string LinkType { get; init; } = null!;

    public bool IsDefault { get; init; }

    /// <summary>
    /// Unlike the create payload, an IsActive omitted here deserializes as false.
    /// </summary>
    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;
}
