/*
 * Immutable record carrying one product's stock, demand and stockout figures, compared by value
 * and fixed once initialized.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record StockoutRiskRow
{
    public int ProductId { get; init; }
    public string Product { get; init; }
    public decimal OnHand { get; init; }
    public decimal OnOrder { get; init; }
    public decimal DailyDemand { get; init; }
    /// <summary>
    /// Nullable like StockoutDate, so either can be absent.
    /// </summary>
    public decimal? DaysOfCover { get; init; }
    public decimal LeadTimeDays { get; init; }
    public DateOnly? StockoutDate { get; init; }
    public decimal ShortfallDays { get; init; }
    public decimal RevenueAtRisk { get; init; }
    public string Severity { get; init; }
}
