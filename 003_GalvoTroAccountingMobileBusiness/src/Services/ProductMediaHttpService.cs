/*
 * Sends product media to the API. Browser-picked files are uploaded as multipart form data to one
 * of three upload endpoints, each with its own size cap, and the string the API returns is handed
 * back to the caller. Separately, images and documents attached to a product are listed, created,
 * updated and deleted through JSON calls on the shared IApiClient, and document types are read
 * from their own list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;
using Microsoft.AspNetCore.Components.Forms;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class ProductMediaHttpService : IProductMediaHttpService
{
    private readonly IApiClient _api;

    public ProductMediaHttpService(IApiClient api) => _api = api;

    // ── Upload ──────────────────────────────────────────────────────────────
    private async Task<ApiResult<string>> UploadAsync(IBrowserFile file, string endpoint, long maxAllowedSize, CancellationToken ct)
    {
        // The method awaits inside the using instead of returning the client's task, because
        // returning it would dispose the form content before the request had been sent.
        using var content = new MultipartFormDataContent();
        // OpenReadStream enforces maxAllowedSize, so a file larger than the cap makes reading fail
        // with an exception rather than being cut short. The stream then belongs to the multipart
        // content, which disposes it along with its parts.
        var streamContent = new StreamContent(file.OpenReadStream(maxAllowedSize, ct));
        // The part carries the content type the browser reported for the file, or a generic
        // binary type when the browser reported none.
        streamContent.Headers.ContentType = new MediaTypeHeaderValue(
            string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
        // The part is named "file" and carries the browser's file name as its file name.
        content.Add(streamContent, "file", file.Name);
        
        return await _api.PostMultipartAsync<string>(endpoint, content, ct);
    }

    /// <summary>
    /// Caps are binary megabytes: 5 * 1024 * 1024 is 5,242,880 bytes for images, while documents
    /// allow 15,728,640 and videos 104,857,600.
    /// </summary>
    public Task<ApiResult<string>> UploadImageAsync(IBrowserFile file, CancellationToken ct)
        => UploadAsync(file, "api/product-media/upload-image", 5 * 1024 * 1024, ct);

    public Task<ApiResult<string>> UploadDocumentAsync(IBrowserFile file, CancellationToken ct)
        => UploadAsync(file, "api/product-media/upload-document", 15 * 1024 * 1024, ct);

    public Task<ApiResult<string>> UploadVideoAsync(IBrowserFile file, CancellationToken ct)
        => UploadAsync(file, "api/product-media/upload-video", 100 * 1024 * 1024, ct);

    // ── Images ──────────────────────────────────────────────────────────────
    public Task<ApiResult<List<ProductImageResponse>>> GetImagesAsync(int productId, CancellationToken ct)
        => _api.GetAsync<List<ProductImageResponse>>($"api/products/{productId}/images", ct);

    /// <summary>
    /// Image and document records go as JSON bodies through PostAsync and PutAsync, not through the
    /// multipart path used for uploads.
    /// </summary>
    public Task<ApiResult<ProductImageResponse>> CreateImageAsync(int productId, CreateProductImageRequest request, CancellationToken ct)
        => _api.PostAsync<ProductImageResponse>($"api/products/{productId}/images", request, ct);

    public Task<ApiResult<ProductImageResponse>> UpdateImageAsync(int productId, int id, UpdateProductImageRequest request, CancellationToken ct)
        => _api.PutAsync<ProductImageResponse>($"api/products/{productId}/images/{id}", request, ct);

    public Task<ApiResult<object>> DeleteImageAsync(int productId, int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"api/products/{productId}/images/{id}", ct);

    // ── Documents ───────────────────────────────────────────────────────────
    public Task<ApiResult<List<ProductDocumentResponse>>> GetDocumentsAsync(int productId, CancellationToken ct)
        => _api.GetAsync<List<ProductDocumentResponse>>($"api/products/{productId}/documents", ct);

    public Task<ApiResult<ProductDocumentResponse>> CreateDocumentAsync(int productId, CreateProductDocumentRequest request, CancellationToken ct)
        => _api.PostAsync<ProductDocumentResponse>($"api/products/{productId}/documents", request, ct);

    public Task<ApiResult<ProductDocumentResponse>> UpdateDocumentAsync(int productId, int id, UpdateProductDocumentRequest request, CancellationToken ct)
        => _api.PutAsync<ProductDocumentResponse>($"api/products/{productId}/documents/{id}", request, ct);

    public Task<ApiResult<object>> DeleteDocumentAsync(int productId, int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"api/products/{productId}/documents/{id}", ct);

    // ── Document Types ──────────────────────────────────────────────────────
    public Task<ApiResult<List<ProductDocumentTypeResponse>>> GetDocumentTypesAsync(CancellationToken ct)
        => _api.GetAsync<List<ProductDocumentTypeResponse>>("api/product-document-types", ct);
}
