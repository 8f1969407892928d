/*
 * Store-facing details of one category: its slug, meta title and description, banner image,
 * publish flag and RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record CategoryStoreDetailResponse
{
    public int Id { get; init; }
    public int CategoryId { get; init; }
    public string Slug { get; init; } = null!;
    public string? MetaTitle { get; init; }
    public string? MetaDescription { get; init; }
    public string? BannerImageUrl { get; init; }
    public bool IsPublishedToStore { get; init; }
    public byte[]? RowVersion { get; init; }
}
