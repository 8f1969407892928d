/*
 * Summarises one sales order for listing as a sealed record with init-only properties: number,
 * date, customer, totals and statuses, with DeliveryDate left null when no date is set.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesOrderListItem
{
    public int Id { get; init; }
    public string DocumentNo { get; init; } = null!;
    public DateOnly DocumentDate { get; init; }
    public string CustomerName { get; init; } = null!;
    public decimal GrandTotal { get; init; }
    public string DocumentStatus { get; init; } = null!;
    public string ApprovalStatus { get; init; } = null!;
    public DateOnly? DeliveryDate { get; init; }
    public decimal SubTotal { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public bool IsActive { get; init; }
}
