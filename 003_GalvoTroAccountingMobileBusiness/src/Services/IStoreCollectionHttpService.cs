/*
 * Declares the asynchronous contract for store collections and the items inside them. Collection
 * lists come back in PagedResult and single-record calls in ApiResult. Deletes and removals return
 * ApiResult<object>, with no typed payload. Every member takes an optional CancellationToken.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;
using System.Net.Http.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IStoreCollectionHttpService
{
    /// <summary>
    /// With no arguments this asks for page 1 of 20 rows and applies no search filter.
    /// </summary>
    Task<PagedResult<StoreCollectionListItem>> GetCollectionsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<StoreCollectionResponse>> GetCollectionAsync(int id, CancellationToken ct = default);
    Task<ApiResult<StoreCollectionResponse>> CreateCollectionAsync(CreateStoreCollectionRequest request, CancellationToken ct = default);
    Task<ApiResult<StoreCollectionResponse>> UpdateCollectionAsync(int id, UpdateStoreCollectionRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteCollectionAsync(int id, CancellationToken ct = default);

    Task<ApiResult<List<StoreCollectionItemResponse>>> GetItemsAsync(int collectionId, CancellationToken ct = default);
    Task<ApiResult<StoreCollectionItemResponse>> AddItemAsync(int collectionId, AddStoreCollectionItemRequest request, CancellationToken ct = default);
    /// <summary>
    /// Items are addressed by the owning collectionId together with the itemId, here and in
    /// RemoveItemAsync.
    /// </summary>
    Task<ApiResult<StoreCollectionItemResponse>> ReorderItemAsync(int collectionId, int itemId, ReorderStoreCollectionItemRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> RemoveItemAsync(int collectionId, int itemId, CancellationToken ct = default);
}
