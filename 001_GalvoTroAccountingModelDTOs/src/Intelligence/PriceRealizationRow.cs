/*
 * Carries one item's list-versus-realized price figures as an immutable record filled through
 * object initializers.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>List-vs-realized price, per item.</summary>
public sealed record PriceRealizationRow
{
    /// <summary>
    /// Id, ListPrice, MinPrice and RealizationPct are nullable and may be left unset, while the
    /// other figures default to zero.
    /// </summary>
    public int? Id { get; init; }
    public string Name { get; init; } = null!;
    public decimal Quantity { get; init; }
    public decimal? ListPrice { get; init; }
    public decimal? MinPrice { get; init; }
    public decimal AvgBilledRate { get; init; }
    public decimal AvgNetRate { get; init; }
    public decimal? RealizationPct { get; init; }
    public decimal ListValue { get; init; }
    public decimal NetRevenue { get; init; }
    public decimal Leakage { get; init; }
    public int LinesBelowMin { get; init; }
}
