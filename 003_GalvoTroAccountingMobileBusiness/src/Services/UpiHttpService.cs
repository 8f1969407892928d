/*
 * Calls the UPI collection routes to fetch, create and cancel a collection, and uploads a payment
 * proof image as a multipart form.
 */
using System.Net.Http.Headers;
using GalvoTro.Accounting.Model.DTOs.Upi;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class UpiHttpService : IUpiHttpService
{
    private readonly IApiClient _api;
    private const string U = "api/upi/collections";

    public UpiHttpService(IApiClient api) => _api = api;

    public Task<GalvoTro.Accounting.Mobile.BusinessApp.Models.ApiResult<UpiCollectionDto>> GetAsync(int id, CancellationToken ct)
        => _api.GetAsync<UpiCollectionDto>($"{U}/{id}", ct);

    public Task<GalvoTro.Accounting.Mobile.BusinessApp.Models.ApiResult<UpiCollectionDto>> CreateAsync(CreateUpiCollectionRequest request, CancellationToken ct)
        => _api.PostAsync<UpiCollectionDto>(U, request, ct);

    public Task<GalvoTro.Accounting.Mobile.BusinessApp.Models.ApiResult<UpiCollectionDto>> CancelAsync(int id, CancellationToken ct)
        => _api.PostAsync<UpiCollectionDto>($"{U}/{id}/cancel", new { }, ct);

    public async Task<GalvoTro.Accounting.Mobile.BusinessApp.Models.ApiResult<UpiCollectionDto>> AddProofAsync(
        int id, byte[] picture, string? fileName, string? contentType, CancellationToken ct)
    {
        // The form is disposed only when the method ends, which is after the awaited upload, so it
        // stays readable while being sent.
        using var content = new MultipartFormDataContent();
        var binary = new ByteArrayContent(picture);
        // A null or unparsable content type falls back to application/octet-stream; a value such
        // as "image/jpeg" is kept as given.
        binary.Headers.ContentType = MediaTypeHeaderValue.TryParse(contentType, out var mt)
            ? mt
            : new MediaTypeHeaderValue("application/octet-stream");
        // The part is posted under the field name file, and a blank file name becomes payment.png
        // whatever the image type.
        content.Add(binary, "file", string.IsNullOrWhiteSpace(fileName) ? "payment.png" : fileName);
        return await _api.PostMultipartAsync<UpiCollectionDto>($"{U}/{id}/proofs", content, ct);
    }
}
