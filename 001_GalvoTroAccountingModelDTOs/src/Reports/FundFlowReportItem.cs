/*
 * One fund flow report row grouped by Category, with inflow, outflow and a separate NetFlow
 * amount.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record FundFlowReportItem
{
    public string Category { get; init; } = string.Empty;
    public string Particulars { get; init; } = string.Empty;
    public decimal Inflow { get; init; }
    public decimal Outflow { get; init; }
    public decimal NetFlow { get; init; }
}
