namespace GalvoTro.Accounting.Model.DTOs.Inventory;
/// <summary>
/// Represents a request object used to update an existing inventory stock adjustment including quantity, pricing, warehouse, approval, and posting metadata.
/// </summary>
public sealed record UpdateStockAdjustmentRequest
{
    public int? BranchId { get; init; }

    public int? FinancialYearId { get; init; }

    public string? DocumentNo { get; init; }

    public DateOnly DocumentDate { get; init; }

    public int ProductId { get; init; }

    public int WarehouseId { get; init; }

    public string? AdjustmentType { get; init; }

    /// <summary>
    /// Quantity is never null; an unset value reads as 0.
    /// </summary>
    public decimal Quantity { get; init; }

    public decimal? Rate { get; init; }

    public decimal? Amount { get; init; }

    public string? Reason { get; init; }

    public string? DocumentStatus { get; init; }

    public DateTime? ApprovedOn { get; init; }

    public string? ApprovedBy { get; init; }

    public DateTime? PostedOn { get; init; }

    public string? PostedBy { get; init; }

    /// <summary>
    /// Not nullable: a request that never sets it holds false, the bool default.
    /// </summary>
    public bool IsActive { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Nullable, so a request may carry no version bytes; this record itself performs no
    /// concurrency check.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
