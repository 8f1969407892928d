namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Projection for purchase receipt line list display.
/// </summary>
public sealed record PurchaseReceiptLineListItem
{
    /// <summary>
    /// Purchase receipt line identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Product name.
    /// </summary>
    public string? ProductName { get; init; }

    /// <summary>
    /// Received quantity.
    /// </summary>
    public decimal ReceivedQuantity { get; init; }

    /// <summary>
    /// Accepted quantity.
    /// </summary>
    public decimal AcceptedQuantity { get; init; }

    /// <summary>
    /// Rejected quantity.
    /// </summary>
    public decimal RejectedQuantity { get; init; }

    /// <summary>
    /// Indicates whether the line is active.
    /// </summary>
    public bool IsActive { get; init; }
}
