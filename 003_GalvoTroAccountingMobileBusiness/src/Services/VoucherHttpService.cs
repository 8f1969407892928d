/*
 * Maps voucher operations onto IApiClient calls against REST routes under api/vouchers, covering
 * voucher types, series, vouchers, their lines and their journal maps. Each method only builds a
 * route and forwards the body and cancellation token, so results and errors come back exactly as
 * IApiClient returns them. List reads go through GetPagedAsync, except journal maps, which are
 * read as a plain list. Child routes nest under the voucher id, as in api/vouchers/7/lines/12.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Voucher;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class VoucherHttpService : IVoucherHttpService
{
    /// <summary>
    /// Route prefix used by most methods; Q and a few calls spell the same prefix out literally, so
    /// changing the route means touching both forms.
    /// </summary>
    private readonly IApiClient _api; private const string Base = "api/vouchers";
    public VoucherHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// Builds a paged list route for a sub-resource, e.g. Q("series", "cash", 2, 20) passes
    /// search=cash, page=2 and pageSize=20 to BuildQuery for api/vouchers/series; encoding of empty
    /// values is left to BuildQuery.
    /// </summary>
    private string Q(string ep, string search, int page, int pageSize) =>
        _api.BuildQuery($"api/vouchers/{ep}", new() { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() });

    /// <summary>
    /// Requests up to 500 types in one call through a fixed query string, with no search or page
    /// parameters.
    /// </summary>
    public Task<PagedResult<VoucherTypeListItem>> GetVoucherTypesAsync(CancellationToken ct) =>
        _api.GetPagedAsync<VoucherTypeListItem>("api/vouchers/types?pageSize=500", ct);
    public Task<ApiResult<VoucherTypeResponse>> CreateVoucherTypeAsync(CreateVoucherTypeRequest req, CancellationToken ct) =>
        _api.PostAsync<VoucherTypeResponse>("api/vouchers/types", req, ct);
    public Task<ApiResult<VoucherTypeResponse>> UpdateVoucherTypeAsync(int id, UpdateVoucherTypeRequest req, CancellationToken ct) =>
        _api.PutAsync<VoucherTypeResponse>($"{Base}/types/{id}", req, ct);
    /// <summary>
    /// Deletes are typed as object because no particular response shape is bound.
    /// </summary>
    public Task<ApiResult<object>> DeleteVoucherTypeAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/types/{id}", ct);

    public Task<PagedResult<VoucherSeriesListItem>> GetVoucherSeriesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<VoucherSeriesListItem>(Q("series", search, page, pageSize), ct);
    public Task<ApiResult<VoucherSeriesResponse>> CreateVoucherSeriesAsync(CreateVoucherSeriesRequest req, CancellationToken ct) =>
        _api.PostAsync<VoucherSeriesResponse>("api/vouchers/series", req, ct);
    public Task<ApiResult<object>> DeleteVoucherSeriesAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/series/{id}", ct);

    /// <summary>
    /// Sends the same search, page and pageSize parameters as Q, plus an optional voucherClass
    /// filter, to the collection root api/vouchers.
    /// </summary>
    public Task<PagedResult<VoucherListItem>> GetVouchersAsync(string? search, int page, int pageSize, CancellationToken ct, string? voucherClass = null) =>
        _api.GetPagedAsync<VoucherListItem>(_api.BuildQuery(Base, new() { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString(), ["voucherClass"] = voucherClass }), ct);
    public Task<ApiResult<VoucherResponse>> GetVoucherAsync(int id, CancellationToken ct) =>
        _api.GetAsync<VoucherResponse>($"{Base}/{id}", ct);
    public Task<ApiResult<VoucherResponse>> CreateVoucherAsync(CreateVoucherRequest req, CancellationToken ct) =>
        _api.PostAsync<VoucherResponse>(Base, req, ct);
    public Task<ApiResult<VoucherResponse>> UpdateVoucherAsync(int id, UpdateVoucherRequest req, CancellationToken ct) =>
        _api.PutAsync<VoucherResponse>($"{Base}/{id}", req, ct);
    public Task<ApiResult<object>> DeleteVoucherAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{id}", ct);
    /// <summary>
    /// A separate PUT on a sub-route that changes only the cash flow category, distinct from the
    /// full update above.
    /// </summary>
    public Task<ApiResult<VoucherResponse>> OverrideCashFlowCategoryAsync(int id, OverrideVoucherCashFlowCategoryRequest req, CancellationToken ct) =>
        _api.PutAsync<VoucherResponse>($"{Base}/{id}/cash-flow-category", req, ct);

    /// <summary>
    /// As with voucher types, lines are loaded in one request capped at 500 by the query string.
    /// </summary>
    public Task<PagedResult<VoucherLineListItem>> GetVoucherLinesAsync(int voucherId, CancellationToken ct) =>
        _api.GetPagedAsync<VoucherLineListItem>($"{Base}/{voucherId}/lines?pageSize=500", ct);
    public Task<ApiResult<VoucherLineResponse>> CreateVoucherLineAsync(int voucherId, CreateVoucherLineRequest req, CancellationToken ct) =>
        _api.PostAsync<VoucherLineResponse>($"{Base}/{voucherId}/lines", req, ct);
    /// <summary>
    /// Line ids are long, while voucher, type, series and map ids are int.
    /// </summary>
    public Task<ApiResult<object>> DeleteVoucherLineAsync(int voucherId, long lineId, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{voucherId}/lines/{lineId}", ct);

    /// <summary>
    /// Unlike the other list reads, this one is not paged; the response is bound directly to a
    /// list.
    /// </summary>
    public Task<ApiResult<List<JournalEntryMapListItem>>> GetJournalMapsAsync(int voucherId, CancellationToken ct) =>
        _api.GetAsync<List<JournalEntryMapListItem>>($"{Base}/{voucherId}/journal-maps", ct);
    public Task<ApiResult<JournalEntryMapResponse>> CreateJournalMapAsync(int voucherId, CreateJournalEntryMapRequest req, CancellationToken ct) =>
        _api.PostAsync<JournalEntryMapResponse>($"{Base}/{voucherId}/journal-maps", req, ct);
    public Task<ApiResult<object>> DeleteJournalMapAsync(int voucherId, int mapId, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{voucherId}/journal-maps/{mapId}", ct);
}
