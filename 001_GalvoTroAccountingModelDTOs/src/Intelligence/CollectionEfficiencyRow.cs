/*
 * Immutable record carrying one party's billing and collection figures, with value-based equality
 * and properties fixed once initialized.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record CollectionEfficiencyRow
{
    public int? Id { get; init; }
    public string Name { get; init; }
    public int Invoices { get; init; }
    public decimal Billed { get; init; }
    public decimal Collected { get; init; }
    public decimal Outstanding { get; init; }
    public decimal Overdue { get; init; }
    public decimal CollectionPct { get; init; }
    public decimal AvgDaysToPay { get; init; }
    /// <summary>
    /// Nullable, unlike the other numeric fields, so a row can leave it out.
    /// </summary>
    public decimal? CreditDays { get; init; }
    public decimal OnTimePct { get; init; }
    public string Rating { get; init; }
}
