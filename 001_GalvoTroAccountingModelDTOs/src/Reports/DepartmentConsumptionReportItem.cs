/*
 * Immutable row of issue count and total amount for one cost center, whose id may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record DepartmentConsumptionReportItem
{
    public int? CostCenterId { get; init; }

    public string CostCenterName { get; init; }

    public int IssueCount { get; init; }

    public decimal TotalAmount { get; init; }
}
