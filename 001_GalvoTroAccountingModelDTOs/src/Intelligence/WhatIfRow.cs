/*
 * Holds one what-if comparison row: baseline quantity, revenue, profit and margin beside the same
 * scenario figures, plus delta values, all set only through initialisers or with-expressions.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record WhatIfRow
{
    /// <summary>
    /// Nullable, so a row may carry no identifier.
    /// </summary>
    public int? Id { get; init; }
    public string Name { get; init; }
    public decimal BaselineQty { get; init; }
    public decimal BaselineRevenue { get; init; }
    public decimal BaselineProfit { get; init; }
    public decimal BaselineMarginPct { get; init; }
    public decimal ScenarioQty { get; init; }
    public decimal ScenarioRevenue { get; init; }
    public decimal ScenarioProfit { get; init; }
    public decimal ScenarioMarginPct { get; init; }
    public decimal RevenueDelta { get; init; }
    public decimal ProfitDelta { get; init; }
    public decimal ProfitDeltaPct { get; init; }
}
