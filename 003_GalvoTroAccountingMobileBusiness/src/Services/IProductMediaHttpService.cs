/*
 * Declares the client calls for a product's media: an image, document or video file from the
 * browser is uploaded to a string result, and image and document records are read, created,
 * updated and deleted under a product id. The upload calls take an IBrowserFile, while the record
 * calls take request objects, so these signatures keep uploading a file and saving a record as
 * separate calls.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IProductMediaHttpService
{
    /// <summary>
    /// The three upload methods differ only in name; each returns its string payload inside an
    /// ApiResult.
    /// </summary>
    Task<ApiResult<string>> UploadImageAsync(Microsoft.AspNetCore.Components.Forms.IBrowserFile file, CancellationToken ct = default);
    Task<ApiResult<string>> UploadDocumentAsync(Microsoft.AspNetCore.Components.Forms.IBrowserFile file, CancellationToken ct = default);
    Task<ApiResult<string>> UploadVideoAsync(Microsoft.AspNetCore.Components.Forms.IBrowserFile file, CancellationToken ct = default);
    Task<ApiResult<List<ProductImageResponse>>> GetImagesAsync(int productId, CancellationToken ct = default);
    Task<ApiResult<ProductImageResponse>> CreateImageAsync(int productId, CreateProductImageRequest request, CancellationToken ct = default);
    /// <summary>
    /// Update and delete address a record by both the owning productId and the record's own id.
    /// </summary>
    Task<ApiResult<ProductImageResponse>> UpdateImageAsync(int productId, int id, UpdateProductImageRequest request, CancellationToken ct = default);
    /// <summary>
    /// Delete returns ApiResult&lt;object&gt;, so it carries no typed payload.
    /// </summary>
    Task<ApiResult<object>> DeleteImageAsync(int productId, int id, CancellationToken ct = default);
    Task<ApiResult<List<ProductDocumentResponse>>> GetDocumentsAsync(int productId, CancellationToken ct = default);
    Task<ApiResult<ProductDocumentResponse>> CreateDocumentAsync(int productId, CreateProductDocumentRequest request, CancellationToken ct = default);
    Task<ApiResult<ProductDocumentResponse>> UpdateDocumentAsync(int productId, int id, UpdateProductDocumentRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteDocumentAsync(int productId, int id, CancellationToken ct = default);
    /// <summary>
    /// Document types take no product id, so this list is not tied to one product.
    /// </summary>
    Task<ApiResult<List<ProductDocumentTypeResponse>>> GetDocumentTypesAsync(CancellationToken ct = default);
}
