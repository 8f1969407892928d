/*
 * Declares the asynchronous calls for commercial master data: payment terms, payment modes, charge
 * types, units of measure, warehouses and their stock locations, price lists, discount policies,
 * categories with their store display detail, and products with variants and images. Searchable
 * lists take optional search text, default to page 1 and pageSize 20, and return a PagedResult.
 * Single records come back in an ApiResult of the response DTO, and deletes come back as
 * ApiResult<object>. The category and unit-of-measure reads and the category, unit-of-measure and
 * warehouse updates are declared on IExtraMastersService.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Forms;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using CreateStockLocationRequest = GalvoTro.Accounting.Model.DTOs.DocumentStock.CreateStockLocationRequest;
using StockLocationResponse = GalvoTro.Accounting.Model.DTOs.DocumentStock.StockLocationResponse;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Stock locations and product variants are the only lists here that come back as a plain List
/// inside an ApiResult rather than a PagedResult. Each is scoped by a parent id and takes no search
/// or paging arguments.
/// </summary>
public interface ICommercialHttpService
{
    // ── Payment Terms ──
    Task<PagedResult<PaymentTermListItem>> GetPaymentTermsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    /// <summary>
    /// Among the masters, only payment terms and products declare both a get-by-id and an update on
    /// this interface.
    /// </summary>
    Task<ApiResult<PaymentTermResponse>> GetPaymentTermAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PaymentTermResponse>> CreatePaymentTermAsync(CreatePaymentTermRequest req, CancellationToken ct = default);
    /// <summary>
    /// The id argument picks the record to change. Every Update method here follows this pattern.
    /// </summary>
    Task<ApiResult<PaymentTermResponse>> UpdatePaymentTermAsync(int id, UpdatePaymentTermRequest req, CancellationToken ct = default);
    /// <summary>
    /// Deletes carry no typed payload, so a caller can only act on the ApiResult itself.
    /// </summary>
    Task<ApiResult<object>> DeletePaymentTermAsync(int id, CancellationToken ct = default);

    // ── Payment Modes ──
    Task<PagedResult<PaymentModeListItem>> GetPaymentModesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PaymentModeResponse>> CreatePaymentModeAsync(CreatePaymentModeRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeletePaymentModeAsync(int id, CancellationToken ct = default);

    // ── Charge Types ──
    Task<PagedResult<ChargeTypeListItem>> GetChargeTypesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<ChargeTypeResponse>> CreateChargeTypeAsync(CreateChargeTypeRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteChargeTypeAsync(int id, CancellationToken ct = default);

    // ── UOM ──
    Task<PagedResult<UnitOfMeasureListItem>> GetUomsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<UnitOfMeasureResponse>> CreateUomAsync(CreateUnitOfMeasureRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteUomAsync(int id, CancellationToken ct = default);

    // ── Warehouses ──
    Task<PagedResult<WarehouseListItem>> GetWarehousesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    /// <summary>
    /// Warehouses can be read by id here, but their update is declared on IExtraMastersService.
    /// </summary>
    Task<ApiResult<WarehouseResponse>> GetWarehouseAsync(int id, CancellationToken ct = default);
    Task<ApiResult<WarehouseResponse>> CreateWarehouseAsync(CreateWarehouseRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteWarehouseAsync(int id, CancellationToken ct = default);

    // ── Stock Locations ──
    Task<ApiResult<List<StockLocationListItem>>> GetStockLocationsAsync(int warehouseId, CancellationToken ct = default);
    /// <summary>
    /// These two types resolve to the DocumentStock types through the using aliases at the top. An
    /// alias takes precedence over a same-named type in an imported namespace.
    /// </summary>
    Task<ApiResult<StockLocationResponse>> CreateStockLocationAsync(CreateStockLocationRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteStockLocationAsync(int id, CancellationToken ct = default);

    // ── Price Lists ──
    Task<PagedResult<PriceListListItem>> GetPriceListsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PriceListResponse>> CreatePriceListAsync(CreatePriceListRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeletePriceListAsync(int id, CancellationToken ct = default);

    // ── Discount Policies ──
    Task<PagedResult<DiscountPolicyListItem>> GetDiscountPoliciesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<DiscountPolicyResponse>> CreateDiscountPolicyAsync(CreateDiscountPolicyRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteDiscountPolicyAsync(int id, CancellationToken ct = default);
    /// <summary>Find the first matching discount policy line for a trade context.</summary>
    Task<ApiResult<DiscountResolutionResult>> ResolveDiscountAsync(string documentType, int productId, int? partyId, decimal quantity, decimal rate, DateOnly? date = null, CancellationToken ct = default);

    // ── Categories ──
    Task<PagedResult<CategoryListItem>> GetCategoriesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<CategoryResponse>> CreateCategoryAsync(CreateCategoryRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteCategoryAsync(int id, CancellationToken ct = default);
    // ── Category POS / store display ──
    Task<ApiResult<CategoryStoreDetailResponse>> GetCategoryStoreDetailAsync(int categoryId, CancellationToken ct = default);
    /// <summary>
    /// The upsert is keyed by the category id rather than a separate detail id. It answers with the
    /// same CategoryStoreDetailResponse that GetCategoryStoreDetailAsync returns.
    /// </summary>
    Task<ApiResult<CategoryStoreDetailResponse>> UpsertCategoryStoreDetailAsync(int categoryId, UpsertCategoryStoreDetailRequest req, CancellationToken ct = default);

    // ── Products ──
    Task<PagedResult<ProductListItem>> GetProductsAsync(string? search = null, int page = 1, int pageSize = 20, int? categoryId = null, bool? isService = null, bool? isActive = null, bool? stockTracked = null, CancellationToken ct = default);
    Task<ApiResult<ProductResponse>> GetProductAsync(int id, CancellationToken ct = default);
    Task<ApiResult<ProductResponse>> CreateProductAsync(CreateProductRequest req, CancellationToken ct = default);
    Task<ApiResult<ProductResponse>> UpdateProductAsync(int id, UpdateProductRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteProductAsync(int id, CancellationToken ct = default);
    Task<ApiResult<List<ProductVariantResponse>>> GetProductVariantsAsync(int productId, CancellationToken ct = default);
    /// <summary>
    /// Unlike the variant list, creation takes no productId argument, so the signature leaves the
    /// owning product to the request.
    /// </summary>
    Task<ApiResult<ProductVariantResponse>> CreateProductVariantAsync(CreateProductVariantRequest req, CancellationToken ct = default);
    Task<ApiResult<ProductVariantResponse>> UpdateProductVariantAsync(int id, UpdateProductVariantRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteProductVariantAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// The upload takes a Blazor IBrowserFile and no product id, and its outcome comes back as a
    /// string in the ApiResult.
    /// </summary>
    Task<ApiResult<string>> UploadProductImageAsync(IBrowserFile file, CancellationToken ct = default);
    /// <summary>
    /// This is the only synchronous, unwrapped member: it returns a plain string with no ApiResult
    /// and no CancellationToken.
    /// </summary>
    string GetApiBaseUrl();
}
