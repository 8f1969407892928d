    /*
     * Wraps the point-of-sale API for the mobile app. Each method maps to one route under api/Pos,
     * except the invoice PDF, which is fetched from api/Sales. The calls cover counters and
     * sessions, product and customer lookup, quick adds, cash and dues entries, bills with returns
     * and voids, and held bills. Optional filters go through BuildQuery, and path values are
     * placed directly in the route. The injected client is the only state, and every method
     * returns its task unawaited.
     */
    using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Pos;
namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// POS over /api/Pos.
/// </summary>
public sealed class PosHttpService : IPosHttpService
{
    /// <summary>
    /// Single shared client used by every call. No other state is kept between calls.
    /// </summary>
    private readonly IApiClient _api;
    public PosHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// Route prefix for all POS calls. Its capital P is kept in the URL as written.
    /// </summary>
    private const string P = "api/Pos";

    public Task<ApiResult<List<PosCounterDto>>> GetCountersAsync(CancellationToken ct)
        => _api.GetAsync<List<PosCounterDto>>($"{P}/counters", ct);

    public Task<ApiResult<PosSessionDto>> GetCurrentSessionAsync(CancellationToken ct)
        => _api.GetAsync<PosSessionDto>($"{P}/session/current", ct);

    public Task<ApiResult<PosSessionDto>> OpenSessionAsync(OpenPosSessionRequest request, CancellationToken ct)
        => _api.PostAsync<PosSessionDto>($"{P}/session/open", request, ct);

    /// <summary>
    /// Closing is addressed by session id and returns a summary DTO, the same type that
    /// GetSessionSummaryAsync reads.
    /// </summary>
    public Task<ApiResult<PosSessionSummaryDto>> CloseSessionAsync(int sessionId, ClosePosSessionRequest request, CancellationToken ct)
        => _api.PostAsync<PosSessionSummaryDto>($"{P}/session/{sessionId}/close", request, ct);

    public Task<ApiResult<PosSessionSummaryDto>> GetSessionSummaryAsync(int sessionId, CancellationToken ct)
        => _api.GetAsync<PosSessionSummaryDto>($"{P}/session/{sessionId}/summary", ct);

    /// <summary>
    /// The search text goes in as q and take caps the result count. The reply is a plain list,
    /// unlike the paged catalog below.
    /// </summary>
    public Task<ApiResult<List<PosProductDto>>> LookupProductsAsync(string? query, int take, CancellationToken ct)
        => _api.GetAsync<List<PosProductDto>>(_api.BuildQuery($"{P}/products/lookup", new Dictionary<string, string?>
            { ["q"] = query, ["take"] = take.ToString() }), ct);

    /// <summary>
    /// Pages through the whole catalog with page and pageSize, returning a PagedResult rather than
    /// an ApiResult list.
    /// </summary>
    public Task<PagedResult<PosProductDto>> GetCatalogPageAsync(int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<PosProductDto>(_api.BuildQuery($"{P}/products/catalog", new Dictionary<string, string?>
            { ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);

    public Task<ApiResult<PosCustomerDto>> GetWalkInAsync(CancellationToken ct)
        => _api.GetAsync<PosCustomerDto>($"{P}/customers/walkin", ct);

    public Task<ApiResult<List<PosCustomerDto>>> LookupCustomersAsync(string? query, CancellationToken ct)
        => _api.GetAsync<List<PosCustomerDto>>(_api.BuildQuery($"{P}/customers/lookup", new Dictionary<string, string?>
            { ["q"] = query }), ct);

    public Task<ApiResult<List<PosLookupItem>>> GetTaxOptionsAsync(CancellationToken ct)
        => _api.GetAsync<List<PosLookupItem>>($"{P}/products/tax-options", ct);

    public Task<ApiResult<PosProductDto>> QuickAddItemAsync(PosQuickItemRequest request, CancellationToken ct)
        => _api.PostAsync<PosProductDto>($"{P}/products/quick", request, ct);

    public Task<ApiResult<PosCustomerDto>> QuickAddCustomerAsync(PosQuickCustomerRequest request, CancellationToken ct)
        => _api.PostAsync<PosCustomerDto>($"{P}/customers/quick", request, ct);

    /// <summary>
    /// A null categoryId is passed to BuildQuery as a null value, not as a string, while take is
    /// always sent.
    /// </summary>
    public Task<ApiResult<PosTilesResponse>> GetTilesAsync(int? categoryId, int take, CancellationToken ct)
        => _api.GetAsync<PosTilesResponse>(_api.BuildQuery($"{P}/products/tiles", new Dictionary<string, string?>
            { ["categoryId"] = categoryId?.ToString(), ["take"] = take.ToString() }), ct);

    /// <summary>
    /// One method covers both directions. True posts an empty body to the product's favourites
    /// route, and false sends DELETE to the same route.
    /// </summary>
    public Task<ApiResult<object>> SetFavouriteAsync(int productId, bool favourite, CancellationToken ct)
        => favourite
            ? _api.PostAsync<object>($"{P}/favourites/{productId}", new { }, ct)
            : _api.DeleteAsync<object>($"{P}/favourites/{productId}", ct);

    public Task<ApiResult<PosCustomerDuesDto>> GetDuesAsync(int customerId, CancellationToken ct)
        => _api.GetAsync<PosCustomerDuesDto>($"{P}/customers/{customerId}/dues", ct);

    /// <summary>
    /// Collecting a due returns a shift entry, the same type that RecordCashAsync returns, so both
    /// appear as entries in the session's cash record.
    /// </summary>
    public Task<ApiResult<PosShiftEntryDto>> CollectDueAsync(PosDueRequest request, CancellationToken ct)
        => _api.PostAsync<PosShiftEntryDto>($"{P}/dues", request, ct);

    public Task<ApiResult<PosCashOptions>> GetCashOptionsAsync(CancellationToken ct)
        => _api.GetAsync<PosCashOptions>($"{P}/cash/options", ct);

    public Task<ApiResult<PosShiftEntryDto>> RecordCashAsync(PosCashRequest request, CancellationToken ct)
        => _api.PostAsync<PosShiftEntryDto>($"{P}/cash", request, ct);

    public Task<ApiResult<PosBillResponse>> CreateBillAsync(CreatePosBillRequest request, CancellationToken ct)
        => _api.PostAsync<PosBillResponse>($"{P}/bills", request, ct);

    public Task<ApiResult<PosBillResponse>> GetBillAsync(int posBillId, CancellationToken ct)
        => _api.GetAsync<PosBillResponse>($"{P}/bills/{posBillId}", ct);

    /// <summary>
    /// Escaping keeps any slash or reserved character in the bill number inside a single path
    /// segment. For example, "A/12" becomes "A%2F12".
    /// </summary>
    public Task<ApiResult<PosBillResponse>> GetBillByNoAsync(string billNo, CancellationToken ct)
        => _api.GetAsync<PosBillResponse>($"{P}/bills/by-no/{Uri.EscapeDataString(billNo)}", ct);

    /// <summary>
    /// sessionId is optional and becomes a null query value when absent. take limits how many
    /// recent bills come back.
    /// </summary>
    public Task<ApiResult<List<PosBillListItem>>> GetRecentBillsAsync(int? sessionId, int take, CancellationToken ct)
        => _api.GetAsync<List<PosBillListItem>>(_api.BuildQuery($"{P}/bills/recent", new Dictionary<string, string?>
            { ["sessionId"] = sessionId?.ToString(), ["take"] = take.ToString() }), ct);

    public Task<ApiResult<PosReturnResponse>> ReturnBillAsync(int posBillId, CreatePosReturnRequest request, CancellationToken ct)
        => _api.PostAsync<PosReturnResponse>($"{P}/bills/{posBillId}/return", request, ct);

    /// <summary>
    /// Void and return both post a request under the bill's id and reply with the same return DTO.
    /// </summary>
    public Task<ApiResult<PosReturnResponse>> VoidBillAsync(int posBillId, VoidPosBillRequest request, CancellationToken ct)
        => _api.PostAsync<PosReturnResponse>($"{P}/bills/{posBillId}/void", request, ct);

    /// <summary>
    /// Takes a sales invoice id, not a POS bill id, and returns raw bytes instead of an ApiResult
    /// wrapper.
    /// </summary>
    public Task<byte[]> GetInvoicePdfAsync(int salesInvoiceId, CancellationToken ct)
        => _api.GetBytesAsync($"api/Sales/invoices/{salesInvoiceId}/pdf", ct);

    public Task<ApiResult<List<PosHeldBillDto>>> GetHeldAsync(CancellationToken ct)
        => _api.GetAsync<List<PosHeldBillDto>>($"{P}/held", ct);

    /// <summary>
    /// Overload of the held-bill list call. With an id, it reads one held bill.
    /// </summary>
    public Task<ApiResult<PosHeldBillDto>> GetHeldAsync(int id, CancellationToken ct)
        => _api.GetAsync<PosHeldBillDto>($"{P}/held/{id}", ct);

    public Task<ApiResult<PosHeldBillDto>> HoldAsync(SaveHeldBillRequest request, CancellationToken ct)
        => _api.PostAsync<PosHeldBillDto>($"{P}/held", request, ct);

    /// <summary>
    /// Removes a held bill by id. The result body is untyped because only the outcome is used.
    /// </summary>
    public Task<ApiResult<object>> DeleteHeldAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{P}/held/{id}", ct);
}
