/*
 * Immutable record for one stock transaction row, with its product, warehouse, reference document,
 * quantity, rate and amount.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record StockMovementReportItem
{
    public long Id { get; init; }
    public DateTime TransactionDate { get; init; }
    /// <summary>
    /// Defaults to empty rather than null, though callers may still set null.
    /// </summary>
    public string? TransactionType { get; init; } = string.Empty;

    public string? ProductName { get; init; }
    public string? WarehouseName { get; init; }
    public string? ReferenceDocumentNo { get; init; }

    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal Amount { get; init; }
}
