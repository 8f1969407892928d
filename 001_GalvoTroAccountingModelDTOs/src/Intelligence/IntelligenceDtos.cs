namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Filter for the Sales Intelligence area. Drives every KPI, trend, driver,
/// price-change analysis and price-list lookup so they always agree.
/// </summary>
public sealed record IntelligenceFilter
{
    /// <summary>Inclusive start of the period (POS OpenedAt local date).</summary>
    public DateOnly? From { get; init; }

    /// <summary>Inclusive end of the period.</summary>
    public DateOnly? To { get; init; }

    /// <summary>
    /// When true, every KPI / insight / driver carries a comparison against
    /// the period of equal length immediately preceding <see cref="From"/>.
    /// </summary>
    public bool CompareToPrevious { get; init; } = true;

    /// <summary>Restrict to a single customer (null = all).</summary>
    public int? CustomerId { get; init; }

    /// <summary>Restrict to a single vendor / supplier (null = all). Matches
    /// both POS supply vendor and the primary purchase invoice vendor.</summary>
    public int? VendorId { get; init; }

    /// <summary>Restrict to a single product (null = all).</summary>
    public int? ProductId { get; init; }

    /// <summary>Restrict to a single product category (null = all).</summary>
    public int? CategoryId { get; init; }

    /// <summary>Restrict to a single brand (null = all).</summary>
    public int? BrandId { get; init; }

    /// <summary>Restrict to a single warehouse (null = all).</summary>
    public int? WarehouseId { get; init; }

    /// <summary>Restrict to a single sales-person / cashier (null = all).</summary>
    public long? SalesPersonUserId { get; init; }

    /// <summary>Grouping used for trend / driver bars: day, week, month.</summary>
    public string? GroupBy { get; init; }

    /// <summary>Hypothetical price change %, e.g. +5 means raise price by 5%.</summary>
    public decimal? PriceChangePct { get; init; }

    /// <summary>Hypothetical discount change, percentage points (+ = add 2 pts).</summary>
    public decimal? DiscountChangePts { get; init; }

    /// <summary>Hypothetical cost-price change %.</summary>
    public decimal? CostChangePct { get; init; }

    /// <summary>Hypothetical quantity sold change %.</summary>
    public decimal? VolumeChangePct { get; init; }

    /// <summary>Price elasticity of demand (sales sensitivity to price).</summary>
    public decimal? Elasticity { get; init; }

    /// <summary>Free-text search (customer, vendor, product, reference).</summary>
    public string? Search { get; init; }

    /// <summary>Sort key name as defined by the UI.</summary>
    public string? SortBy { get; init; }

    /// <summary>True for descending order.</summary>
    public bool SortDescending { get; init; } = true;

    /// <summary>1-based page number.</summary>
    public int Page { get; init; } = 1;

    /// <summary>Default 25.</summary>
    public int PageSize { get; init; } = 25;
}

/// <summary>
/// One KPI card value with its comparison and rendering metadata.
/// </summary>
public sealed record KpiValue
{
    /// <summary>Stable key used by the UI to wire actions.</summary>
    public string Key { get; init; } = null!;

    /// <summary>Display label.</summary>
    public string Label { get; init; } = null!;

    /// <summary>Current value.</summary>
    public decimal Value { get; init; }

    /// <summary>Same metric for the previous equal-length period (null if not requested).</summary>
    public decimal? Previous { get; init; }

    /// <summary>Percent change vs previous (null when <see cref="Previous"/> is null or zero).</summary>
    public decimal? ChangePct { get; init; }

    /// <summary>Format hint for the UI: currency, percent, number, days.</summary>
    public string Format { get; init; } = "currency";

    /// <summary>True when an increase is a positive signal (e.g. gross profit) and false when it's negative (e.g. return rate).</summary>
    public bool HigherIsBetter { get; init; } = true;

    /// <summary>Optional icon name for the card.</summary>
    public string? Icon { get; init; }

    /// <summary>Optional supporting hint shown beneath the value.</summary>
    public string? Hint { get; init; }

    /// <summary>Optional spark-line series (most recent value last).</summary>
    public List<decimal> Spark { get; init; } = new();
}

/// <summary>
/// One point on the performance trend ribbon.
/// </summary>
public sealed record TrendPoint
{
    /// <summary>Bucket label, e.g. "2026-06-15" or "Week 24" or "Jun 2026".</summary>
    public string Label { get; init; } = null!;

    /// <summary>Inclusive start of the bucket.</summary>
    public DateOnly PeriodStart { get; init; }

    /// <summary>Sales revenue net of returns and discounts.</summary>
    public decimal Revenue { get; init; }

    /// <summary>COGS for the same bucket.</summary>
    public decimal Cost { get; init; }

    /// <summary>Gross profit for the bucket (returns included as negative).</summary>
    public decimal GrossProfit => Revenue - Cost;
}
