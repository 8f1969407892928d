/*
 * Wraps the per-product REST endpoints under api/products/{productId}: the store detail and four
 * child collections, which are prices, tax mappings, warehouse settings and opening balances. Each
 * method forwards to the shared IApiClient with a URL built from the product id and, for item
 * calls, the child id, and returns the client's task unawaited. Each child collection follows the
 * same pattern: GET the list, POST to the collection to create, and PUT or DELETE on the item
 * path.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;
using GalvoTro.Accounting.Model.DTOs.Product;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class ProductHttpService : IProductHttpService
{
    private readonly IApiClient _api;
    /// <summary>
    /// Root of every path in this class; each endpoint appends the product id first, so no call
    /// here reaches a product-independent route.
    /// </summary>
    private const string Base = "api/products";

    public ProductHttpService(IApiClient api) => _api = api;

    // ── Product store-detail ─────────────────────────────────────────────────
    public Task<ApiResult<ProductStoreDetailResponse>> GetProductStoreDetailAsync(int productId, CancellationToken ct)
        => _api.GetAsync<ProductStoreDetailResponse>($"{Base}/{productId}/store-detail", ct);

    /// <summary>
    /// Upsert is a single PUT to the same URL that the read uses, so the store detail is addressed
    /// by product id alone, with no separate id and no POST.
    /// </summary>
    public Task<ApiResult<ProductStoreDetailResponse>> UpsertProductStoreDetailAsync(int productId, UpsertProductStoreDetailRequest req, CancellationToken ct)
        => _api.PutAsync<ProductStoreDetailResponse>($"{Base}/{productId}/store-detail", req, ct);

    // ── Product Prices ───────────────────────────────────────────────────────
    public Task<PagedResult<ProductPriceListItem>> GetProductPricesAsync(int productId, string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<ProductPriceListItem>(_api.BuildQuery($"{Base}/{productId}/prices", new Dictionary<string, string?>
        {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString()
        }), ct);

    /// <summary>
    /// Creation posts to the collection path the list reads, minus the query string. Update and
    /// delete below add the price id as the last path segment, so product 7 and price 3 give
    /// api/products/7/prices/3.
    /// </summary>
    public Task<ApiResult<ProductPriceResponse>> CreateProductPriceAsync(int productId, CreateProductPriceRequest req, CancellationToken ct)
        => _api.PostAsync<ProductPriceResponse>($"{Base}/{productId}/prices", req, ct);

    public Task<ApiResult<ProductPriceResponse>> UpdateProductPriceAsync(int productId, int id, UpdateProductPriceRequest req, CancellationToken ct)
        => _api.PutAsync<ProductPriceResponse>($"{Base}/{productId}/prices/{id}", req, ct);

    public Task<ApiResult<object>> DeleteProductPriceAsync(int productId, int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/{productId}/prices/{id}", ct);

    // ── Product Tax Mappings ──────────────────────────────────────────────────
    public Task<PagedResult<ProductTaxMappingListItem>> GetTaxMappingsAsync(int productId, CancellationToken ct)
        => _api.GetPagedAsync<ProductTaxMappingListItem>($"{Base}/{productId}/tax-mappings", ct);

    /// <summary>
    /// Unlike the price list above, the tax-mapping list goes to GetPagedAsync with a plain path
    /// and no page, size or search values; the warehouse-setting and opening-balance lists do the
    /// same.
    /// </summary>
    public Task<ApiResult<ProductTaxMappingResponse>> CreateTaxMappingAsync(int productId, CreateProductTaxMappingRequest req, CancellationToken ct)
        => _api.PostAsync<ProductTaxMappingResponse>($"{Base}/{productId}/tax-mappings", req, ct);

    public Task<ApiResult<ProductTaxMappingResponse>> UpdateTaxMappingAsync(int productId, int id, UpdateProductTaxMappingRequest req, CancellationToken ct)
        => _api.PutAsync<ProductTaxMappingResponse>($"{Base}/{productId}/tax-mappings/{id}", req, ct);

    /// <summary>
    /// Item calls carry both ids in the path, with the child id nested under the product id rather
    /// than on a route of its own.
    /// </summary>
    public Task<ApiResult<object>> DeleteTaxMappingAsync(int productId, int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/{productId}/tax-mappings/{id}", ct);

    // ── Product Warehouse Settings ────────────────────────────────────────────
    public Task<PagedResult<ProductWarehouseSettingListItem>> GetWarehouseSettingsAsync(int productId, CancellationToken ct)
        => _api.GetPagedAsync<ProductWarehouseSettingListItem>($"{Base}/{productId}/warehouse-settings", ct);

    public Task<ApiResult<ProductWarehouseSettingResponse>> CreateWarehouseSettingAsync(int productId, CreateProductWarehouseSettingRequest req, CancellationToken ct)
        => _api.PostAsync<ProductWarehouseSettingResponse>($"{Base}/{productId}/warehouse-settings", req, ct);

    public Task<ApiResult<ProductWarehouseSettingResponse>> UpdateWarehouseSettingAsync(int productId, int id, UpdateProductWarehouseSettingRequest req, CancellationToken ct)
        => _api.PutAsync<ProductWarehouseSettingResponse>($"{Base}/{productId}/warehouse-settings/{id}", req, ct);

    public Task<ApiResult<object>> DeleteWarehouseSettingAsync(int productId, int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/{productId}/warehouse-settings/{id}", ct);

    // ── Product Opening Balances ─────────────────────────────────────────────
    public Task<PagedResult<ProductOpeningBalanceListItem>> GetOpeningBalancesAsync(int productId, CancellationToken ct)
        => _api.GetPagedAsync<ProductOpeningBalanceListItem>($"{Base}/{productId}/opening-balances", ct);

    /// <summary>
    /// Opening balances are the only child collection here with a single-item read; the others
    /// expose only their lists in this class.
    /// </summary>
    public Task<ApiResult<ProductOpeningBalanceResponse>> GetOpeningBalanceByIdAsync(int productId, int id, CancellationToken ct)
        => _api.GetAsync<ProductOpeningBalanceResponse>($"{Base}/{productId}/opening-balances/{id}", ct);

    public Task<ApiResult<ProductOpeningBalanceResponse>> CreateOpeningBalanceAsync(int productId, CreateProductOpeningBalanceRequest req, CancellationToken ct)
        => _api.PostAsync<ProductOpeningBalanceResponse>($"{Base}/{productId}/opening-balances", req, ct);

    public Task<ApiResult<ProductOpeningBalanceResponse>> UpdateOpeningBalanceAsync(int productId, int id, UpdateProductOpeningBalanceRequest req, CancellationToken ct)
        => _api.PutAsync<ProductOpeningBalanceResponse>($"{Base}/{productId}/opening-balances/{id}", req, ct);

    public Task<ApiResult<object>> DeleteOpeningBalanceAsync(int productId, int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/{productId}/opening-balances/{id}", ct);
}
