/*
 * Carries stock valuation snapshots between the API and its clients, using one record for reads,
 * one for create and one for update. Each snapshot is a product's quantity and total value in one
 * warehouse on one date. The read record adds Id, the product, warehouse and year names, and
 * RowVersion. Create carries neither Id nor RowVersion, while update sends RowVersion back.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record StockValuationSnapshotResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public int? FinancialYearId { get; init; }
    public string? FinancialYearName { get; init; }
    public DateOnly SnapshotDate { get; init; }
    public decimal Quantity { get; init; }
    public decimal TotalValue { get; init; }
    public string? ValuationMethod { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateStockValuationSnapshotRequest
{
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public int? FinancialYearId { get; init; }
    public DateOnly SnapshotDate { get; init; }
    public decimal Quantity { get; init; }
    public decimal TotalValue { get; init; }
    public string? ValuationMethod { get; init; }
    /// <summary>
    /// Defaults to true, so a create request that leaves it out makes an active snapshot.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateStockValuationSnapshotRequest
{
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public int? FinancialYearId { get; init; }
    public DateOnly SnapshotDate { get; init; }
    public decimal Quantity { get; init; }
    public decimal TotalValue { get; init; }
    public string? ValuationMethod { get; init; }
    /// <summary>
    /// Unlike create, there is no default here, so an update that leaves it out sends false.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
