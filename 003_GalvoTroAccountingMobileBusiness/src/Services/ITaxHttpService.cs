/*
 * Declares the asynchronous contract for tax master data in six groups: tax types, tax codes, tax
 * rates, HSN/SAC entries, tax rules and tax treatments. Searchable groups return PagedResult, the
 * smaller lookups return ApiResult lists, and single-record calls return ApiResult of the response
 * type. Deletes return ApiResult<object> with no typed payload.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Tax;
using System.Net.Http.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface ITaxHttpService
{
    Task<ApiResult<List<TaxTypeListItem>>> GetTaxTypesAsync(CancellationToken ct = default);
    Task<ApiResult<TaxTypeResponse>> GetTaxTypeAsync(int id, CancellationToken ct = default);
    Task<ApiResult<TaxTypeResponse>> CreateTaxTypeAsync(CreateTaxTypeRequest request, CancellationToken ct = default);
    Task<ApiResult<TaxTypeResponse>> UpdateTaxTypeAsync(int id, UpdateTaxTypeRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxTypeAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// With no arguments this asks for page 1 of 20 rows and no search filter, and the HSN/SAC and
    /// tax-rule lists use the same defaults.
    /// </summary>
    Task<PagedResult<TaxCodeListItem>> GetTaxCodesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<TaxCodeResponse>> GetTaxCodeAsync(int id, CancellationToken ct = default);
    Task<ApiResult<TaxCodeResponse>> CreateTaxCodeAsync(CreateTaxCodeRequest request, CancellationToken ct = default);
    Task<ApiResult<TaxCodeResponse>> UpdateTaxCodeAsync(int id, UpdateTaxCodeRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxCodeAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// Rates are read per taxCodeId, while CreateTaxRateAsync and DeleteTaxRateAsync take only a
    /// request or a rate id.
    /// </summary>
    Task<ApiResult<List<TaxRateResponse>>> GetTaxRatesAsync(int taxCodeId, CancellationToken ct = default);
    Task<ApiResult<TaxRateResponse>> CreateTaxRateAsync(CreateTaxRateRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxRateAsync(int id, CancellationToken ct = default);

    Task<PagedResult<HsnSacListItem>> GetHsnSacListAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<HsnSacMasterResponse>> GetHsnSacAsync(int id, CancellationToken ct = default);
    Task<ApiResult<HsnSacMasterResponse>> CreateHsnSacAsync(CreateHsnSacMasterRequest request, CancellationToken ct = default);
    Task<ApiResult<HsnSacMasterResponse>> UpdateHsnSacAsync(int id, UpdateHsnSacMasterRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteHsnSacAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// Unlike the other paged lists, rule pages carry full TaxRuleResponse records instead of a
    /// list-item type.
    /// </summary>
    Task<PagedResult<TaxRuleResponse>> GetTaxRulesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<TaxRuleResponse>> CreateTaxRuleAsync(CreateTaxRuleRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxRuleAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// Treatments come back as one unpaged list, with no search parameter.
    /// </summary>
    Task<ApiResult<List<TaxTreatmentResponse>>> GetTaxTreatmentsAsync(CancellationToken ct = default);
    Task<ApiResult<TaxTreatmentResponse>> CreateTaxTreatmentAsync(CreateTaxTreatmentRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteTaxTreatmentAsync(int id, CancellationToken ct = default);
}
