namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// One line of the profit-change bridge between the current window and
/// the immediately-prior equal-length window.
///
/// <para>
/// <see cref="Kind"/> distinguishes the three line flavours the
/// service emits: <c>"product"</c> rows are individual SKUs,
/// <c>"category"</c> and <c>"supplier"</c> are dimension groups. The
/// waterfall chart on the FE filters by Kind so KPI cards can show
/// top-level totals separately from drill-down rows.
/// </para>
///
/// <para>
/// The four effect components (Volume / ListPrice / Discount / Cost) are
/// the canonical P&amp;L quantum-style decomposition. They sum to
/// <see cref="Change"/> within ±$1 (rounding only).
/// </para>
/// </summary>
public sealed record ProfitBridgeRow
{
    public int? Id { get; init; }
    public string? Name { get; init; }

    /// <summary>"product" | "category" | "supplier".</summary>
    public string? Kind { get; init; }

    /// <summary>
    /// Example: PriorProfit 200 and CurrentProfit 250 give Change 50 and ChangePct 0.25, a fraction
    /// rather than 25.
    /// </summary>
    public decimal PriorProfit { get; init; }
    public decimal CurrentProfit { get; init; }

    /// <summary>
    /// <c>CurrentProfit − PriorProfit</c>. The waterfall reads cumulative
    /// Change across rows (sorted by abs(Change) desc) to draw the
    /// +/- bridge.
    /// </summary>
    public decimal Change { get; init; }

    /// <summary>
    /// Relative swing: <c>(Current − Prior) / Prior</c>. NaN/Infinity
    /// collapsed to <see langword="0"/> when Prior is zero so Recharts
    /// can plot the row without crashing.
    /// </summary>
    public decimal ChangePct { get; init; }

    // ----- Profit decomposition (sums to Change) -----
    public decimal VolumeEffect { get; init; }
    /// <summary>
    /// Example split of a Change of 50: VolumeEffect 30, ListPriceEffect 15, DiscountEffect −5,
    /// CostEffect 10. NewLostEffect is not one of the four terms that sum to Change.
    /// </summary>
    public decimal ListPriceEffect { get; init; }
    public decimal DiscountEffect { get; init; }
    public decimal CostEffect { get; init; }

    /// <summary>
    /// Profit lost on items that sold before but did NOT sell in the new
    /// window. The waterfall surfaces this as a separate "lost" bar so
    /// it reads as risk, not noise inside the cost bucket.
    /// </summary>
    public decimal NewLostEffect { get; init; }
}
