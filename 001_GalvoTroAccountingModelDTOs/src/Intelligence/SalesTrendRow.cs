namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

// ---------- Sales analysis ----------
// Tendencia de ventas por periodo: ingresos, devoluciones, beneficio, margen %,
// ticket medio y crecimiento.

/// <summary>Fila de tendencia por periodo.</summary>
public sealed record SalesTrendRow
{
    public string Period { get; init; }
    public DateOnly PeriodStart { get; init; }
    public int Invoices { get; init; }
    public decimal Revenue { get; init; }
    public decimal Returns { get; init; }
    public decimal NetRevenue { get; init; }
    public decimal GrossProfit { get; init; }
    public decimal MarginPct { get; init; }
    public decimal AvgInvoice { get; init; }
    public decimal GrowthPct { get; init; }
    /// <summary>
    /// Nullable, while Revenue and GrowthPct are not, so a missing prior-year figure stays distinct
    /// from a zero one. Check HasValue before using this or YoYPct.
    /// </summary>
    public decimal? LastYearRevenue { get; init; }
    public decimal? YoYPct { get; init; }
    public decimal SeasonalityIndex { get; init; }
}
