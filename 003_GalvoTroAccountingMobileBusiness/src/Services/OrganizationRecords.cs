/*
 * Adapts the organization HTTP service to the JsonElement records the company screen reads and the
 * JsonObject bodies it writes, as extension methods on IOrganizationHttpService. Reads hand the
 * service's typed result to J.One, J.ToEls or the private List helper. Writes first turn the form
 * body into a request type with J.To. Every method takes a company id, but several pass only the
 * record id on, so a domain, branch or year is addressed by its own id alone. In both Save
 * methods, id 0 picks create over update.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Organization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The organization calls in the record shape the company screen's definition works with
/// (<see cref="EntityRegistry"/>): the signed-in company, its domains, branches and financial
/// years as elements, and form bodies turned into the typed requests.
/// </summary>
public static class OrganizationRecords
{
    /// <summary>The company list is the signed-in company alone.</summary>
    public static async Task<PageData<JsonElement>> GetListAsync(this IOrganizationHttpService org, int? companyId,
        string? search, int page, int pageSize)
    {
        // The search text, page and page size are not used. The list is the one company, fetched
        // through GetOneAsync with a record id of 0, which that method ignores anyway.
        ApiResult<JsonElement> one = await org.GetOneAsync(companyId, 0);
        // On success the page holds exactly one row. On failure it holds no rows, and the failed
        // result goes to J.Error together with a fallback message.
        return one.Success ? new PageData<JsonElement>([one.Data], null) : new PageData<JsonElement>([], J.Error(one, "Could not load the company."));
    }

    /// <summary>
    /// The record id is not passed on, and a null company id is sent as 0, so the company fetched
    /// is always the one companyId names.
    /// </summary>
    public static async Task<ApiResult<JsonElement>> GetOneAsync(this IOrganizationHttpService org, int? companyId, int id) =>
        J.One(await org.GetCompanyAsync(companyId ?? 0));

    /// <summary>
    /// As in GetOneAsync, a null company id is sent as 0.
    /// </summary>
    public static async Task<ApiResult<JsonElement>> UpdateAsync(this IOrganizationHttpService org, int? companyId, JsonObject body) =>
        J.One(await org.UpdateCompanyAsync(companyId ?? 0, J.To<UpdateCompanyRequest>(body)));

    public static async Task<ApiResult<List<JsonElement>>> GetDomainsAsync(this IOrganizationHttpService org, int companyId) =>
        List(await org.GetCompanyDomainsAsync(companyId));

    public static async Task<ApiResult<JsonElement>> AddDomainAsync(this IOrganizationHttpService org, int companyId, JsonObject body) =>
        J.One(await org.CreateCompanyDomainAsync(companyId, J.To<CreateCompanyDomainRequest>(body)));

    /// <summary>
    /// Only the domain id reaches the service. companyId is not used here, nor in
    /// SetPrimaryDomainAsync or ToggleDomainAsync.
    /// </summary>
    public static async Task<ApiResult<JsonElement>> DeleteDomainAsync(this IOrganizationHttpService org, int companyId, int id) =>
        J.One(await org.DeleteCompanyDomainAsync(id));

    public static async Task<ApiResult<JsonElement>> SetPrimaryDomainAsync(this IOrganizationHttpService org, int companyId, int id) =>
        J.One(await org.SetPrimaryCompanyDomainAsync(id));

    /// <summary>
    /// Only one of the two calls runs: true calls the enable endpoint and false the disable one.
    /// </summary>
    public static async Task<ApiResult<JsonElement>> ToggleDomainAsync(this IOrganizationHttpService org, int companyId, int id, bool enable) =>
        J.One(enable ? await org.EnableCompanyDomainAsync(id) : await org.DisableCompanyDomainAsync(id));

    /// <summary>All branches of the company, on one page.</summary>
    public static async Task<ApiResult<List<JsonElement>>> GetBranchesAsync(this IOrganizationHttpService org, int companyId)
    {
        // Asks for page 1 with 500 rows and no search text, so branches past the 500th are not
        // requested.
        PagedResult<CompanyBranchListItem>? r = await org.GetBranchesAsync(companyId, null, 1, 500);
        // A null response and an unsuccessful one both fail. The message is the response's own
        // when there is one and the fixed text otherwise.
        return r is { Success: true }
            ? new() { Success = true, Message = r.Message, Data = J.ToEls(r.Data) }
            : ApiResult<List<JsonElement>>.Fail(r?.Message ?? "Could not load the branches.");
    }

    public static async Task<ApiResult<JsonElement>> GetBranchAsync(this IOrganizationHttpService org, int companyId, int id) =>
        J.One(await org.GetBranchAsync(id));

    /// <summary>Id 0 creates the branch, any other id updates it.</summary>
    public static async Task<ApiResult<JsonElement>> SaveBranchAsync(this IOrganizationHttpService org, int companyId, int id, JsonObject body) =>
        id == 0
            ? J.One(await org.CreateBranchAsync(companyId, J.To<CreateCompanyBranchRequest>(body)))
            : J.One(await org.UpdateBranchAsync(id, J.To<UpdateCompanyBranchRequest>(body)));

    /// <summary>
    /// Deletion goes by branch id alone, and companyId is unused.
    /// </summary>
    public static async Task<ApiResult<JsonElement>> DeleteBranchAsync(this IOrganizationHttpService org, int companyId, int id) =>
        J.One(await org.DeleteBranchAsync(id));

    /// <summary>
    /// Goes through List, so a failed call still yields an empty Data list.
    /// </summary>
    public static async Task<ApiResult<List<JsonElement>>> GetFinancialYearsAsync(this IOrganizationHttpService org, int companyId) =>
        List(await org.GetFinancialYearsAsync(companyId));

    public static async Task<ApiResult<JsonElement>> GetFinancialYearAsync(this IOrganizationHttpService org, int companyId, int id) =>
        J.One(await org.GetFinancialYearAsync(id));

    /// <summary>Id 0 creates the year, any other id updates it.</summary>
    public static async Task<ApiResult<JsonElement>> SaveFinancialYearAsync(this IOrganizationHttpService org, int companyId, int id, JsonObject body) =>
        id == 0
            ? J.One(await org.CreateFinancialYearAsync(companyId, J.To<CreateFinancialYearRequest>(body)))
            : J.One(await org.UpdateFinancialYearAsync(id, J.To<UpdateFinancialYearRequest>(body)));

    /// <summary>
    /// Copies Success, Message and Errors as they are and converts Data only on success. On failure
    /// Data is an empty list, so callers can enumerate it without a null check.
    /// </summary>
    static ApiResult<List<JsonElement>> List<T>(ApiResult<List<T>> r) =>
        new() { Success = r.Success, Message = r.Message, Errors = r.Errors, Data = r.Success ? J.ToEls(r.Data) : [] };
}
