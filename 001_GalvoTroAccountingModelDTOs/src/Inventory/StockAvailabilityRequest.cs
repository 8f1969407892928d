/*
 * Names a product, a warehouse and a required quantity for a stock availability check.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record StockAvailabilityRequest
{
    public int ProductId { get; init; }

    public int WarehouseId { get; init; }

    public decimal RequiredQuantity { get; init; }
}
