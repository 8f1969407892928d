/*
 * Holds the input for adding a variant to an existing product. Code and name default to empty
 * strings, and SKU, barcode, extra price and image may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record CreateProductVariantRequest
{
    public int ProductId { get; init; }
    public string VariantCode { get; init; } = "";
    public string VariantName { get; init; } = "";
    public string? Sku { get; init; }
    public string? Barcode { get; init; }
    public decimal? AdditionalPrice { get; init; }
    public string? ImageUrl { get; init; }
    /// <summary>
    /// A new variant is unpublished and active unless the caller sets otherwise.
    /// </summary>
    public bool IsPublishedToStore { get; init; } = false;
    public int StoreSortOrder { get; init; } = 0;
    public bool IsActive { get; init; } = true;
}
