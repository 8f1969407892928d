/*
 * Immutable row summarizing one product's total quantity, total amount and issue count.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record ItemUsageReportItem
{
    public int ProductId { get; init; }

    public string ProductName { get; init; }

    public string ProductCode { get; init; }

    /// <summary>
    /// Decimal, so fractional quantities are kept.
    /// </summary>
    public decimal TotalQuantity { get; init; }

    public decimal TotalAmount { get; init; }

    public int IssueCount { get; init; }
}
