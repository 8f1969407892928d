/*
 * One sales register row: a document, its customer and GSTIN, the taxable amount, each GST
 * component, total tax and grand total. Nothing here ties the totals to their parts; they arrive
 * as set.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record SalesRegisterReportItem
{
    public int Id { get; init; }
    public string DocumentType { get; init; } = string.Empty;
    public string DocumentNo { get; init; } = string.Empty;
    public DateOnly DocumentDate { get; init; }
    public string CustomerName { get; init; } = string.Empty;
    public string? CustomerGstin { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal GrandTotal { get; init; }
}
