namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// One row of the cohort retention grid: customers acquired in a
/// <c>CohortStart</c> month, with retention expressed as a fraction of
/// the cohort size still active <c>n</c> months later.
///
/// <para>
/// M0..M11 are decimals on <c>0..1</c> scale (e.g. M1 = 0.45 means 45%
/// of the cohort placed an order in month 1). Null when the cohort is
/// younger than that month offset so the heatmap cell renders empty
/// rather than 0% (a customer with no month-N data is not lost — we just
/// can't see them yet).
/// </para>
///
/// <para>
/// <see cref="AvgRetention"/> is the arithmetic mean of the populated
/// M-columns; it powers the "stickiness" KPI tile.
/// </para>
/// </summary>
public sealed record CohortRow
{
    /// <summary>"yyyy-MM" — the cohort label rendered on the FE y-axis.</summary>
    public string? Cohort { get; init; }

    public DateOnly CohortStart { get; init; }
    public int Customers { get; init; }
    /// <summary>
    /// With only M0 = 0.8 and M1 = 0.4 set, this is 0.6. Null months are skipped, not counted as
    /// zero.
    /// </summary>
    public decimal AvgRetention { get; init; }

    /// <summary>
    /// Each value is the number of customers ordering in that month divided by Customers: 90 of 200
    /// gives 0.45.
    /// </summary>
    public decimal? M0 { get; init; }
    public decimal? M1 { get; init; }
    public decimal? M2 { get; init; }
    public decimal? M3 { get; init; }
    public decimal? M4 { get; init; }
    public decimal? M5 { get; init; }
    public decimal? M6 { get; init; }
    public decimal? M7 { get; init; }
    public decimal? M8 { get; init; }
    public decimal? M9 { get; init; }
    public decimal? M10 { get; init; }
    public decimal? M11 { get; init; }
}
