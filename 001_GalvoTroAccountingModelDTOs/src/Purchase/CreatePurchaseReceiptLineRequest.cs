namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Request payload for creating a purchase receipt line.
/// </summary>
public sealed record CreatePurchaseReceiptLineRequest
{
    /// <summary>
    /// Optional purchase order line identifier.
    /// </summary>
    public int? PurchaseOrderLineId { get; init; }

    /// <summary>
    /// Product identifier.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Optional UOM identifier.
    /// </summary>
    public int? UomId { get; init; }

    /// <summary>
    /// Optional warehouse identifier.
    /// </summary>
    public int? WarehouseId { get; init; }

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
    /// Optional line remarks.
    /// </summary>
    public string? Remarks { get; init; }

    /// <summary>
    /// Indicates whether the line is active.
    /// </summary>
    public bool IsActive { get; init; }
}
