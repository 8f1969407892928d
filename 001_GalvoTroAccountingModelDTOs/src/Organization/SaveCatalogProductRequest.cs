/*
 * Describes one catalog product to save: industry code and product name must be set when the
 * record is created, and the other fields are optional.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record SaveCatalogProductRequest
{
    public required string IndustryCode { get; init; }

    public required string ProductName { get; init; }

    public string? Brand { get; init; }
    public string? PackSize { get; init; }
    public string? Barcode { get; init; }

    public string? CategoryCode { get; init; }
    public string? CategoryName { get; init; }

    public string? UomCode { get; init; }
    public string? HsnCode { get; init; }
    public decimal? GstRate { get; init; }

    /// <summary>
    /// When omitted, product type defaults to the string "Goods", and the item is stock-tracked and
    /// active.
    /// </summary>
    public string ProductType { get; init; } = "Goods";
    public bool IsStockTracked { get; init; } = true;
    public decimal? Mrp { get; init; }
    public bool IsActive { get; init; } = true;
}
