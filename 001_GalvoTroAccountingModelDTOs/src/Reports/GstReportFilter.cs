/*
 * Immutable from and to date pair for filtering a GST report, with no time of day.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record GstReportFilter
{
    public DateOnly FromDate { get; init; }

    public DateOnly ToDate { get; init; }
}
