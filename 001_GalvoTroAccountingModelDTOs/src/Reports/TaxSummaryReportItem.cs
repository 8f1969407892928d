/*
 * Immutable record summarizing output and input tax, with their taxable amounts, for one reporting
 * period.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record TaxSummaryReportItem
{
    /// <summary>
    /// Empty by default, not null; null can still be assigned explicitly.
    /// </summary>
    public string? Period { get; init; } = string.Empty;

    public decimal OutputTaxableAmount { get; init; }
    public decimal OutputTaxAmount { get; init; }

    public decimal InputTaxableAmount { get; init; }
    public decimal InputTaxAmount { get; init; }

    public decimal NetTaxPayable { get; init; }
}
