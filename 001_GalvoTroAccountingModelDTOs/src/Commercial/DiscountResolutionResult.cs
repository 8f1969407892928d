/*
 * Immutable outcome of a discount lookup: component list, percentage, optional flat amount and
 * cap, source and matched policy.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record DiscountResolutionResult
{
    /// <summary>
    /// Starts as a new empty list, not null.
    /// </summary>
    public List<DiscountComponent> Components { get; init; } = [];
    public decimal Percentage { get; init; }
    public decimal? FlatAmount { get; init; }
    public string? Source { get; init; } = "None";
    public int? PolicyId { get; init; }
    public string? PolicyName { get; init; }
    public decimal? MaxDiscountPct { get; init; }
}
