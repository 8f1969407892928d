/*
 * Request and response records for store collections and the products in them: create and update
 * requests, a list row with a product count, and item records for adding a product or changing its
 * sort order. Update mirrors create but adds a required RowVersion byte array and drops the
 * IsActive default.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store
{
    public sealed record CreateStoreCollectionRequest
    {
        public required string CollectionCode { get; init; }

        public required string CollectionName { get; init; }

        public string? Description { get; init; }

        public string? ImageUrl { get; init; }

        public string? Slug { get; init; }

        public int SortOrder { get; init; }

        /// <summary>
        /// Defaults to true, so a create request that omits IsActive yields an active collection.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }

    public sealed record UpdateStoreCollectionRequest
    {
        public required string CollectionCode { get; init; }

        public required string CollectionName { get; init; }

        public string? Description { get; init; }

        public string? ImageUrl { get; init; }

        public string? Slug { get; init; }

        public int SortOrder { get; init; }

        /// <summary>
        /// No initializer here, so an update that omits IsActive carries false, unlike create.
        /// </summary>
        public bool IsActive { get; init; }

        public required byte[] RowVersion { get; init; }
    }

    public sealed record StoreCollectionListItem
    {
        public int Id { get; init; }
        public string CollectionCode { get; init; }
        public string CollectionName { get; init; }
        public bool IsActive { get; init; }
        public int ProductCount { get; init; }
    }

    public sealed record StoreCollectionItemResponse
    {
        public int Id { get; init; }

        public int CollectionId { get; init; }

        public int ProductId { get; init; }

        public string? ProductCode { get; init; }

        public string? ProductName { get; init; }

        public int SortOrder { get; init; }

        public bool IsActive { get; init; }
    }

    public sealed record AddStoreCollectionItemRequest
    {
        /// <summary>
        /// The required keyword forces callers to set ProductId when constructing; SortOrder may be
        /// left at 0.
        /// </summary>
        public required int ProductId { get; init; }

        public int SortOrder { get; init; }
    }

    public sealed record ReorderStoreCollectionItemRequest
    {
        public required int SortOrder { get; init; }
    }
}
