/*
 * Maps the app's organization-management operations onto HTTP routes under the api/Organization
 * prefix. These operations cover companies, company domains, branches, financial years with their
 * periods, and reference data. Every method only builds a route, and sometimes a query or body,
 * then hands it to the injected IApiClient and returns that client's ApiResult or PagedResult
 * unchanged, so errors surface through those results and are not handled here. The two paged
 * listings pass search, page and pageSize through BuildQuery. The logo upload is the only method
 * that builds its own multipart body. The class keeps no state besides the client, so calls need
 * no particular order.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Finance;
using GalvoTro.Accounting.Model.DTOs.Organization;
using Microsoft.AspNetCore.Components.Forms;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public sealed class OrganizationHttpService : IOrganizationHttpService
    {
        /// <summary>
        /// The only dependency, shared by every method; all transport, serialization and result
        /// wrapping happen inside it.
        /// </summary>
        private readonly IApiClient _api;
        /// <summary>
        /// Route prefix for interpolated paths, e.g. GetCompanyAsync(5) requests
        /// "api/Organization/companies/5"; the literal "api/Organization/..." routes elsewhere
        /// resolve to the same prefix.
        /// </summary>
        private const string Base = "api/Organization";

        public OrganizationHttpService(IApiClient api) => _api = api;

        // ---------- Companies ----------
        public Task<PagedResult<CompanyListItem>> GetCompaniesAsync(string? search, int page, int pageSize, CancellationToken ct)
            => _api.GetPagedAsync<CompanyListItem>(
                _api.BuildQuery("api/Organization/companies",
                    new Dictionary<string, string?>
                    {
                        ["search"] = search,
                        ["page"] = page.ToString(),
                        ["pageSize"] = pageSize.ToString()
                    }), ct);

        /// <summary>
        /// A single company is addressed by its own id directly under the companies route.
        /// </summary>
        public Task<ApiResult<CompanyResponse>> GetCompanyAsync(int id, CancellationToken ct)
            => _api.GetAsync<CompanyResponse>($"{Base}/companies/{id}", ct);

        /// <summary>
        /// Reads the company's setup state without changing it, unlike ProvisionCompanyAsync which
        /// posts to the sibling route.
        /// </summary>
        public Task<ApiResult<CompanySetupStatusResponse>> GetCompanySetupStatusAsync(int id, CancellationToken ct)
            => _api.GetAsync<CompanySetupStatusResponse>($"{Base}/companies/{id}/setup-status", ct);

        /// <summary>
        /// Posts with a null body because the id in the route is the whole request; the response
        /// has the same shape as the setup-status read, so callers can show the new status without
        /// a second call.
        /// </summary>
        public Task<ApiResult<CompanySetupStatusResponse>> ProvisionCompanyAsync(int id, CancellationToken ct)
            => _api.PostAsync<CompanySetupStatusResponse>($"{Base}/companies/{id}/provision", null, ct);

        /// <summary>
        /// Posts to the same route the paged listing queries, but without query parameters.
        /// </summary>
        public Task<ApiResult<CompanyResponse>> CreateCompanyAsync(CreateCompanyRequest request, CancellationToken ct)
            => _api.PostAsync<CompanyResponse>("api/Organization/companies", request, ct);

        /// <summary>
        /// Uses PUT on the company's own route, so the request carries the full update model for
        /// that id.
        /// </summary>
        public Task<ApiResult<CompanyResponse>> UpdateCompanyAsync(int id, UpdateCompanyRequest request, CancellationToken ct)
            => _api.PutAsync<CompanyResponse>($"{Base}/companies/{id}", request, ct);

        /// <summary>
        /// Uploads a company logo.
        /// </summary>
        public async Task<ApiResult<string>> UploadCompanyLogoAsync(int id, IBrowserFile file, CancellationToken ct)
        {
            // Disposing the multipart content at method exit also disposes the file stream added
            // to it; this happens only after the awaited post finishes, so the await must stay or
            // the stream would close mid-request.
            using var content = new MultipartFormDataContent();
            // The read limit is 2 * 1024 * 1024 = 2,097,152 bytes; the browser file stream rejects
            // a larger file, so it is never uploaded.
            var stream = new StreamContent(file.OpenReadStream(maxAllowedSize: 2 * 1024 * 1024, ct));
            // The type comes from the browser, or is a generic binary type when it reported none.
            // A malformed value makes this constructor throw before any request is sent.
            stream.Headers.ContentType = new MediaTypeHeaderValue(
                string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
            // "file" is the form field name the request uses, and the browser-reported file name
            // travels as the part's file name.
            content.Add(stream, "file", file.Name);
            // Multipart posting goes through a dedicated client method, since the body here is
            // already built rather than serialized from an object.
            return await _api.PostMultipartAsync<string>($"{Base}/companies/{id}/logo", content, ct);
        }

        /// <summary>
        /// Deletes expect no typed body, so callers judge the outcome from the ApiResult itself.
        /// </summary>
        public Task<ApiResult<object?>> DeleteCompanyAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/companies/{id}", ct);

        // ---------- Subdomains (per company) ----------
        public Task<ApiResult<List<CompanyDomainResponse>>> GetCompanyDomainsAsync(int companyId, CancellationToken ct)
            => _api.GetAsync<List<CompanyDomainResponse>>($"{Base}/companies/{companyId}/domains", ct);

        /// <summary>
        /// A domain is created under its company's route, but later calls address it by its own id
        /// under the domains route.
        /// </summary>
        public Task<ApiResult<CompanyDomainResponse>> CreateCompanyDomainAsync(int companyId, CreateCompanyDomainRequest request, CancellationToken ct)
            => _api.PostAsync<CompanyDomainResponse>($"{Base}/companies/{companyId}/domains", request, ct);

        /// <summary>
        /// Takes only the domain id; the owning company is not part of this route.
        /// </summary>
        public Task<ApiResult<CompanyDomainResponse>> UpdateCompanyDomainAsync(int id, UpdateCompanyDomainRequest request, CancellationToken ct)
            => _api.PutAsync<CompanyDomainResponse>($"{Base}/domains/{id}", request, ct);

        /// <summary>
        /// Removes the domain by its own id, with no company in the route.
        /// </summary>
        public Task<ApiResult<object?>> DeleteCompanyDomainAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/domains/{id}", ct);

        /// <summary>
        /// A bodyless POST on an action route switches the domain on and returns the domain as the
        /// server now holds it.
        /// </summary>
        public Task<ApiResult<CompanyDomainResponse>> EnableCompanyDomainAsync(int id, CancellationToken ct)
            => _api.PostAsync<CompanyDomainResponse>($"{Base}/domains/{id}/enable", null, ct);

        /// <summary>
        /// Mirror of the enable action: a bodyless POST on its own route.
        /// </summary>
        public Task<ApiResult<CompanyDomainResponse>> DisableCompanyDomainAsync(int id, CancellationToken ct)
            => _api.PostAsync<CompanyDomainResponse>($"{Base}/domains/{id}/disable", null, ct);

        /// <summary>
        /// Marks this domain as the company's primary one; any effect on the company's other
        /// domains is decided by the server, not here.
        /// </summary>
        public Task<ApiResult<CompanyDomainResponse>> SetPrimaryCompanyDomainAsync(int id, CancellationToken ct)
            => _api.PostAsync<CompanyDomainResponse>($"{Base}/domains/{id}/set-primary", null, ct);

        // ---------- Branches ----------
        public Task<PagedResult<CompanyBranchListItem>> GetBranchesAsync(int companyId, string? search, int page, int pageSize, CancellationToken ct)
            => _api.GetPagedAsync<CompanyBranchListItem>(
                _api.BuildQuery($"{Base}/companies/{companyId}/branches",
                    new Dictionary<string, string?>
                    {
                        ["search"] = search,
                        ["page"] = page.ToString(),
                        ["pageSize"] = pageSize.ToString()
                    }), ct);

        /// <summary>
        /// Branches follow the same pattern as domains: listed and created under the company, then
        /// read, updated and deleted by their own id.
        /// </summary>
        public Task<ApiResult<CompanyBranchResponse>> GetBranchAsync(int id, CancellationToken ct)
            => _api.GetAsync<CompanyBranchResponse>($"{Base}/branches/{id}", ct);

        /// <summary>
        /// The company id goes in the route, so the new branch belongs to that company.
        /// </summary>
        public Task<ApiResult<CompanyBranchResponse>> CreateBranchAsync(int companyId, CreateCompanyBranchRequest request, CancellationToken ct)
            => _api.PostAsync<CompanyBranchResponse>($"{Base}/companies/{companyId}/branches", request, ct);

        /// <summary>
        /// Updates go to the branch's own route; the company is not repeated.
        /// </summary>
        public Task<ApiResult<CompanyBranchResponse>> UpdateBranchAsync(int id, UpdateCompanyBranchRequest request, CancellationToken ct)
            => _api.PutAsync<CompanyBranchResponse>($"{Base}/branches/{id}", request, ct);

        /// <summary>
        /// Deletes by branch id alone.
        /// </summary>
        public Task<ApiResult<object?>> DeleteBranchAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/branches/{id}", ct);

        // ---------- Financial years ----------
        public Task<ApiResult<List<FinancialYearListItem>>> GetFinancialYearsAsync(int companyId, CancellationToken ct)
            => _api.GetAsync<List<FinancialYearListItem>>($"{Base}/companies/{companyId}/financial-years", ct);

        /// <summary>
        /// A single financial year is fetched by its own id rather than under its company.
        /// </summary>
        public Task<ApiResult<FinancialYearResponse>> GetFinancialYearAsync(int id, CancellationToken ct)
            => _api.GetAsync<FinancialYearResponse>($"{Base}/financial-years/{id}", ct);

        /// <summary>
        /// The year is created under the company whose id is in the route.
        /// </summary>
        public Task<ApiResult<FinancialYearResponse>> CreateFinancialYearAsync(int companyId, CreateFinancialYearRequest request, CancellationToken ct)
            => _api.PostAsync<FinancialYearResponse>($"{Base}/companies/{companyId}/financial-years", request, ct);

        /// <summary>
        /// Updates go to the year's own route.
        /// </summary>
        public Task<ApiResult<FinancialYearResponse>> UpdateFinancialYearAsync(int id, UpdateFinancialYearRequest request, CancellationToken ct)
            => _api.PutAsync<FinancialYearResponse>($"{Base}/financial-years/{id}", request, ct);

        /// <summary>
        /// Periods hang off a financial year and are only listed here; nothing in this class
        /// creates or edits them.
        /// </summary>
        public Task<ApiResult<List<AccountingPeriodResponse>>> GetAccountingPeriodsAsync(int financialYearId, CancellationToken ct)
            => _api.GetAsync<List<AccountingPeriodResponse>>($"{Base}/financial-years/{financialYearId}/periods", ct);

        // ---------- Reference data (currencies / countries / states / districts) ----------
        public Task<ApiResult<List<CurrencyResponse>>> GetCurrenciesAsync(CancellationToken ct)
            => _api.GetAsync<List<CurrencyResponse>>("api/Organization/currencies", ct);

        /// <summary>
        /// Currencies are global reference data, so no company id appears in any of their routes.
        /// </summary>
        public Task<ApiResult<CurrencyResponse>> CreateCurrencyAsync(CreateCurrencyRequest request, CancellationToken ct)
            => _api.PostAsync<CurrencyResponse>("api/Organization/currencies", request, ct);

        /// <summary>
        /// Currency is the only reference type with an update call in this class; countries, states
        /// and districts can only be created or deleted.
        /// </summary>
        public Task<ApiResult<CurrencyResponse>> UpdateCurrencyAsync(int id, UpdateCurrencyRequest request, CancellationToken ct)
            => _api.PutAsync<CurrencyResponse>($"{Base}/currencies/{id}", request, ct);

        /// <summary>
        /// Deletes a currency by its id.
        /// </summary>
        public Task<ApiResult<object?>> DeleteCurrencyAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/currencies/{id}", ct);

        /// <summary>
        /// Countries are listed without any filter.
        /// </summary>
        public Task<ApiResult<List<CountryResponse>>> GetCountriesAsync(CancellationToken ct)
            => _api.GetAsync<List<CountryResponse>>("api/Organization/countries", ct);

        /// <summary>
        /// Posts to the same route the country listing reads.
        /// </summary>
        public Task<ApiResult<CountryResponse>> CreateCountryAsync(CreateCountryRequest request, CancellationToken ct)
            => _api.PostAsync<CountryResponse>("api/Organization/countries", request, ct);

        /// <summary>
        /// Deletes a country by its id.
        /// </summary>
        public Task<ApiResult<object?>> DeleteCountryAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/countries/{id}", ct);

        /// <summary>
        /// States are listed per country through the country's route.
        /// </summary>
        public Task<ApiResult<List<StateResponse>>> GetStatesAsync(int countryId, CancellationToken ct)
            => _api.GetAsync<List<StateResponse>>($"{Base}/countries/{countryId}/states", ct);

        /// <summary>
        /// States are created at the flat states route, unlike their country-scoped listing.
        /// </summary>
        public Task<ApiResult<StateResponse>> CreateStateAsync(CreateStateRequest request, CancellationToken ct)
            => _api.PostAsync<StateResponse>("api/Organization/states", request, ct);

        /// <summary>
        /// Deletes a state by its own id.
        /// </summary>
        public Task<ApiResult<object?>> DeleteStateAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/states/{id}", ct);

        /// <summary>
        /// Districts are listed per state through the state's route, one level below states.
        /// </summary>
        public Task<ApiResult<List<DistrictCityResponse>>> GetDistrictsAsync(int stateId, CancellationToken ct)
            => _api.GetAsync<List<DistrictCityResponse>>($"{Base}/states/{stateId}/districts", ct);

        /// <summary>
        /// Districts are created at the flat districts route, as states are.
        /// </summary>
        public Task<ApiResult<DistrictCityResponse>> CreateDistrictAsync(CreateDistrictCityRequest request, CancellationToken ct)
            => _api.PostAsync<DistrictCityResponse>("api/Organization/districts", request, ct);

        /// <summary>
        /// Deletes a district by its own id.
        /// </summary>
        public Task<ApiResult<object?>> DeleteDistrictAsync(int id, CancellationToken ct)
            => _api.DeleteAsync<object?>($"{Base}/districts/{id}", ct);
    }
}
