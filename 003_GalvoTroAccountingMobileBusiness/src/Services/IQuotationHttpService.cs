/*
 * Declares the client calls for quotations, requests for quotation, dashboard summaries and
 * document import. Unlike the purchase lists, ListQuotationsAsync and ListRfqsAsync give no
 * defaults for page and pageSize, so callers pass both. A quotation reaches an order in steps: a
 * to-order call returns a create-order request for sales or purchase, and
 * MarkQuotationConvertedAsync records the conversion in a separate call.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.DocumentImport;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using GalvoTro.Accounting.Model.DTOs.Purchase;
using GalvoTro.Accounting.Model.DTOs.Quotation;
using GalvoTro.Accounting.Model.DTOs.Sales;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IQuotationHttpService
{
    // Quotations
    Task<PagedResult<QuotationListItem>> ListQuotationsAsync(string? type, string? search, int page, int pageSize, CancellationToken ct = default);
    Task<ApiResult<QuotationResponse>> GetQuotationAsync(int id, CancellationToken ct = default);
    Task<ApiResult<QuotationResponse>> CreateQuotationAsync(SaveQuotationRequest request, CancellationToken ct = default);
    Task<ApiResult<QuotationResponse>> UpdateQuotationAsync(int id, SaveQuotationRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteQuotationAsync(int id, CancellationToken ct = default);
    Task<ApiResult<QuotationResponse>> SetQuotationStatusAsync(int id, QuotationStatusRequest request, CancellationToken ct = default);
    /// <summary>
    /// The type argument is nullable here, as it is in the list call.
    /// </summary>
    Task<ApiResult<string>> NextQuotationNoAsync(string? type, CancellationToken ct = default);
    /// <summary>Downloads the quotation PDF bytes.</summary>
    Task<byte[]> GetQuotationPdfAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// These return a CreateSalesOrderRequest or CreatePurchaseOrderRequest, not a created order,
    /// so the caller gets a request to submit elsewhere.
    /// </summary>
    Task<ApiResult<CreateSalesOrderRequest>> QuotationToSalesOrderAsync(int id, CancellationToken ct = default);
    Task<ApiResult<CreatePurchaseOrderRequest>> QuotationToPurchaseOrderAsync(int id, CancellationToken ct = default);
    Task<ApiResult<object>> MarkQuotationConvertedAsync(int id, MarkConvertedRequest request, CancellationToken ct = default);

    // RFQs & Awarding
    Task<PagedResult<RfqListItem>> ListRfqsAsync(string? search, int page, int pageSize, CancellationToken ct = default);
    Task<ApiResult<RfqResponse>> CreateRfqAsync(SaveRfqRequest request, CancellationToken ct = default);
    /// <summary>
    /// Comparison and awarding both work from the RFQ id; awarding also takes an AwardRfqRequest
    /// and returns an AwardRfqResult.
    /// </summary>
    Task<ApiResult<RfqComparisonResponse>> CompareRfqAsync(int id, CancellationToken ct = default);
    Task<ApiResult<AwardRfqResult>> AwardRfqAsync(int id, AwardRfqRequest request, CancellationToken ct = default);

    // Dashboard
    Task<ApiResult<TodayResponse>> GetTodayAsync(IEnumerable<string>? keys, CancellationToken ct = default);
    Task<ApiResult<CyclesResponse>> GetCyclesAsync(CancellationToken ct = default);

    // Documents
    Task<ApiResult<ImportDraft>> AnalyzeDocumentAsync(byte[] bytes, string fileName, string contentType, string documentType, CancellationToken ct = default);
    Task<ApiResult<ConvertImportResult>> ConvertImportAsync(ImportDraft draft, CancellationToken ct = default);
    Task<ApiResult<ImportDraft>> RecalculateImportAsync(ImportDraft draft, CancellationToken ct = default);
    /// <summary>
    /// This call uses its own request and result types, separate from the draft calls above.
    /// </summary>
    Task<ApiResult<CreateMissingResult>> CreateMissingAsync(CreateMissingRequest request, CancellationToken ct = default);
}
