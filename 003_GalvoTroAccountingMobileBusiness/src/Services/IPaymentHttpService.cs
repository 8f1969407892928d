/*
 * Declares the asynchronous client contract the mobile business app uses for payment data:
 * payments and their cheque register, each payment's lines, allocations and references,
 * settlements, payment and receipt entries, payment and collection forecasts, and document
 * numbering. Top-level list queries return a PagedResult and take optional search or status text
 * plus page and pageSize, while single-record reads and writes return an ApiResult wrapping a
 * response DTO. Every member takes an optional CancellationToken, so a screen can abandon a
 * request it no longer needs.
 */
using System.Net.Http.Json;
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Payment;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IPaymentHttpService
{
    /// <summary>
    /// The paged queries in this interface share the same defaults: first page 1, 20 items per
    /// page, and a search argument that defaults to null.
    /// </summary>
    Task<PagedResult<PaymentListItem>> GetPaymentsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PaymentResponse>> GetPaymentAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PaymentResponse>> CreatePaymentAsync(CreatePaymentRequest req, CancellationToken ct = default);
    Task<ApiResult<PaymentResponse>> UpdatePaymentAsync(int id, UpdatePaymentRequest req, CancellationToken ct = default);
    /// <summary>
    /// Delete declares no typed payload, only ApiResult&lt;object&gt;, so callers get the wrapper's
    /// outcome but no deleted record back.
    /// </summary>
    Task<ApiResult<object>> DeletePaymentAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Posting and cancelling take only the payment id and return a PaymentResponse, so a caller
    /// can redraw the payment from the result instead of fetching it again.
    /// </summary>
    Task<ApiResult<PaymentResponse>> PostToAccountingAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PaymentResponse>> CancelPaymentAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// The cheque register is filtered by a status string rather than by free-text search.
    /// </summary>
    Task<PagedResult<ChequeRegisterItem>> GetChequeRegisterAsync(string? status = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    /// <summary>
    /// A cheque status change is addressed by the payment id and returns the whole PaymentResponse.
    /// </summary>
    Task<ApiResult<PaymentResponse>> UpdateChequeStatusAsync(int id, UpdateChequeStatusRequest req, CancellationToken ct = default);

    /// <summary>
    /// Lines, allocations and references are child collections keyed by paymentId, and their reads
    /// return an unpaged List inside ApiResult, unlike the top-level lists.
    /// </summary>
    Task<ApiResult<List<PaymentLineListItem>>> GetPaymentLinesAsync(int paymentId, CancellationToken ct = default);
    Task<ApiResult<PaymentLineResponse>> CreatePaymentLineAsync(int paymentId, CreatePaymentLineRequest req, CancellationToken ct = default);

    Task<ApiResult<List<PaymentAllocationListItem>>> GetAllocationsAsync(int paymentId, CancellationToken ct = default);
    Task<ApiResult<PaymentAllocationResponse>> CreateAllocationAsync(int paymentId, CreatePaymentAllocationRequest req, CancellationToken ct = default);

    Task<ApiResult<List<PaymentReferenceListItem>>> GetReferencesAsync(int paymentId, CancellationToken ct = default);
    Task<ApiResult<PaymentReferenceResponse>> CreateReferenceAsync(int paymentId, CreatePaymentReferenceRequest req, CancellationToken ct = default);

    /// <summary>
    /// Settlements, payment entries and receipt entries offer only list and create here, with no
    /// update or delete.
    /// </summary>
    Task<PagedResult<PaymentSettlementListItem>> GetSettlementsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PaymentSettlementResponse>> CreateSettlementAsync(CreatePaymentSettlementRequest req, CancellationToken ct = default);

    Task<PagedResult<PaymentEntryListItem>> GetPaymentEntriesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PaymentEntryResponse>> CreatePaymentEntryAsync(CreatePaymentEntryRequest req, CancellationToken ct = default);

    Task<PagedResult<ReceiptEntryListItem>> GetReceiptEntriesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<ReceiptEntryResponse>> CreateReceiptEntryAsync(CreateReceiptEntryRequest req, CancellationToken ct = default);

    Task<PagedResult<PaymentForecastListItem>> GetPaymentForecastsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PaymentForecastResponse>> GetPaymentForecastAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PaymentForecastResponse>> CreatePaymentForecastAsync(CreatePaymentForecastRequest req, CancellationToken ct = default);
    Task<ApiResult<PaymentForecastResponse>> UpdatePaymentForecastAsync(int id, UpdatePaymentForecastRequest req, CancellationToken ct = default);

    Task<PagedResult<CollectionForecastListItem>> GetCollectionForecastsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<CollectionForecastResponse>> GetCollectionForecastAsync(int id, CancellationToken ct = default);
    Task<ApiResult<CollectionForecastResponse>> CreateCollectionForecastAsync(CreateCollectionForecastRequest req, CancellationToken ct = default);
    Task<ApiResult<CollectionForecastResponse>> UpdateCollectionForecastAsync(int id, UpdateCollectionForecastRequest req, CancellationToken ct = default);

    /// <summary>
    /// The prefix argument has no default, and the result comes back as a string wrapped in
    /// ApiResult rather than as a number.
    /// </summary>
    Task<ApiResult<string>> GetNextDocumentNoAsync(string prefix, CancellationToken ct = default);
}
