/*
 * Declares the client contract for per-product settings: store details, prices, tax mappings,
 * warehouse settings and opening balances. Every member is scoped by productId, and child records
 * are also addressed by their own id for update, delete and, for opening balances, read. Lists
 * come back as PagedResult, while creates and updates return ApiResult around a response DTO.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Model.DTOs.Product;
using GalvoTro.Accounting.Model.DTOs.Store;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IProductHttpService
{
    /// <summary>
    /// Store detail is a single record per product, read by productId and written through one
    /// upsert call instead of separate create and update calls.
    /// </summary>
    Task<ApiResult<ProductStoreDetailResponse>> GetProductStoreDetailAsync(int productId, CancellationToken ct = default);
    Task<ApiResult<ProductStoreDetailResponse>> UpsertProductStoreDetailAsync(int productId, UpsertProductStoreDetailRequest req, CancellationToken ct = default);

    /// <summary>
    /// Prices are the only child list here with search and paging arguments; they default to page 1
    /// and 20 items per page.
    /// </summary>
    Task<PagedResult<ProductPriceListItem>> GetProductPricesAsync(int productId, string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<ProductPriceResponse>> CreateProductPriceAsync(int productId, CreateProductPriceRequest req, CancellationToken ct = default);
    /// <summary>
    /// Update and delete take both productId and the child record's id, so the caller needs both
    /// ids for each change.
    /// </summary>
    Task<ApiResult<ProductPriceResponse>> UpdateProductPriceAsync(int productId, int id, UpdateProductPriceRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteProductPriceAsync(int productId, int id, CancellationToken ct = default);

    /// <summary>
    /// Tax mappings take no search or paging arguments, although the result is still typed as a
    /// PagedResult.
    /// </summary>
    Task<PagedResult<ProductTaxMappingListItem>> GetTaxMappingsAsync(int productId, CancellationToken ct = default);
    Task<ApiResult<ProductTaxMappingResponse>> CreateTaxMappingAsync(int productId, CreateProductTaxMappingRequest req, CancellationToken ct = default);
    Task<ApiResult<ProductTaxMappingResponse>> UpdateTaxMappingAsync(int productId, int id, UpdateProductTaxMappingRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxMappingAsync(int productId, int id, CancellationToken ct = default);

    /// <summary>
    /// Warehouse settings follow the same list, create, update and delete shape as tax mappings.
    /// </summary>
    Task<PagedResult<ProductWarehouseSettingListItem>> GetWarehouseSettingsAsync(int productId, CancellationToken ct = default);
    Task<ApiResult<ProductWarehouseSettingResponse>> CreateWarehouseSettingAsync(int productId, CreateProductWarehouseSettingRequest req, CancellationToken ct = default);
    Task<ApiResult<ProductWarehouseSettingResponse>> UpdateWarehouseSettingAsync(int productId, int id, UpdateProductWarehouseSettingRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteWarehouseSettingAsync(int productId, int id, CancellationToken ct = default);

    Task<PagedResult<ProductOpeningBalanceListItem>> GetOpeningBalancesAsync(int productId, CancellationToken ct = default);
    /// <summary>
    /// Opening balances are the only child records here that can be fetched one at a time by id.
    /// </summary>
    Task<ApiResult<ProductOpeningBalanceResponse>> GetOpeningBalanceByIdAsync(int productId, int id, CancellationToken ct = default);
    Task<ApiResult<ProductOpeningBalanceResponse>> CreateOpeningBalanceAsync(int productId, CreateProductOpeningBalanceRequest req, CancellationToken ct = default);
    Task<ApiResult<ProductOpeningBalanceResponse>> UpdateOpeningBalanceAsync(int productId, int id, UpdateProductOpeningBalanceRequest req, CancellationToken ct = default);
    /// <summary>
    /// Deletes return ApiResult&lt;object&gt;, so no typed record comes back after removal.
    /// </summary>
    Task<ApiResult<object>> DeleteOpeningBalanceAsync(int productId, int id, CancellationToken ct = default);
}
