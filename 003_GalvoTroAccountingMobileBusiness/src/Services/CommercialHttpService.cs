/*
 * Gives the app typed access to the backend's commercial master data. This covers payment terms
 * and modes, charge types, units of measure, warehouses and their stock locations, price lists,
 * discount policies, categories, products and product variants, plus discount resolution and
 * product image upload. Methods compose a route under "api/CommercialMasters" and pass it, with
 * any request body and the cancellation token, to the shared IApiClient, which returns ApiResult
 * or PagedResult wrappers. Searchable lists share one query shape through Q, while reads, updates
 * and deletes of one item put its id in the path. The stock-location request and response types
 * are aliased from the DocumentStock namespace.
 */
using GalvoTro.Accounting.Model.DTOs.Commercial;
using CreateStockLocationRequest = GalvoTro.Accounting.Model.DTOs.DocumentStock.CreateStockLocationRequest;
using StockLocationResponse = GalvoTro.Accounting.Model.DTOs.DocumentStock.StockLocationResponse;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class CommercialHttpService : ICommercialHttpService
{
    /// <summary>
    /// The client is the only state the service holds, so calls do not depend on each other's
    /// order.
    /// </summary>
    private readonly IApiClient _api;
    /// <summary>
    /// Route prefix for the single-item, create, update, delete and nested routes. Q and
    /// GetProductsAsync spell the same prefix out literally, so editing it here alone would split
    /// the routes.
    /// </summary>
    private const string Base = "api/CommercialMasters";

    public CommercialHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// Builds a list URL for one resource segment. For example, ep "warehouses", search "main",
    /// page 2 and pageSize 20 gives the path "api/CommercialMasters/warehouses", with search, page
    /// and pageSize added as parameters by BuildQuery.
    /// </summary>
    private string Q(string ep, string? search, int page, int pageSize) =>
        _api.BuildQuery($"api/CommercialMasters/{ep}", new Dictionary<string, string?>
        {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString()
        });

    public Task<Models.PagedResult<PaymentTermListItem>> GetPaymentTermsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<PaymentTermListItem>(Q("payment-terms", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<PaymentTermResponse>> GetPaymentTermAsync(int id, CancellationToken ct) =>
        _api.GetAsync<PaymentTermResponse>($"{Base}/payment-terms/{id}", ct);

    public Task<Models.ApiResult<PaymentTermResponse>> CreatePaymentTermAsync(CreatePaymentTermRequest req, CancellationToken ct) =>
        _api.PostAsync<PaymentTermResponse>($"{Base}/payment-terms", req, ct);

    public Task<Models.ApiResult<PaymentTermResponse>> UpdatePaymentTermAsync(int id, UpdatePaymentTermRequest req, CancellationToken ct) =>
        _api.PutAsync<PaymentTermResponse>($"{Base}/payment-terms/{id}", req, ct);

    /// <summary>
    /// Deletes are typed as object, so no specific response shape is read from the reply.
    /// </summary>
    public Task<Models.ApiResult<object>> DeletePaymentTermAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/payment-terms/{id}", ct);

    public Task<Models.PagedResult<PaymentModeListItem>> GetPaymentModesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<PaymentModeListItem>(Q("payment-modes", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<PaymentModeResponse>> CreatePaymentModeAsync(CreatePaymentModeRequest req, CancellationToken ct) =>
        _api.PostAsync<PaymentModeResponse>($"{Base}/payment-modes", req, ct);

    public Task<Models.ApiResult<object>> DeletePaymentModeAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/payment-modes/{id}", ct);

    public Task<Models.PagedResult<ChargeTypeListItem>> GetChargeTypesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<ChargeTypeListItem>(Q("charge-types", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<ChargeTypeResponse>> CreateChargeTypeAsync(CreateChargeTypeRequest req, CancellationToken ct) =>
        _api.PostAsync<ChargeTypeResponse>($"{Base}/charge-types", req, ct);

    public Task<Models.ApiResult<object>> DeleteChargeTypeAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/charge-types/{id}", ct);

    public Task<Models.PagedResult<UnitOfMeasureListItem>> GetUomsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<UnitOfMeasureListItem>(Q("units-of-measure", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<UnitOfMeasureResponse>> CreateUomAsync(CreateUnitOfMeasureRequest req, CancellationToken ct) =>
        _api.PostAsync<UnitOfMeasureResponse>($"{Base}/units-of-measure", req, ct);

    public Task<Models.ApiResult<object>> DeleteUomAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/units-of-measure/{id}", ct);

    public Task<Models.PagedResult<WarehouseListItem>> GetWarehousesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<WarehouseListItem>(Q("warehouses", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<WarehouseResponse>> GetWarehouseAsync(int id, CancellationToken ct) =>
        _api.GetAsync<WarehouseResponse>($"{Base}/warehouses/{id}", ct);

    public Task<Models.ApiResult<WarehouseResponse>> CreateWarehouseAsync(CreateWarehouseRequest req, CancellationToken ct) =>
        _api.PostAsync<WarehouseResponse>($"{Base}/warehouses", req, ct);

    public Task<Models.ApiResult<object>> DeleteWarehouseAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/warehouses/{id}", ct);

    /// <summary>
    /// Stock locations come back as one whole list per warehouse, not paged, with the warehouse id
    /// nested in the path.
    /// </summary>
    public Task<Models.ApiResult<List<StockLocationListItem>>> GetStockLocationsAsync(int warehouseId, CancellationToken ct) =>
        _api.GetAsync<List<StockLocationListItem>>($"{Base}/warehouses/{warehouseId}/stock-locations", ct);

    /// <summary>
    /// Unlike the listing, the create route names no warehouse, so only the request body can tie
    /// the new location to one.
    /// </summary>
    public Task<Models.ApiResult<StockLocationResponse>> CreateStockLocationAsync(CreateStockLocationRequest req, CancellationToken ct) =>
        _api.PostAsync<StockLocationResponse>($"{Base}/stock-locations", req, ct);

    /// <summary>
    /// A location is deleted by its own id on the flat route, without its warehouse.
    /// </summary>
    public Task<Models.ApiResult<object>> DeleteStockLocationAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/stock-locations/{id}", ct);

    public Task<Models.PagedResult<PriceListListItem>> GetPriceListsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<PriceListListItem>(Q("price-lists", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<PriceListResponse>> CreatePriceListAsync(CreatePriceListRequest req, CancellationToken ct) =>
        _api.PostAsync<PriceListResponse>($"{Base}/price-lists", req, ct);

    public Task<Models.ApiResult<object>> DeletePriceListAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/price-lists/{id}", ct);

    public Task<Models.PagedResult<DiscountPolicyListItem>> GetDiscountPoliciesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<DiscountPolicyListItem>(Q("discount-policies", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<DiscountPolicyResponse>> CreateDiscountPolicyAsync(CreateDiscountPolicyRequest req, CancellationToken ct) =>
        _api.PostAsync<DiscountPolicyResponse>($"{Base}/discount-policies", req, ct);

    public Task<Models.ApiResult<object>> DeleteDiscountPolicyAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/discount-policies/{id}", ct);

    /// <summary>
    /// Builds the query string by hand instead of through BuildQuery, and only documentType is
    /// escaped. Quantity and rate are written with the invariant culture, so the separator is a
    /// period on any device: quantity 1.5 goes as "quantity=1.5" even where the culture writes
    /// "1,5". A null partyId or date becomes empty text, giving "partyId=" or "date=" with no value
    /// rather than leaving the parameter out. A date is written as year, month and day joined by
    /// hyphens.
    /// </summary>
    public Task<Models.ApiResult<DiscountResolutionResult>> ResolveDiscountAsync(
        string documentType, int productId, int? partyId, decimal quantity, decimal rate, DateOnly? date, CancellationToken ct) =>
        _api.GetAsync<DiscountResolutionResult>(
            $"{Base}/discounts/resolve?documentType={Uri.EscapeDataString(documentType)}&productId={productId}&partyId={partyId}&quantity={quantity.ToString(System.Globalization.CultureInfo.InvariantCulture)}&rate={rate.ToString(System.Globalization.CultureInfo.InvariantCulture)}&date={date?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}",
            ct);

    public Task<Models.PagedResult<CategoryListItem>> GetCategoriesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<CategoryListItem>(Q("categories", search, page, pageSize), ct: ct);

    public Task<Models.ApiResult<CategoryResponse>> CreateCategoryAsync(CreateCategoryRequest req, CancellationToken ct) =>
        _api.PostAsync<CategoryResponse>($"{Base}/categories", req, ct);

    /// <summary>
    /// Store-facing detail for a category uses the Store DTOs and lives under the category's own
    /// route, keyed by category id.
    /// </summary>
    public Task<Models.ApiResult<Model.DTOs.Store.CategoryStoreDetailResponse>> GetCategoryStoreDetailAsync(int categoryId, CancellationToken ct) =>
        _api.GetAsync<Model.DTOs.Store.CategoryStoreDetailResponse>($"{Base}/categories/{categoryId}/store-detail", ct);

    /// <summary>
    /// Writes go by PUT to the same route the read uses, again keyed by the category id in the
    /// path.
    /// </summary>
    public Task<Models.ApiResult<Model.DTOs.Store.CategoryStoreDetailResponse>> UpsertCategoryStoreDetailAsync(int categoryId, Model.DTOs.Store.UpsertCategoryStoreDetailRequest req, CancellationToken ct) =>
        _api.PutAsync<Model.DTOs.Store.CategoryStoreDetailResponse>($"{Base}/categories/{categoryId}/store-detail", req, ct);

    public Task<Models.ApiResult<object>> DeleteCategoryAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/categories/{id}", ct);

    /// <summary>
    /// Products add optional filters to the usual search and paging. Booleans are lowered, so true
    /// is sent as "true" rather than bool.ToString's "True". An unset filter is passed to
    /// BuildQuery as null, while categoryId 7 goes as "7".
    /// </summary>
    public Task<Models.PagedResult<ProductListItem>> GetProductsAsync(string? search, int page, int pageSize,
        int? categoryId, bool? isService, bool? isActive, bool? stockTracked, CancellationToken ct) =>
        _api.GetPagedAsync<ProductListItem>(_api.BuildQuery($"api/CommercialMasters/products", new Dictionary<string, string?>
        {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString(),
            ["categoryId"] = categoryId?.ToString(), ["isService"] = isService?.ToString().ToLowerInvariant(),
            ["isActive"] = isActive?.ToString().ToLowerInvariant(), ["stockTracked"] = stockTracked?.ToString().ToLowerInvariant()
        }), ct: ct);

    public Task<Models.ApiResult<ProductResponse>> GetProductAsync(int id, CancellationToken ct) =>
        _api.GetAsync<ProductResponse>($"{Base}/products/{id}", ct);

    public Task<Models.ApiResult<ProductResponse>> CreateProductAsync(CreateProductRequest req, CancellationToken ct) =>
        _api.PostAsync<ProductResponse>($"{Base}/products", req, ct);

    public Task<Models.ApiResult<ProductResponse>> UpdateProductAsync(int id, UpdateProductRequest req, CancellationToken ct) =>
        _api.PutAsync<ProductResponse>($"{Base}/products/{id}", req, ct);

    public Task<Models.ApiResult<object>> DeleteProductAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/products/{id}", ct);

    /// <summary>
    /// Variants come back as one whole list per product, not paged.
    /// </summary>
    public Task<Models.ApiResult<List<ProductVariantResponse>>> GetProductVariantsAsync(int productId, CancellationToken ct) =>
        _api.GetAsync<List<ProductVariantResponse>>($"{Base}/products/{productId}/variants", ct);

    /// <summary>
    /// The variant create route names no product, so the request body is what links the new variant
    /// to its product. Updates and deletes address the variant by its own id.
    /// </summary>
    public Task<Models.ApiResult<ProductVariantResponse>> CreateProductVariantAsync(CreateProductVariantRequest req, CancellationToken ct) =>
        _api.PostAsync<ProductVariantResponse>($"{Base}/product-variants", req, ct);

    public Task<Models.ApiResult<ProductVariantResponse>> UpdateProductVariantAsync(int id, UpdateProductVariantRequest req, CancellationToken ct) =>
        _api.PutAsync<ProductVariantResponse>($"{Base}/product-variants/{id}", req, ct);

    public Task<Models.ApiResult<object>> DeleteProductVariantAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/product-variants/{id}", ct);

    /// <summary>
    /// Uploads one file picked in the browser as multipart form data and returns the string result
    /// of the post.
    /// </summary>
    public async Task<Models.ApiResult<string>> UploadProductImageAsync(Microsoft.AspNetCore.Components.Forms.IBrowserFile file, CancellationToken ct)
    {
        // The using disposes the multipart body, together with the file part and its stream, only
        // after the awaited post has finished.
        using var content = new MultipartFormDataContent();
        // The read is capped at 5 * 1024 * 1024 = 5,242,880 bytes. A larger file fails with an
        // exception from the browser file stream instead of being uploaded.
        var fileContent = new StreamContent(file.OpenReadStream(5 * 1024 * 1024, ct));
        // The part's type is the content type reported by the browser, or a generic binary type
        // when it reported none.
        fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(
            string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
        // The part is named "file" and carries the browser-reported name as its file name.
        content.Add(fileContent, "file", file.Name);
        return await _api.PostMultipartAsync<string>($"{Base}/products/upload-image", content, ct);
    }

    /// <summary>
    /// Passes the client's configured base URL through unchanged.
    /// </summary>
    public string GetApiBaseUrl() => _api.GetBaseUrl();
}
