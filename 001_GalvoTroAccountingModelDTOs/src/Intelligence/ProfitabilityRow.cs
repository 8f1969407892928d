namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

// ---------- Profitability ----------
// Valoración: ventas, devoluciones, coste, margen, descuento medio y participación en el beneficio.

/// <summary>Fila de valoración + detalle.</summary>
public sealed record ProfitabilityRow
{
    /// <summary>
    /// Nullable, unlike every other numeric field here, so a row may carry no Id. Code that keys or
    /// joins rows by Id must handle null.
    /// </summary>
    public int? Id { get; init; }
    public string Name { get; init; }
    public string Detail { get; init; }
    public decimal Quantity { get; init; }
    public decimal Revenue { get; init; }
    public decimal Returns { get; init; }
    public decimal NetRevenue { get; init; }
    public decimal Cost { get; init; }
    public decimal GrossProfit { get; init; }
    public decimal MarginPct { get; init; }
    public decimal DiscountPct { get; init; }
    public decimal ProfitSharePct { get; init; }
    public string Flag { get; init; }
}
