/*
 * Defines three immutable row types for inventory analysis results: a ranked revenue and
 * variability classification row, a reorder suggestion row and a stock turnover row. Each is a
 * sealed record with init-only properties, so values are set once in an object initializer and
 * records compare by value; no computation happens here.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// String properties such as Product, Abc, Xyz, Combined and Policy have no initializer, so they
/// stay null when an object initializer leaves them out.
/// </summary>
public sealed record AbcXyzRow
{
    public int Rank { get; init; }
    public int ProductId { get; init; }
    public string Product { get; init; }
    public decimal Revenue { get; init; }
    public decimal SharePct { get; init; }
    public decimal CumulativePct { get; init; }
    public string Abc { get; init; }
    public int ActiveMonths { get; init; }
    public decimal AvgMonthlyQty { get; init; }
    public decimal Variability { get; init; }
    public string Xyz { get; init; }
    public string Combined { get; init; }
    public string Policy { get; init; }
}

public sealed record ReorderRow
{
    public int ProductId { get; init; }
    public string Product { get; init; }
    public string Category { get; init; }
    public decimal OnHand { get; init; }
    public decimal OnOrder { get; init; }
    public decimal DailyDemand { get; init; }
    public decimal LeadTimeDays { get; init; }
    public decimal SafetyStock { get; init; }
    public decimal ReorderPoint { get; init; }
    /// <summary>
    /// Nullable, unlike the other numeric fields in this record, so a row can carry no
    /// days-of-cover value at all.
    /// </summary>
    public decimal? DaysOfCover { get; init; }
    public decimal SuggestedQty { get; init; }
    public decimal AvgCost { get; init; }
    public decimal EstimatedCost { get; init; }
    public string Status { get; init; }
}

public sealed record InventoryTurnoverRow
{
    /// <summary>
    /// Nullable, so a turnover row may have no identifier.
    /// </summary>
    public int? Id { get; init; }
    public string Name { get; init; }
    public decimal OpeningValue { get; init; }
    public decimal ClosingValue { get; init; }
    public decimal AvgInventory { get; init; }
    public decimal Cogs { get; init; }
    public decimal GrossProfit { get; init; }
    public decimal Turns { get; init; }
    public decimal AnnualisedTurns { get; init; }
    public decimal DaysOfInventory { get; init; }
    public decimal Gmroi { get; init; }
    public string Class { get; init; }
}
