namespace GalvoTro.Accounting.Model.DTOs.Inventory;
/// <summary>
/// Represents the stock balance information for a specific product, warehouse, and stock location, including quantities, availability, and status.
/// </summary>
/// <remarks>Use this response to retrieve current, reserved, and available stock quantities for inventory management and reporting. The object includes identifiers for related entities, timestamps for concurrency, and status information such as whether the stock record is active. The RowVersion property may be used for optimistic concurrency control scenarios.</remarks>
public sealed record StockBalanceResponse
{
    public int Id { get; init; }

    public int ProductId { get; init; }

    public string? ProductName { get; init; }

    public int WarehouseId { get; init; }

    public string? WarehouseName { get; init; }

    /// <summary>
    /// Optional: a null id means the balance is given without a stock location.
    /// </summary>
    public int? StockLocationId { get; init; }

    public string? StockLocationName { get; init; }

    public decimal CurrentQuantity { get; init; }

    public decimal ReservedQuantity { get; init; }

    /// <summary>
    /// Nullable, unlike the current and reserved quantities, so it can stay null; this record does
    /// not compute it from them.
    /// </summary>
    public decimal? AvailableQuantity { get; init; }

    public DateTime LastUpdatedOn { get; init; }

    public bool IsActive { get; init; }

    public byte[]? RowVersion { get; init; }
}
