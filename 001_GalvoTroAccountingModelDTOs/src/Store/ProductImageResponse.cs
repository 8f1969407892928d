/*
 * Immutable record describing one product image by URL, with an optional variant id and alt text,
 * an ordering, and primary and active flags.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record ProductImageResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public int? ProductVariantId { get; init; }
    public string Url { get; init; } = default!;
    public string? AltText { get; init; }
    public bool IsPrimary { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}
