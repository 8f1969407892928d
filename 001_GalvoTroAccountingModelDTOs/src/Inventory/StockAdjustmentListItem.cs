namespace GalvoTro.Accounting.Model.DTOs.Inventory;
/// <summary>
/// Represents a summary of a stock adjustment document, including transaction details, product and warehouse information, quantity, and status.
/// </summary>
public sealed record StockAdjustmentListItem
{
    public int Id { get; init; }

    public string? DocumentNo { get; init; }

    /// <summary>
    /// Holds a calendar date only, with no time of day or time zone.
    /// </summary>
    public DateOnly DocumentDate { get; init; }

    public string? ProductName { get; init; }

    public string? WarehouseName { get; init; }

    public string? AdjustmentType { get; init; }

    /// <summary>
    /// Unlike the name fields, Quantity is never null; an unset value reads as 0.
    /// </summary>
    public decimal Quantity { get; init; }

    public string? DocumentStatus { get; init; }

    public bool IsActive { get; init; }
}
