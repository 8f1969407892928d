/*
 * Typed client for the BI endpoints: reference-data status, refresh and lookups under api/bi/data,
 * and a batch import flow under api/bi/import. Uploading a file starts a batch and returns a
 * review, and later calls address that batch by its long id to fetch the review, change it, page
 * through its rows, commit it or undo it. Rules and past batches are read separately, and the only
 * state held is the IApiClient.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Intelligence;
using System.Net.Http.Headers;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>HTTP client for BI-Data (analytics import + reference data).</summary>
public sealed class BiDataHttpService : IBiDataHttpService
{
    /// <summary>
    /// 52428800 is 50 × 1024 × 1024 bytes; the constant is public, and UploadAsync does not check
    /// it itself.
    /// </summary>
    public const long MaxFileBytes = 52428800; // 50 MB
    private const string Data = "api/bi/data";
    private const string Import = "api/bi/import";
    private readonly IApiClient _api;
    public BiDataHttpService(IApiClient api) => _api = api;

    public Task<ApiResult<BiDataStatus?>> GetStatusAsync(CancellationToken ct) => _api.GetAsync<BiDataStatus>($"{Data}/status", ct);
    public Task<ApiResult<BiDataStatus?>> RefreshAsync(CancellationToken ct) => _api.PostAsync<BiDataStatus>($"{Data}/refresh", null, ct);
    /// <summary>
    /// kind is appended to the path as given; id is formatted with the invariant culture, and
    /// either query entry may be null.
    /// </summary>
    public Task<ApiResult<List<BiLookupItem>?>> LookupAsync(string kind, string? search, long? id, CancellationToken ct) =>
        _api.GetAsync<List<BiLookupItem>>(_api.BuildQuery($"{Data}/lookup/" + kind, new() { ["q"] = search, ["id"] = id?.ToString(System.Globalization.CultureInfo.InvariantCulture) }), ct);

    /// <summary>
    /// format is placed into the query string as given, without going through BuildQuery.
    /// </summary>
    public Task<ApiResult<List<BiImportField>?>> GetFieldsAsync(string format, CancellationToken ct) => _api.GetAsync<List<BiImportField>>($"{Import}/fields?format={format}", ct);
    /// <summary>
    /// The template comes back as raw bytes rather than an ApiResult.
    /// </summary>
    public Task<byte[]> GetTemplateAsync(string format, CancellationToken ct) => _api.GetBytesAsync($"{Import}/template?format={format}", ct);

    /// <summary>
    /// The file part is always labelled application/octet-stream whatever its type, and format
    /// travels as a separate form field.
    /// </summary>
    public async Task<ApiResult<BiImportReview?>> UploadAsync(Stream file, string fileName, string format, string? defaultType, CancellationToken ct) {
        // Disposing this content also disposes the StreamContent and the caller's stream, so that
        // stream cannot be reused after the call.
        using var content = new MultipartFormDataContent();
        var fileContent = new StreamContent(file);
        fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        content.Add(fileContent, "file", fileName);
        content.Add(new StringContent(format), "format");
        // defaultType is sent only when it has non-whitespace text.
        if (!string.IsNullOrWhiteSpace(defaultType)) content.Add(new StringContent(defaultType), "defaultType");
        return await _api.PostMultipartAsync<BiImportReview>(Import, content, ct);
    }

    public Task<ApiResult<BiImportReview?>> GetReviewAsync(long batchId, CancellationToken ct) => _api.GetAsync<BiImportReview>($"{Import}/{batchId}", ct);
    public Task<ApiResult<BiImportReview?>> ChangeAsync(long batchId, BiImportChange change, CancellationToken ct) => _api.PutAsync<BiImportReview>($"{Import}/{batchId}", change, ct);
    public Task<PagedResult<BiImportRow>> GetRowsAsync(long batchId, string? status, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<BiImportRow>(_api.BuildQuery($"{Import}/{batchId}/rows", new() { ["status"] = status, ["page"] = page.ToString(System.Globalization.CultureInfo.InvariantCulture), ["pageSize"] = pageSize.ToString(System.Globalization.CultureInfo.InvariantCulture) }), ct);
    /// <summary>
    /// replacePeriod travels in a BiImportCommit body.
    /// </summary>
    public Task<ApiResult<BiImportBatchItem?>> CommitAsync(long batchId, bool replacePeriod, CancellationToken ct) => _api.PostAsync<BiImportBatchItem>($"{Import}/{batchId}/commit", new BiImportCommit { ReplacePeriod = replacePeriod }, ct);
    public Task<ApiResult<BiImportBatchItem?>> UndoAsync(long batchId, CancellationToken ct) => _api.PostAsync<BiImportBatchItem>($"{Import}/{batchId}/undo", null, ct);
    public Task<ApiResult<List<BiImportBatchItem>?>> GetBatchesAsync(CancellationToken ct) => _api.GetAsync<List<BiImportBatchItem>>(Import + "/batches", ct);
    public Task<ApiResult<List<BiDataRuleItem>?>> GetRulesAsync(CancellationToken ct) => _api.GetAsync<List<BiDataRuleItem>>(Import + "/rules", ct);
    public Task<ApiResult<object?>> DeleteRuleAsync(int ruleId, CancellationToken ct) => _api.DeleteAsync<object>($"{Import}/rules/{ruleId}", ct);
}
