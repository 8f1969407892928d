namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>One row of an industry catalogue, enriched with whether the company already has it.</summary>
public sealed record CatalogProductItem
{
    public long Id { get; init; }
    public string IndustryCode { get; init; } = string.Empty;
    public string ProductName { get; init; } = string.Empty;
    public string? Brand { get; init; }
    public string? PackSize { get; init; }
    public string? Barcode { get; init; }
    public string? CategoryCode { get; init; }
    public string? CategoryName { get; init; }
    public string? UomCode { get; init; }
    public string? HsnCode { get; init; }
    /// <summary>
    /// A null GstRate or Mrp means no value was given, which is distinct from zero.
    /// </summary>
    public decimal? GstRate { get; init; }
    /// <summary>
    /// These defaults apply only when a field is omitted. A row is taken as stock-tracked, active
    /// Goods unless it says otherwise.
    /// </summary>
    public string ProductType { get; init; } = "Goods";
    public bool IsStockTracked { get; init; } = true;
    public decimal? Mrp { get; init; }
    public bool IsActive { get; init; } = true;

    /// <summary>True when the company already has a product matching this name/brand/category.</summary>
    public bool AlreadyImported { get; init; }
}

/// <summary>A distinct category within a catalogue, with how many of its items are already imported.</summary>
public sealed record CatalogCategoryFacet(string? CategoryCode, string? CategoryName, int Count, int Imported);

/// <summary>Category breakdown of a catalogue.</summary>
public sealed record CatalogFacetsResponse
{
    public string IndustryCode { get; init; } = string.Empty;
    public int Total { get; init; }
    public int Imported { get; init; }
    /// <summary>
    /// The empty array default keeps Categories non-null when none are set.
    /// </summary>
    public IReadOnlyList<CatalogCategoryFacet> Categories { get; init; } = Array.Empty<CatalogCategoryFacet>();
}
