/*
 * Immutable record carrying one product's till data outward: identity and lookup codes, optional
 * price bounds, tax and stock figures, and its sale options.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>Out — a tappable till tile.</summary>
public sealed record PosProductDto
{
    public int Id { get; init; }
    public string Code { get; init; } = "";
    public string Name { get; init; } = "";
    public string? Barcode { get; init; }
    public string? Sku { get; init; }
    public int? CategoryId { get; init; }
    public decimal? Rate { get; init; }
    public decimal? Mrp { get; init; }
    public decimal? MinRate { get; init; }
    public decimal TaxPercent { get; init; }
    public decimal? MaxDiscountPct { get; init; }
    public bool StockTracked { get; init; }
    public decimal? StockQty { get; init; }
    /// <summary>
    /// Defaults to an empty collection, so a product built without options has no null Options.
    /// </summary>
    public IReadOnlyList<PosSaleOption> Options { get; init; } = [];
}
