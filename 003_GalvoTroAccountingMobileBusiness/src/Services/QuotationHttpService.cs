/*
 * Wraps a quotation, RFx, dashboard and document-import HTTP API by turning each call into a
 * request through the injected IApiClient and returning that client's task as is, so results
 * arrive wrapped in ApiResult, PagedResult or raw bytes. The only state is the client and fixed
 * route prefixes. For the Today endpoint, the keys are comma-joined and escaped as a single query
 * value. In the import flow, analysis returns an ImportDraft that the caller can send back for
 * recalculation or conversion.
 */
using System.Net.Http.Headers;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using GalvoTro.Accounting.Model.DTOs.DocumentImport;
using GalvoTro.Accounting.Model.DTOs.Quotation;
using GalvoTro.Accounting.Model.DTOs.Purchase;
using GalvoTro.Accounting.Model.DTOs.Sales;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

// Quotation / RFx API
public sealed class QuotationHttpService : IQuotationHttpService
{
    /// <summary>
    /// The client does all transport, serialization and error wrapping; this class only picks
    /// routes, verbs and payloads.
    /// </summary>
    private readonly IApiClient _api;
    public QuotationHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// These route prefixes are joined to ids and sub-paths below; RFx routes use the literal
    /// "api/Rfq" instead.
    /// </summary>
    private const string Q = "api/Quotation";
    private const string D = "api/Dashboard";
    private const string I = "api/DocumentImport";

    // --- Quotation ---

    public Task<PagedResult<QuotationListItem>> ListQuotationsAsync(string type, string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<QuotationListItem>(_api.BuildQuery(Q, new() { ["type"] = type, ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);

    public Task<ApiResult<QuotationResponse>> GetQuotationAsync(int id, CancellationToken ct) => _api.GetAsync<QuotationResponse>($"{Q}/{id}", ct);
    public Task<ApiResult<QuotationResponse>> CreateQuotationAsync(SaveQuotationRequest request, CancellationToken ct) => _api.PostAsync<QuotationResponse>(Q, request, ct);
    public Task<ApiResult<QuotationResponse>> UpdateQuotationAsync(int id, SaveQuotationRequest request, CancellationToken ct) => _api.PutAsync<QuotationResponse>($"{Q}/{id}", request, ct);
    public Task<ApiResult<object?>> DeleteQuotationAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Q}/{id}", ct);
    public Task<ApiResult<QuotationResponse>> SetQuotationStatusAsync(int id, QuotationStatusRequest request, CancellationToken ct) =>
        _api.PostAsync<QuotationResponse>($"{Q}/{id}/status", request, ct);
    public Task<ApiResult<string>> NextQuotationNoAsync(string type, CancellationToken ct) =>
        _api.GetAsync<string>($"{Q}/next-no?type={type}", ct);
    /// <summary>
    /// This returns the PDF content as a bare byte array rather than an ApiResult.
    /// </summary>
    public Task<byte[]> GetQuotationPdfAsync(int id, CancellationToken ct) => _api.GetBytesAsync($"{Q}/{id}/pdf", ct);

    // conversion previews + linking
    public Task<ApiResult<CreateSalesOrderRequest>> QuotationToSalesOrderAsync(int id, CancellationToken ct) =>
        _api.GetAsync<CreateSalesOrderRequest>($"{Q}/{id}/to-sales-order", ct);
    /// <summary>
    /// The conversion previews are GET calls that return a prefilled order request, not a created
    /// order. Marking the quotation as converted is a separate POST.
    /// </summary>
    public Task<ApiResult<CreatePurchaseOrderRequest>> QuotationToPurchaseOrderAsync(int id, CancellationToken ct) =>
        _api.GetAsync<CreatePurchaseOrderRequest>($"{Q}/{id}/to-purchase-order", ct);
    public Task<ApiResult<object?>> MarkQuotationConvertedAsync(int id, MarkConvertedRequest request, CancellationToken ct) =>
        _api.PostAsync<object>($"{Q}/{id}/mark-converted", request, ct);

    // --- RFx ---

    public Task<PagedResult<RfqListItem>> ListRfqsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<RfqListItem>(_api.BuildQuery("api/Rfq", new() { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);

    public Task<ApiResult<RfqResponse>> CreateRfqAsync(SaveRfqRequest request, CancellationToken ct) => _api.PostAsync<RfqResponse>("api/Rfq", request, ct);
    public Task<ApiResult<RfqComparisonResponse>> CompareRfqAsync(int id, CancellationToken ct) => _api.GetAsync<RfqComparisonResponse>($"api/Rfq/{id}/comparison", ct);
    public Task<ApiResult<AwardRfqResult>> AwardRfqAsync(int id, AwardRfqRequest request, CancellationToken ct) => _api.PostAsync<AwardRfqResult>($"api/Rfq/{id}/award", request, ct);

    // --- Home Today / Cycles ---
    public Task<ApiResult<TodayResponse>> GetTodayAsync(IEnumerable<string> keys, CancellationToken ct) =>
        _api.GetAsync<TodayResponse>($"{D}/today?keys=" + Uri.EscapeDataString(string.Join(',', keys)), ct);
    /// <summary>
    /// This takes no parameters; only the cancellation token is forwarded.
    /// </summary>
    public Task<ApiResult<CyclesResponse>> GetCyclesAsync(CancellationToken ct) => _api.GetAsync<CyclesResponse>($"{D}/cycles", ct);

    // --- Doc → Transaction import ---

    public Task<ApiResult<ImportDraft>> AnalyzeDocumentAsync(byte[] bytes, string fileName, string? contentType, string documentType, CancellationToken ct)
    {
        // The multipart body holds two parts, the file bytes and the documentType text field.
        var form = new MultipartFormDataContent();
        var filePart = new ByteArrayContent(bytes);
        // A null, empty or whitespace content type falls back to application/octet-stream, so the
        // file part always carries a media type.
        filePart.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrWhiteSpace(contentType) ? "application/octet-stream" : contentType);
        // The part is named "file" and keeps the caller's file name.
        form.Add(filePart, "file", fileName);
        form.Add(new StringContent(documentType), "documentType");
        return _api.PostMultipartAsync<ImportDraft>($"{I}/analyze", form, ct);
    }

    /// <summary>
    /// The whole draft, including any edits, is posted, and the server's recalculated draft comes
    /// back in its place.
    /// </summary>
    public Task<ApiResult<ImportDraft>> RecalculateImportAsync(ImportDraft draft, CancellationToken ct) =>
        _api.PostAsync<ImportDraft>($"{I}/recalculate", draft, ct);
    /// <summary>
    /// This sends only the CreateMissingRequest, not a draft.
    /// </summary>
    public Task<ApiResult<CreateMissingResult>> CreateMissingAsync(CreateMissingRequest request, CancellationToken ct) =>
        _api.PostAsync<CreateMissingResult>($"{I}/create-missing", request, ct);
    /// <summary>
    /// Conversion posts the full draft and returns a ConvertImportResult instead of another draft.
    /// </summary>
    public Task<ApiResult<ConvertImportResult>> ConvertImportAsync(ImportDraft draft, CancellationToken ct) =>
        _api.PostAsync<ConvertImportResult>($"{I}/convert", draft, ct);
}
