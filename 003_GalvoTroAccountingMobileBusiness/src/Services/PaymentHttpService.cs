    /*
     * Wraps the server's payments API for the mobile app. Each public method builds one route
     * under api/payments and returns the matching IApiClient task without awaiting it, so results
     * and errors reach the caller unchanged. List screens use the paged GET calls, which send
     * search, page and pageSize as query values. Single records and their child lines, allocations
     * and references are reached by numeric id. The injected client is the only state, and no call
     * depends on another being made first.
     */
    using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Payment;
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Payments API client over /api/payments.
/// </summary>
public sealed class PaymentHttpService : IPaymentHttpService
{
    /// <summary>
    /// Every request goes through this one injected client, which does the routing, serialising and
    /// result wrapping.
    /// </summary>
    private readonly IApiClient _api;
    public PaymentHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// Route prefix used by the id-based calls. The create and paged calls below write the same
    /// prefix out literally instead.
    /// </summary>
    private const string Base = "api/payments";

    /// <summary>
    /// Puts ep after "api/payments/" and passes search, page and pageSize to BuildQuery as strings.
    /// For example, ep "forecasts", page 2 and pageSize 20 give the path api/payments/forecasts
    /// with those three values attached.
    /// </summary>
    private string Q(string ep, string? search, int page, int pageSize)
        => _api.BuildQuery($"api/payments/{ep}", new Dictionary<string, string?>
        { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() });

    /// <summary>
    /// Q with an empty endpoint leaves a path ending in "api/payments/". Replace turns the "/?"
    /// that forms where the query is joined on into "?", so the list is requested from api/payments
    /// itself.
    /// </summary>
    public Task<PagedResult<PaymentListItem>> GetPaymentsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<PaymentListItem>(Q("", search, page, pageSize).Replace("/?", "?"), ct);

    public Task<ApiResult<PaymentResponse>> GetPaymentAsync(int id, CancellationToken ct) => _api.GetAsync<PaymentResponse>($"{Base}/{id}", ct);
    public Task<ApiResult<PaymentResponse>> CreatePaymentAsync(CreatePaymentRequest req, CancellationToken ct) => _api.PostAsync<PaymentResponse>(Base, req, ct);
    public Task<ApiResult<PaymentResponse>> UpdatePaymentAsync(int id, UpdatePaymentRequest req, CancellationToken ct) => _api.PutAsync<PaymentResponse>($"{Base}/{id}", req, ct);
    /// <summary>
    /// The typed result is object because only success or failure matters here, not the body.
    /// </summary>
    public Task<ApiResult<object>> DeletePaymentAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/{id}", ct);
    /// <summary>
    /// PostAsync needs a body, so an empty anonymous object is sent and the route alone names the
    /// action. CancelPaymentAsync below follows the same pattern.
    /// </summary>
    public Task<ApiResult<PaymentResponse>> PostToAccountingAsync(int id, CancellationToken ct) => _api.PostAsync<PaymentResponse>($"{Base}/{id}/post", new { }, ct);
    public Task<ApiResult<PaymentResponse>> CancelPaymentAsync(int id, CancellationToken ct) => _api.PostAsync<PaymentResponse>($"{Base}/{id}/cancel", new { }, ct);

    /// <summary>
    /// Filters by cheque status, not by search text, so it calls BuildQuery directly instead of
    /// going through Q.
    /// </summary>
    public Task<PagedResult<ChequeRegisterItem>> GetChequeRegisterAsync(string? status, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<ChequeRegisterItem>(_api.BuildQuery("api/payments/cheque-register", new Dictionary<string, string?>
        { ["status"] = status, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);
    /// <summary>
    /// Posts the new cheque status to the payment's own cheque-status route and returns the updated
    /// payment.
    /// </summary>
    public Task<ApiResult<PaymentResponse>> UpdateChequeStatusAsync(int id, UpdateChequeStatusRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentResponse>($"{Base}/{id}/cheque-status", req, ct);

    /// <summary>
    /// The line, allocation and reference calls all nest under one payment id. Their GETs return
    /// plain lists, not paged results.
    /// </summary>
    public Task<ApiResult<List<PaymentLineListItem>>> GetPaymentLinesAsync(int paymentId, CancellationToken ct)
        => _api.GetAsync<List<PaymentLineListItem>>($"{Base}/{paymentId}/lines", ct);
    public Task<ApiResult<PaymentLineResponse>> CreatePaymentLineAsync(int paymentId, CreatePaymentLineRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentLineResponse>($"{Base}/{paymentId}/lines", req, ct);

    public Task<ApiResult<List<PaymentAllocationListItem>>> GetAllocationsAsync(int paymentId, CancellationToken ct)
        => _api.GetAsync<List<PaymentAllocationListItem>>($"{Base}/{paymentId}/allocations", ct);
    public Task<ApiResult<PaymentAllocationResponse>> CreateAllocationAsync(int paymentId, CreatePaymentAllocationRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentAllocationResponse>($"{Base}/{paymentId}/allocations", req, ct);

    public Task<ApiResult<List<PaymentReferenceListItem>>> GetReferencesAsync(int paymentId, CancellationToken ct)
        => _api.GetAsync<List<PaymentReferenceListItem>>($"{Base}/{paymentId}/references", ct);
    public Task<ApiResult<PaymentReferenceResponse>> CreateReferenceAsync(int paymentId, CreatePaymentReferenceRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentReferenceResponse>($"{Base}/{paymentId}/references", req, ct);

    /// <summary>
    /// The endpoint is not empty, so the query joins onto "settlements" and no Replace is needed.
    /// The entry and forecast lists below work the same way.
    /// </summary>
    public Task<PagedResult<PaymentSettlementListItem>> GetSettlementsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<PaymentSettlementListItem>(Q("settlements", search, page, pageSize), ct);
    public Task<ApiResult<PaymentSettlementResponse>> CreateSettlementAsync(CreatePaymentSettlementRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentSettlementResponse>("api/payments/settlements", req, ct);

    public Task<PagedResult<PaymentEntryListItem>> GetPaymentEntriesAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<PaymentEntryListItem>(Q("payment-entries", search, page, pageSize), ct);
    public Task<ApiResult<PaymentEntryResponse>> CreatePaymentEntryAsync(CreatePaymentEntryRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentEntryResponse>("api/payments/payment-entries", req, ct);

    public Task<PagedResult<ReceiptEntryListItem>> GetReceiptEntriesAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<ReceiptEntryListItem>(Q("receipt-entries", search, page, pageSize), ct);
    public Task<ApiResult<ReceiptEntryResponse>> CreateReceiptEntryAsync(CreateReceiptEntryRequest req, CancellationToken ct)
        => _api.PostAsync<ReceiptEntryResponse>("api/payments/receipt-entries", req, ct);

    public Task<PagedResult<PaymentForecastListItem>> GetPaymentForecastsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<PaymentForecastListItem>(Q("forecasts", search, page, pageSize), ct);
    /// <summary>
    /// Single forecasts are read and updated by id under the forecasts sub-route. Collection
    /// forecasts below mirror this.
    /// </summary>
    public Task<ApiResult<PaymentForecastResponse>> GetPaymentForecastAsync(int id, CancellationToken ct)
        => _api.GetAsync<PaymentForecastResponse>($"{Base}/forecasts/{id}", ct);
    public Task<ApiResult<PaymentForecastResponse>> CreatePaymentForecastAsync(CreatePaymentForecastRequest req, CancellationToken ct)
        => _api.PostAsync<PaymentForecastResponse>("api/payments/forecasts", req, ct);
    public Task<ApiResult<PaymentForecastResponse>> UpdatePaymentForecastAsync(int id, UpdatePaymentForecastRequest req, CancellationToken ct)
        => _api.PutAsync<PaymentForecastResponse>($"{Base}/forecasts/{id}", req, ct);

    public Task<PagedResult<CollectionForecastListItem>> GetCollectionForecastsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<CollectionForecastListItem>(Q("collection-forecasts", search, page, pageSize), ct);
    public Task<ApiResult<CollectionForecastResponse>> GetCollectionForecastAsync(int id, CancellationToken ct)
        => _api.GetAsync<CollectionForecastResponse>($"{Base}/collection-forecasts/{id}", ct);
    public Task<ApiResult<CollectionForecastResponse>> CreateCollectionForecastAsync(CreateCollectionForecastRequest req, CancellationToken ct)
        => _api.PostAsync<CollectionForecastResponse>("api/payments/collection-forecasts", req, ct);
    public Task<ApiResult<CollectionForecastResponse>> UpdateCollectionForecastAsync(int id, UpdateCollectionForecastRequest req, CancellationToken ct)
        => _api.PutAsync<CollectionForecastResponse>($"{Base}/collection-forecasts/{id}", req, ct);

    /// <summary>
    /// Sends the prefix as the only query value and returns the next document number as a plain
    /// string result.
    /// </summary>
    public Task<ApiResult<string>> GetNextDocumentNoAsync(string prefix, CancellationToken ct)
        => _api.GetAsync<string>($"api/payments/next-doc-no?prefix={prefix}", ct);
}
