
/*
 * Immutable records that carry sales-target save requests, singly or as a bulk list, and report
 * results: charts built from labels and named series, and a generic report holding KPIs, charts,
 * insights, a page of typed rows and named totals.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record SaveSalesTargetRequest
{
    public long UserAccountId { get; init; }
    public string SalesPersonName { get; init; }
    public int Year { get; init; }
    public int Month { get; init; }
    public decimal SalesTargetAmount { get; init; }
    public decimal? GrossProfitTarget { get; init; }
    public string? Remarks { get; init; }
}

public sealed record BulkSaveSalesTargetsRequest
{
    /// <summary>
    /// Starts as an empty list, so a bulk request with no items is empty rather than null.
    /// </summary>
    public List<SaveSalesTargetRequest> Items { get; init; } = [];
}

public sealed record ChartSeriesDto
{
    public string Name { get; init; } = "";
    public List<decimal> Values { get; init; } = [];
    public string Kind { get; init; } = "bar";
    public string? Color { get; init; }
}

public sealed record ChartDto
{
    public string Title { get; init; } = "";
    public string? Subtitle { get; init; }
    public List<string> Labels { get; init; } = [];
    public List<ChartSeriesDto> Series { get; init; } = [];
    public bool Currency { get; init; } = true;
}

public sealed record IntelligenceReport<TRow>
{
    public DateOnly From { get; init; }
    public DateOnly To { get; init; }
    public List<KpiValue> Kpis { get; init; } = [];
    public List<ChartDto> Charts { get; init; } = [];
    public List<InsightItem> Insights { get; init; } = [];
    public List<TRow> Rows { get; init; } = [];
    public int TotalCount { get; init; }
    /// <summary>
    /// Paging defaults to the first page of 25 rows; TotalCount is set separately from Rows.
    /// </summary>
    public int Page { get; init; } = 1;
    public int PageSize { get; init; } = 25;
    public Dictionary<string, decimal> Totals { get; init; } = new();
    public string? Note { get; init; }
}
