namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>A ranked row (customer, product, or inventory lens) with KPI value and share%.</summary>
public sealed record RankedItem {
    public int? Id { get; init; }
    public string? Name { get; init; }
    public decimal Value { get; init; }
    public decimal? Value2 { get; init; }
    public decimal SharePct { get; init; }
}

/// <summary>A short text-based insight for the dashboard, with severity for color.</summary>
public sealed record InsightItem {
    /// <summary>good / info / warn / risk / bad</summary>
    public string Severity { get; init; } = "info";
    /// <summary>
    /// null! only silences the compiler; nothing at runtime makes initializers set Title and
    /// Detail.
    /// </summary>
    public string Title { get; init; } = null!;
    public string Detail { get; init; } = null!;
    public string? Href { get; init; }
}

/// <summary>Front-end-friendly target snapshot: targets vs actuals with projection.</summary>
public sealed record TargetProgress {
    public int Year { get; init; }
    public int Month { get; init; }
    public decimal Target { get; init; }
    public decimal Actual { get; init; }
    public decimal AchievedPct { get; init; }
    /// <summary>
    /// Nullable while ProfitActual is not, so a month can carry no profit target while actual
    /// profit is always a number.
    /// </summary>
    public decimal? ProfitTarget { get; init; }
    public decimal ProfitActual { get; init; }
    public decimal Projected { get; init; }
}

/// <summary>Everything the executive landing page needs for a date range, in one payload -
/// assembled server-side so the UI does no heavy computation.</summary>
public sealed record ExecutiveDashboardResponse {
    public DateOnly From { get; init; }
    public DateOnly To { get; init; }
    public DateOnly? PreviousFrom { get; init; }
    public DateOnly? PreviousTo { get; init; }
    /// <summary>
    /// Lists start empty, so an unset section stays an empty list rather than null.
    /// </summary>
    public List<KpiValue> Kpis { get; init; } = [];
    public List<TrendPoint> Trend { get; init; } = [];
    public List<RankedItem> TopCustomers { get; init; } = [];
    public List<RankedItem> TopProducts { get; init; } = [];
    public List<RankedItem> TopProductsByProfit { get; init; } = [];
    public TargetProgress? Target { get; init; }
    public List<InsightItem> Insights { get; init; } = [];
}
