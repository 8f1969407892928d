namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Response payload for a purchase receipt line.
/// </summary>
public sealed record PurchaseReceiptLineResponse
{
    /// <summary>
    /// Purchase receipt line identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Parent purchase receipt identifier.
    /// </summary>
    public int PurchaseReceiptId { get; init; }

    /// <summary>
    /// Optional purchase order line identifier.
    /// </summary>
    public int? PurchaseOrderLineId { get; init; }

    /// <summary>
    /// Product identifier.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Optional product name.
    /// </summary>
    public string? ProductName { get; init; }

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

    /// <summary>
    /// Optional ordered quantity from purchase order line.
    /// </summary>
    public decimal? OrderedQuantity { get; init; }

    /// <summary>
    /// Concurrency token.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
