namespace GalvoTro.Accounting.Model.DTOs.Store;

/// <summary>
/// Product store detail response.
/// </summary>
public sealed record ProductStoreDetailResponse
{
    /// <summary>
    /// Gets product identifier.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Gets brand Id value.
    /// </summary>
    public int? BrandId { get; init; }

    /// <summary>
    /// Gets brand name.
    /// </summary>
    public string? BrandName { get; init; }

    /// <summary>
    /// Gets slug value.
    /// </summary>
    public string Slug { get; init; }

    /// <summary>
    /// Gets meta title.
    /// </summary>
    public string? MetaTitle { get; init; }

    /// <summary>
    /// Gets meta description.
    /// </summary>
    public string? MetaDescription { get; init; }

    /// <summary>
    /// Gets short description.
    /// </summary>
    public string? ShortDescription { get; init; }

    /// <summary>
    /// Gets model.
    /// </summary>
    public string? Model { get; init; }

    /// <summary>
    /// Gets warranty period.
    /// </summary>
    public string? WarrantyPeriod { get; init; }

    /// <summary>
    /// Gets published flag.
    /// </summary>
    public bool IsPublishedToStore { get; init; }

    /// <summary>
    /// Gets store sort order.
    /// </summary>
    public int StoreSortOrder { get; init; }

    /// <summary>
    /// Gets concurrency token.
    /// </summary>
    public byte[] RowVersion { get; init; }
}

/// <summary>
/// Upsert payload for product store detail.
/// </summary>
public sealed record UpsertProductStoreDetailRequest
{
    /// <summary>
    /// Gets brand Id value.
    /// </summary>
    public int? BrandId { get; init; }

    /// <summary>
    /// Gets slug value.
    /// </summary>
    public string Slug { get; init; }

    /// <summary>
    /// Gets meta title.
    /// </summary>
    public string? MetaTitle { get; init; }

    /// <summary>
    /// Gets meta description.
    /// </summary>
    public string? MetaDescription { get; init; }

    /// <summary>
    /// Gets short description.
    /// </summary>
    public string? ShortDescription { get; init; }

    /// <summary>
    /// Gets model.
    /// </summary>
    public string? Model { get; init; }

    /// <summary>
    /// Gets warranty period.
    /// </summary>
    public string? WarrantyPeriod { get; init; }

    /// <summary>
    /// Gets published flag.
    /// </summary>
    public bool IsPublishedToStore { get; init; }

    /// <summary>
    /// Gets store sort order.
    /// </summary>
    public int StoreSortOrder { get; init; }

    /// <summary>
    /// Gets concurrency token.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
