/*
 * Maps product-attribute operations onto REST calls through the shared IApiClient. Attribute
 * definitions live under api/product-attributes, while values attached to one product or one
 * variant live under that product's or variant's attribute-values path. Each method only builds a
 * URL and, where needed, passes the request object along, returning the client's task without
 * awaiting it, so results, errors and cancellation all come from IApiClient.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class ProductAttributeHttpService : IProductAttributeHttpService
{
    private readonly IApiClient _api;
    /// <summary>
    /// Shared prefix for the definition endpoints only; the value endpoints spell out their own
    /// product and variant paths.
    /// </summary>
    private const string Base = "api/product-attributes";

    public ProductAttributeHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// The two optional filters go into the query dictionary as null when unset, and isVariantAxis
    /// otherwise becomes "True" or "False" from bool.ToString. Page and pageSize are always sent,
    /// so page 2 with size 20 gives page=2 and pageSize=20 before BuildQuery assembles the URL.
    /// </summary>
    public Task<PagedResult<ProductAttributeListItem>> GetAttributesAsync(
        string? search, bool? isVariantAxis, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<ProductAttributeListItem>(_api.BuildQuery(Base, new Dictionary<string, string?>
        {
            ["search"]        = search,
            ["isVariantAxis"] = isVariantAxis?.ToString(),
            ["page"]          = page.ToString(),
            ["pageSize"]      = pageSize.ToString(),
        }), ct);

    public Task<ApiResult<ProductAttributeResponse>> GetAttributeAsync(int id, CancellationToken ct)
        => _api.GetAsync<ProductAttributeResponse>($"{Base}/{id}", ct);

    public Task<ApiResult<ProductAttributeResponse>> CreateAttributeAsync(CreateProductAttributeRequest request, CancellationToken ct)
        => _api.PostAsync<ProductAttributeResponse>(Base, request, ct);

    public Task<ApiResult<ProductAttributeResponse>> UpdateAttributeAsync(int id, UpdateProductAttributeRequest request, CancellationToken ct)
        => _api.PutAsync<ProductAttributeResponse>($"{Base}/{id}", request, ct);

    public Task<ApiResult<object>> DeleteAttributeAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/{id}", ct);

    public Task<ApiResult<List<ProductAttributeValueResponse>>> GetProductValuesAsync(int productId, CancellationToken ct)
        => _api.GetAsync<List<ProductAttributeValueResponse>>($"api/products/{productId}/attribute-values", ct);

    /// <summary>
    /// Writes with PUT to the collection path rather than an item path, so the path does not name
    /// the attribute; removal instead addresses it by attributeId.
    /// </summary>
    public Task<ApiResult<ProductAttributeValueResponse>> SetProductValueAsync(int productId, SetProductAttributeValueRequest request, CancellationToken ct)
        => _api.PutAsync<ProductAttributeValueResponse>($"api/products/{productId}/attribute-values", request, ct);

    public Task<ApiResult<object>> DeleteProductValueAsync(int productId, int attributeId, CancellationToken ct)
        => _api.DeleteAsync<object>($"api/products/{productId}/attribute-values/{attributeId}", ct);

    public Task<ApiResult<List<ProductVariantAttributeValueResponse>>> GetVariantValuesAsync(int variantId, CancellationToken ct)
        => _api.GetAsync<List<ProductVariantAttributeValueResponse>>($"api/product-variants/{variantId}/attribute-values", ct);

    /// <summary>
    /// Same shape as the product-level pair above, scoped to one variant id.
    /// </summary>
    public Task<ApiResult<ProductVariantAttributeValueResponse>> SetVariantValueAsync(int variantId, SetProductVariantAttributeValueRequest request, CancellationToken ct)
        => _api.PutAsync<ProductVariantAttributeValueResponse>($"api/product-variants/{variantId}/attribute-values", request, ct);

    public Task<ApiResult<object>> DeleteVariantValueAsync(int variantId, int attributeId, CancellationToken ct)
        => _api.DeleteAsync<object>($"api/product-variants/{variantId}/attribute-values/{attributeId}", ct);
}
