/*
 * Immutable report row holding one product's quantities in one warehouse.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record ConsumableStockReportItem
{
    public int ProductId { get; init; }

    public string ProductName { get; init; }

    public string ProductCode { get; init; }

    public string ItemNature { get; init; }

    public int WarehouseId { get; init; }

    public string WarehouseName { get; init; }

    public decimal CurrentQuantity { get; init; }

    /// <summary>
    /// Nullable, unlike CurrentQuantity, so a row may omit the available quantity or reorder level.
    /// </summary>
    public decimal? AvailableQuantity { get; init; }

    public decimal? ReorderLevel { get; init; }
}
