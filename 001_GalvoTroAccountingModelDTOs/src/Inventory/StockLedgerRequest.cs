/*
 * Selects one product's stock ledger, optionally narrowed by warehouse and date range, and returns
 * it one page at a time.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record StockLedgerRequest
{
    public int ProductId { get; init; }
    public int? WarehouseId { get; init; }
    public DateOnly? FromDate { get; init; }
    public DateOnly? ToDate { get; init; }
    /// <summary>
    /// If a caller leaves them unset, Page is 1 and PageSize is 50.
    /// </summary>
    public int Page { get; init; } = 1;
    public int PageSize { get; init; } = 50;
}
