/*
 * Returns a stored product variant with its product's name. It repeats the create request's fields
 * and adds the variant id and a row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record ProductVariantResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public string ProductName { get; init; }
    public string VariantCode { get; init; }
    public string VariantName { get; init; }
    public string? Sku { get; init; }
    public string? Barcode { get; init; }
    public decimal? AdditionalPrice { get; init; }
    public string? ImageUrl { get; init; }
    public bool IsPublishedToStore { get; init; }
    public int StoreSortOrder { get; init; }
    public bool IsActive { get; init; }

    /// <summary>
    /// Nullable byte array, so a response may carry no row version.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
