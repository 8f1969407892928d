/*
 * Immutable input for editing one purchase receipt line, including its row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record UpdatePurchaseReceiptLineRequest
{
    public int? PurchaseOrderLineId { get; init; }
    public int ProductId { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    /// <summary>
    /// No rule here ties accepted plus rejected quantity to received quantity.
    /// </summary>
    public decimal ReceivedQuantity { get; init; }
    public decimal AcceptedQuantity { get; init; }
    public decimal RejectedQuantity { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Has no initializer, so an omitted flag is false.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
