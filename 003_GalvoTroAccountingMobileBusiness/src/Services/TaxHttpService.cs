/*
 * Gives the app typed calls to the server's tax master routes, covering six groups: tax types, tax
 * codes, tax rates, HSN/SAC entries, tax rules and tax treatments. Each method only builds a
 * relative URL under one shared prefix and hands it, with any request body and the cancellation
 * token, to the injected IApiClient, which sends it and wraps the reply. The class keeps no state
 * besides that client, so calls need no order. Types and treatments come back whole as ApiResult
 * lists, while codes, HSN/SAC entries and rules are searched and paged and come back as
 * PagedResult.
 */
using GalvoTro.Accounting.Model.DTOs.Tax;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class TaxHttpService : ITaxHttpService
{
    /// <summary>
    /// Every route below is built from this prefix, so changing it moves all tax endpoints at once;
    /// each path appended to it starts with a slash.
    /// </summary>
    private readonly IApiClient _api; private const string Base = "api/TaxMasters";
    public TaxHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// Tax types are fetched as one unfiltered list with no search or paging, unlike tax codes
    /// further down.
    /// </summary>
    public Task<ApiResult<List<TaxTypeListItem>>> GetTaxTypesAsync(CancellationToken ct) => _api.GetAsync<List<TaxTypeListItem>>($"{Base}/tax-types", ct);
    public Task<ApiResult<TaxTypeResponse>> GetTaxTypeAsync(int id, CancellationToken ct) => _api.GetAsync<TaxTypeResponse>($"{Base}/tax-types/{id}", ct);
    public Task<ApiResult<TaxTypeResponse>> CreateTaxTypeAsync(CreateTaxTypeRequest request, CancellationToken ct) => _api.PostAsync<TaxTypeResponse>($"{Base}/tax-types", request, ct);
    public Task<ApiResult<TaxTypeResponse>> UpdateTaxTypeAsync(int id, UpdateTaxTypeRequest request, CancellationToken ct) => _api.PutAsync<TaxTypeResponse>($"{Base}/tax-types/{id}", request, ct);
    /// <summary>
    /// Deletes read the reply body as object, so callers should rely on the result's success flag
    /// and message rather than its data.
    /// </summary>
    public Task<ApiResult<object>> DeleteTaxTypeAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/tax-types/{id}", ct);

    /// <summary>
    /// Search, page and page size go into a dictionary that BuildQuery combines with the tax-codes
    /// route; for example search "gst", page 2 and size 20 give the keys search, page and pageSize
    /// with the values gst, 2 and 20. The search value may be null.
    /// </summary>
    public Task<PagedResult<TaxCodeListItem>> GetTaxCodesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<TaxCodeListItem>(_api.BuildQuery($"{Base}/tax-codes", new Dictionary<string, string?> { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);
    public Task<ApiResult<TaxCodeResponse>> GetTaxCodeAsync(int id, CancellationToken ct) => _api.GetAsync<TaxCodeResponse>($"{Base}/tax-codes/{id}", ct);
    public Task<ApiResult<TaxCodeResponse>> CreateTaxCodeAsync(CreateTaxCodeRequest request, CancellationToken ct) => _api.PostAsync<TaxCodeResponse>($"{Base}/tax-codes", request, ct);
    public Task<ApiResult<TaxCodeResponse>> UpdateTaxCodeAsync(int id, UpdateTaxCodeRequest request, CancellationToken ct) => _api.PutAsync<TaxCodeResponse>($"{Base}/tax-codes/{id}", request, ct);
    public Task<ApiResult<object>> DeleteTaxCodeAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/tax-codes/{id}", ct);

    /// <summary>
    /// Rates are read under their parent code's route, but created and deleted through the
    /// top-level tax-rates route, so the create URL carries no tax code id.
    /// </summary>
    public Task<ApiResult<List<TaxRateResponse>>> GetTaxRatesAsync(int taxCodeId, CancellationToken ct) => _api.GetAsync<List<TaxRateResponse>>($"{Base}/tax-codes/{taxCodeId}/rates", ct);
    public Task<ApiResult<TaxRateResponse>> CreateTaxRateAsync(CreateTaxRateRequest request, CancellationToken ct) => _api.PostAsync<TaxRateResponse>($"{Base}/tax-rates", request, ct);
    public Task<ApiResult<object>> DeleteTaxRateAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/tax-rates/{id}", ct);

    public Task<PagedResult<HsnSacListItem>> GetHsnSacListAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<HsnSacListItem>(_api.BuildQuery($"{Base}/hsn-sac", new Dictionary<string, string?> { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);
    public Task<ApiResult<HsnSacMasterResponse>> GetHsnSacAsync(int id, CancellationToken ct) => _api.GetAsync<HsnSacMasterResponse>($"{Base}/hsn-sac/{id}", ct);
    public Task<ApiResult<HsnSacMasterResponse>> CreateHsnSacAsync(CreateHsnSacMasterRequest request, CancellationToken ct) => _api.PostAsync<HsnSacMasterResponse>($"{Base}/hsn-sac", request, ct);
    public Task<ApiResult<HsnSacMasterResponse>> UpdateHsnSacAsync(int id, UpdateHsnSacMasterRequest request, CancellationToken ct) => _api.PutAsync<HsnSacMasterResponse>($"{Base}/hsn-sac/{id}", request, ct);
    public Task<ApiResult<object>> DeleteHsnSacAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/hsn-sac/{id}", ct);

    /// <summary>
    /// Rules use the same search and paging query as codes, but each page item is the full
    /// TaxRuleResponse rather than a slimmer list type.
    /// </summary>
    public Task<PagedResult<TaxRuleResponse>> GetTaxRulesAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<TaxRuleResponse>(_api.BuildQuery($"{Base}/tax-rules", new Dictionary<string, string?> { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() }), ct);
    public Task<ApiResult<TaxRuleResponse>> CreateTaxRuleAsync(CreateTaxRuleRequest request, CancellationToken ct) => _api.PostAsync<TaxRuleResponse>($"{Base}/tax-rules", request, ct);
    public Task<ApiResult<object>> DeleteTaxRuleAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/tax-rules/{id}", ct);

    public Task<ApiResult<List<TaxTreatmentResponse>>> GetTaxTreatmentsAsync(CancellationToken ct) => _api.GetAsync<List<TaxTreatmentResponse>>($"{Base}/tax-treatments", ct);
    public Task<ApiResult<TaxTreatmentResponse>> CreateTaxTreatmentAsync(CreateTaxTreatmentRequest request, CancellationToken ct) => _api.PostAsync<TaxTreatmentResponse>($"{Base}/tax-treatments", request, ct);
    public Task<ApiResult<object>> DeleteTaxTreatmentAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/tax-treatments/{id}", ct);
}
