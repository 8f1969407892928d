/*
 * Immutable record giving the stock level of one product in one warehouse for a stock summary
 * report.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record StockSummaryReportItem
{
    public int ProductId { get; init; }
    public string? ProductName { get; init; }

    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }

    public decimal CurrentQuantity { get; init; }
    public decimal ReservedQuantity { get; init; }
    /// <summary>
    /// Set as given; the record does not derive it from current and reserved quantities.
    /// </summary>
    public decimal AvailableQuantity { get; init; }
}
