/*
 * Declares the client contract for product attributes at three levels: the attribute catalogue
 * itself, values set on a product, and values set on a product variant. The catalogue list is
 * paged, defaults to 50 items, and can be filtered by search text and by isVariantAxis. Product
 * and variant values come back as plain lists keyed by the owner's id.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Model.DTOs.Store;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IProductAttributeHttpService
{
    // Attribute catalogue
    Task<PagedResult<ProductAttributeListItem>> GetAttributesAsync(string? search = null, bool? isVariantAxis = null,
        int page = 1, int pageSize = 50, CancellationToken ct = default);
    /// <summary>
    /// Single attribute reads, creates and updates are addressed by the attribute id and return the
    /// full ProductAttributeResponse.
    /// </summary>
    Task<ApiResult<ProductAttributeResponse>> GetAttributeAsync(int id, CancellationToken ct = default);
    Task<ApiResult<ProductAttributeResponse>> CreateAttributeAsync(CreateProductAttributeRequest request, CancellationToken ct = default);
    Task<ApiResult<ProductAttributeResponse>> UpdateAttributeAsync(int id, UpdateProductAttributeRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteAttributeAsync(int id, CancellationToken ct = default);

    // Per-product values
    Task<ApiResult<List<ProductAttributeValueResponse>>> GetProductValuesAsync(int productId, CancellationToken ct = default);
    /// <summary>
    /// Values use Set rather than separate create and update calls; the request carries the value
    /// and the product is given by productId.
    /// </summary>
    Task<ApiResult<ProductAttributeValueResponse>> SetProductValueAsync(int productId, SetProductAttributeValueRequest request, CancellationToken ct = default);
    /// <summary>
    /// A product value is deleted by the pair of productId and attributeId, with no separate value
    /// id.
    /// </summary>
    Task<ApiResult<object>> DeleteProductValueAsync(int productId, int attributeId, CancellationToken ct = default);

    // Per-variant values
    Task<ApiResult<List<ProductVariantAttributeValueResponse>>> GetVariantValuesAsync(int variantId, CancellationToken ct = default);
    /// <summary>
    /// The variant calls mirror the product-value calls but are keyed by variantId and use the
    /// variant request and response types.
    /// </summary>
    Task<ApiResult<ProductVariantAttributeValueResponse>> SetVariantValueAsync(int variantId, SetProductVariantAttributeValueRequest request, CancellationToken ct = default);
    /// <summary>
    /// A variant value is deleted by the pair of variantId and attributeId.
    /// </summary>
    Task<ApiResult<object>> DeleteVariantValueAsync(int variantId, int attributeId, CancellationToken ct = default);
}
