/*
 * Request shape for creating or replacing a category's store-facing details.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record UpsertCategoryStoreDetailRequest
{
    public string Slug { get; init; } = null!;
    public string? MetaTitle { get; init; }
    public string? MetaDescription { get; init; }
    public string? BannerImageUrl { get; init; }
    public bool IsPublishedToStore { get; init; }
    /// <summary>
    /// Nullable, so a request may omit it.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
