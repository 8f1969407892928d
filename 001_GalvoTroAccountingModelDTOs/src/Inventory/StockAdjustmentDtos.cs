/*
 * Response and create body for a stock adjustment of one product in one warehouse. The response
 * adds product and warehouse names and the approval and posting stamps, which the create body
 * doesn't take.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record StockAdjustmentResponse
{
    public int Id { get; init; }
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public string? AdjustmentType { get; init; }
    public decimal Quantity { get; init; }
    /// <summary>
    /// Rate and Amount are both nullable; nothing in these records derives Amount from Quantity and
    /// Rate.
    /// </summary>
    public decimal? Rate { get; init; }
    public decimal? Amount { get; init; }
    public string? Reason { get; init; }
    public string? DocumentStatus { get; init; }
    /// <summary>
    /// Approval and posting times and users appear only in the response.
    /// </summary>
    public DateTime? ApprovedOn { get; init; }
    public string? ApprovedBy { get; init; }
    public DateTime? PostedOn { get; init; }
    public string? PostedBy { get; init; }
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateStockAdjustmentRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public string? AdjustmentType { get; init; }
    public decimal Quantity { get; init; }
    public decimal? Rate { get; init; }
    public decimal? Amount { get; init; }
    public string? Reason { get; init; }
    public string? DocumentStatus { get; init; }
    /// <summary>
    /// A new adjustment is active unless the body says otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
}
