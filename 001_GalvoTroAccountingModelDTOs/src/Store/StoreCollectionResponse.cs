namespace GalvoTro.Accounting.Model.DTOs.Store;

/// <summary>
/// Store collection response for product assignment modal.
/// </summary>
public sealed record StoreCollectionResponse
{
    /// <summary>
    /// Gets collection identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets collection code.
    /// </summary>
    public string CollectionCode { get; init; }

    /// <summary>
    /// Gets collection name.
    /// </summary>
    public string CollectionName { get; init; }

    /// <summary>
    /// Gets description.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Gets image URL.
    /// </summary>
    public string? ImageUrl { get; init; }

    /// <summary>
    /// Gets slug value.
    /// </summary>
    public string? Slug { get; init; }

    /// <summary>
    /// Gets display order.
    /// </summary>
    public int SortOrder { get; init; }

    /// <summary>
    /// Gets whether collection is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets how many products are assigned.
    /// </summary>
    public int ProductCount { get; init; }

    /// <summary>
    /// Gets concurrency token.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
