/*
 * Holds one item's product-mix figures as an immutable record; all properties are init-only, so
 * they are set once in an object initializer, and rows compare by value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// One item's product-mix profile across the period.
/// </summary>
public sealed record ProductMixRow
{
    /// <summary>
    /// Nullable, so a row can exist without an item id.
    /// </summary>
    public int? Id { get; init; }
    public string Name { get; init; }

    public decimal Quantity { get; init; }
    public decimal Revenue { get; init; }
    public decimal SharePct { get; init; }

    public decimal GrossProfit { get; init; }
    public decimal MarginPct { get; init; }

    public decimal PreviousRevenue { get; init; }
    public decimal GrowthPct { get; init; }

    /// <summary>A/B/C class.</summary>
    public string AbcClass { get; init; }

    /// <summary>Product role.</summary>
    public string Role { get; init; }
}
