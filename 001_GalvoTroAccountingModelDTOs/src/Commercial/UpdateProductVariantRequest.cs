/*
 * Update body for a product variant: its code, name, SKU and barcode, an optional additional
 * price, the store listing flag and sort order, and the RowVersion to send back.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record UpdateProductVariantRequest
{
    public int ProductId { get; init; }
    public string VariantCode { get; init; } = "";
    public string VariantName { get; init; } = "";
    public string? Sku { get; init; }
    public string? Barcode { get; init; }
    public decimal? AdditionalPrice { get; init; }
    public string? ImageUrl { get; init; }
    public bool IsPublishedToStore { get; init; }
    public int StoreSortOrder { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
