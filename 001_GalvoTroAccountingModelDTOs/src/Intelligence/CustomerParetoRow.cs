namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

// ---------- Customer (Pareto) ----------
// Ranking de clientes: participación, acumulado y clase.

/// <summary>Fila Pareto de cliente.</summary>
public sealed record CustomerParetoRow
{
    public int Rank { get; init; }
    /// <summary>
    /// Non-nullable, unlike ProfitabilityRow.Id, so each Pareto row always carries an int customer
    /// key.
    /// </summary>
    public int CustomerId { get; init; }
    public string Customer { get; init; }
    public int Invoices { get; init; }
    public decimal Revenue { get; init; }
    public decimal GrossProfit { get; init; }
    public decimal MarginPct { get; init; }
    public decimal SharePct { get; init; }
    public decimal CumulativePct { get; init; }
    public string Class { get; init; }
}
