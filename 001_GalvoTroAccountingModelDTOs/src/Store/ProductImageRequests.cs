/*
 * Requests to add and change a product image, where ProductVariantId is optional. Both requests
 * default IsActive to true, so leaving it out never sends false.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record CreateProductImageRequest
{
    public int? ProductVariantId { get; init; }
    public string Url { get; init; } = "";
    public string? AltText { get; init; }
    public bool IsPrimary { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateProductImageRequest
{
    public int? ProductVariantId { get; init; }
    public string Url { get; init; } = "";
    public string? AltText { get; init; }
    public bool IsPrimary { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; } = true;
    public byte[]? RowVersion { get; init; }
}
