/*
 * Holds the row shapes of the stock reports. These are live stock with reserved and available
 * quantity and value, reservations against a reference document, and reorder alerts with a
 * shortfall. The others are out-of-stock items with their last movement, and products lacking
 * setup. Every row except the last names a product in a warehouse, and each is a flat record
 * filled elsewhere.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record LiveStockReportItem
{
    public int ProductId { get; init; }
    public string? ProductCode { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public string? UomName { get; init; }
    public decimal CurrentQuantity { get; init; }
    public decimal ReservedQuantity { get; init; }
    /// <summary>
    /// Held separately from CurrentQuantity and ReservedQuantity; the record does not compute one
    /// from the others.
    /// </summary>
    public decimal AvailableQuantity { get; init; }
    public decimal StockValue { get; init; }
}

public sealed record ReservedStockReportItem
{
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public string? ReferenceDocumentType { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public decimal ReservedQuantity { get; init; }
    public DateOnly? ReservedOn { get; init; }
    public DateOnly? ExpiresOn { get; init; }
}

public sealed record StockAlertReportItem
{
    public int ProductId { get; init; }
    public string? ProductCode { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public decimal CurrentQuantity { get; init; }
    public decimal ReorderLevel { get; init; }
    /// <summary>
    /// Nullable, unlike ReorderLevel, so a row can carry a reorder level without a minimum stock
    /// level.
    /// </summary>
    public decimal? MinStockLevel { get; init; }
    public decimal ShortfallQuantity { get; init; }
    public string? AlertType { get; init; }
}

public sealed record OutOfStockReportItem
{
    public int ProductId { get; init; }
    public string? ProductCode { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public decimal CurrentQuantity { get; init; }
    /// <summary>
    /// Null when no movement date is supplied.
    /// </summary>
    public DateOnly? LastMovementDate { get; init; }
}

/// <summary>
/// A product that lacks a setting it needs, such as a price, a tax code or a warehouse.
/// </summary>
public sealed record UnconfiguredProductReportItem
{
    public int ProductId { get; init; }
    public string? ProductCode { get; init; }
    public string? ProductName { get; init; }
    public string? CategoryName { get; init; }
    /// <summary>
    /// There is one flag per missing setting, so a product can have several set at once.
    /// </summary>
    public bool MissingPrice { get; init; }
    public bool MissingTaxCode { get; init; }
    public bool MissingWarehouse { get; init; }
    public bool MissingHsnSac { get; init; }
}
