/*
 * Wraps the store-collection endpoints under api/store-collections as thin calls to IApiClient.
 * Collections are listed, fetched, created, updated and deleted, and each collection's items are
 * listed, added, reordered and removed under that collection's id. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class StoreCollectionHttpService(IApiClient api) : IStoreCollectionHttpService
{
    private const string Base = "api/store-collections";

    /// <summary>
    /// Builds the paging query inline from Base with search, page and pageSize, the same shape the
    /// sales service produces through its Q helper.
    /// </summary>
    public Task<PagedResult<StoreCollectionListItem>> GetCollectionsAsync(
        string search, int page, int pageSize, CancellationToken ct) =>
        api.GetPagedAsync<StoreCollectionListItem>(api.BuildQuery(Base, new Dictionary<string, string>
        {
            ["search"] = search,
            ["page"] = page.ToString(),
            ["pageSize"] = pageSize.ToString()
        }), ct);

    public Task<ApiResult<StoreCollectionResponse>> GetCollectionAsync(int id, CancellationToken ct) =>
        api.GetAsync<StoreCollectionResponse>($"{Base}/{id}", ct);

    public Task<ApiResult<StoreCollectionResponse>> CreateCollectionAsync(
        CreateStoreCollectionRequest request, CancellationToken ct) =>
        api.PostAsync<StoreCollectionResponse>(Base, request, ct);

    public Task<ApiResult<StoreCollectionResponse>> UpdateCollectionAsync(
        int id, UpdateStoreCollectionRequest request, CancellationToken ct) =>
        api.PutAsync<StoreCollectionResponse>($"{Base}/{id}", request, ct);

    public Task<ApiResult<object>> DeleteCollectionAsync(int id, CancellationToken ct) =>
        api.DeleteAsync<object>($"{Base}/{id}", ct);

    /// <summary>
    /// Items come back as one unpaged list rather than through GetPagedAsync.
    /// </summary>
    public Task<ApiResult<List<StoreCollectionItemResponse>>> GetItemsAsync(int collectionId, CancellationToken ct) =>
        api.GetAsync<List<StoreCollectionItemResponse>>($"{Base}/{collectionId}/items", ct);

    public Task<ApiResult<StoreCollectionItemResponse>> AddItemAsync(
        int collectionId, AddStoreCollectionItemRequest request, CancellationToken ct) =>
        api.PostAsync<StoreCollectionItemResponse>($"{Base}/{collectionId}/items", request, ct);

    /// <summary>
    /// Reordering is a PUT on a single item's path that carries both ids; for example, collection 3
    /// and item 9 give api/store-collections/3/items/9. The ordering data travels in the
    /// ReorderStoreCollectionItemRequest body.
    /// </summary>
    public Task<ApiResult<StoreCollectionItemResponse>> ReorderItemAsync(
        int collectionId, int itemId, ReorderStoreCollectionItemRequest request, CancellationToken ct) =>
        api.PutAsync<StoreCollectionItemResponse>($"{Base}/{collectionId}/items/{itemId}", request, ct);

    /// <summary>
    /// Removal names both the collection and the item in the path, matching the reorder route but
    /// using DELETE with no body.
    /// </summary>
    public Task<ApiResult<object>> RemoveItemAsync(int collectionId, int itemId, CancellationToken ct) =>
        api.DeleteAsync<object>($"{Base}/{collectionId}/items/{itemId}", ct);
}
