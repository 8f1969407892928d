/*
 * Declares the asynchronous Bi Data operations. Migration batches are keyed by long batch ids and
 * saved mapping rules by int ids. Most calls return ApiResult-wrapped DTOs, while row listing
 * returns a bare PagedResult and the template download returns raw bytes.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Net.Http.Headers;
using System.IO.Compression;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Intelligence;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Bi Data admin: status/refresh, lookup, batches + the generic-migration upload/review/rows/commit/undo.</summary>
public interface IBiDataHttpService
{
    Task<ApiResult<BiDataStatus?>> GetStatusAsync(CancellationToken ct = default);
    Task<ApiResult<BiDataStatus?>> RefreshAsync(CancellationToken ct = default);
    Task<ApiResult<List<BiLookupItem>?>> LookupAsync(string kind, string search, long? id = null, CancellationToken ct = default);

    // Migration
    Task<ApiResult<List<BiImportField>?>> GetFieldsAsync(string format, CancellationToken ct = default);
    /// <summary>
    /// The template comes back as a plain byte array with no ApiResult, so there is no result
    /// status to inspect.
    /// </summary>
    Task<byte[]> GetTemplateAsync(string format, CancellationToken ct = default);
    /// <summary>
    /// Unlike the banking upload, this takes a Stream with its file name, plus the format and a
    /// default type as strings.
    /// </summary>
    Task<ApiResult<BiImportReview?>> UploadAsync(Stream file, string fileName, string format, string defaultType, CancellationToken ct = default);
    Task<ApiResult<BiImportReview?>> GetReviewAsync(long batchId, CancellationToken ct = default);
    Task<ApiResult<BiImportReview?>> ChangeAsync(long batchId, BiImportChange change, CancellationToken ct = default);
    Task<PagedResult<BiImportRow>> GetRowsAsync(long batchId, string? status, int page, int pageSize, CancellationToken ct = default);
    /// <summary>
    /// replacePeriod is passed as a flag, and both commit and undo return the batch item.
    /// </summary>
    Task<ApiResult<BiImportBatchItem?>> CommitAsync(long batchId, bool replacePeriod, CancellationToken ct = default);
    Task<ApiResult<BiImportBatchItem?>> UndoAsync(long batchId, CancellationToken ct = default);
    Task<ApiResult<List<BiImportBatchItem>?>> GetBatchesAsync(CancellationToken ct = default);

    // Saved column-mapping rules
    Task<ApiResult<List<BiDataRuleItem>?>> GetRulesAsync(CancellationToken ct = default);
    Task<ApiResult<object?>> DeleteRuleAsync(int ruleId, CancellationToken ct = default);
}
