namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Input filter for report queries.
/// </summary>
public sealed record ReportFilter
{
    /// <summary>
    /// Gets from date.
    /// </summary>
    public DateOnly? FromDate { get; init; }

    /// <summary>
    /// Gets to date.
    /// </summary>
    public DateOnly? ToDate { get; init; }

    /// <summary>
    /// Gets search.
    /// </summary>
    public string? Search { get; init; }

    /// <summary>
    /// Gets page.
    /// </summary>
    public int Page { get; init; } = 1;

    /// <summary>
    /// Gets page size.
    /// </summary>
    public int PageSize { get; init; } = 20;
}
