/*
 * Declares an asynchronous contract for organization setup and reference data: companies with
 * their domains, branches, financial years and accounting periods, plus currencies and a country,
 * state and district hierarchy. Domains, branches and financial years are created with a companyId
 * argument, while their later calls address the child by its own id. Only companies and branches
 * are listed through the nullable PagedResult; every other list arrives as a full List inside
 * ApiResult. The Microsoft.AspNetCore.Components.Forms import supplies IBrowserFile for the logo
 * upload. Every method accepts an optional CancellationToken.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Finance;
using GalvoTro.Accounting.Model.DTOs.Organization;
using Microsoft.AspNetCore.Components.Forms;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public interface IOrganizationHttpService
    {
        // Company
        Task<PagedResult<CompanyListItem>?> GetCompaniesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<CompanyResponse>> GetCompanyAsync(int id, CancellationToken ct = default);
        /// <summary>
        /// Status query and provisioning both take the company id and return
        /// CompanySetupStatusResponse, so one model can display the state before and after
        /// provisioning.
        /// </summary>
        Task<ApiResult<CompanySetupStatusResponse>> GetCompanySetupStatusAsync(int id, CancellationToken ct = default);
        Task<ApiResult<CompanySetupStatusResponse>> ProvisionCompanyAsync(int id, CancellationToken ct = default);
        Task<ApiResult<CompanyResponse>> CreateCompanyAsync(CreateCompanyRequest request, CancellationToken ct = default);
        Task<ApiResult<CompanyResponse>> UpdateCompanyAsync(int id, UpdateCompanyRequest request, CancellationToken ct = default);
        /// <summary>
        /// The file arrives as a Blazor IBrowserFile rather than a stream or byte array, and the
        /// result payload is a plain string.
        /// </summary>
        Task<ApiResult<string>> UploadCompanyLogoAsync(int id, IBrowserFile file, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteCompanyAsync(int id, CancellationToken ct = default);

        // Domain
        Task<ApiResult<List<CompanyDomainResponse>>> GetCompanyDomainsAsync(int companyId, CancellationToken ct = default);
        Task<ApiResult<CompanyDomainResponse>> CreateCompanyDomainAsync(int companyId, CreateCompanyDomainRequest request, CancellationToken ct = default);
        Task<ApiResult<CompanyDomainResponse>> UpdateCompanyDomainAsync(int id, UpdateCompanyDomainRequest request, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteCompanyDomainAsync(int id, CancellationToken ct = default);
        /// <summary>
        /// Set-primary, enable and disable take only the domain id and return the affected domain's
        /// response.
        /// </summary>
        Task<ApiResult<CompanyDomainResponse>> SetPrimaryCompanyDomainAsync(int id, CancellationToken ct = default);
        Task<ApiResult<CompanyDomainResponse>> EnableCompanyDomainAsync(int id, CancellationToken ct = default);
        Task<ApiResult<CompanyDomainResponse>> DisableCompanyDomainAsync(int id, CancellationToken ct = default);

        // Branch
        Task<PagedResult<CompanyBranchListItem>?> GetBranchesAsync(int companyId, string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<CompanyBranchResponse>> GetBranchAsync(int id, CancellationToken ct = default);
        /// <summary>
        /// Branch creation needs the owning companyId as its own argument, separate from the
        /// request DTO.
        /// </summary>
        Task<ApiResult<CompanyBranchResponse>> CreateBranchAsync(int companyId, CreateCompanyBranchRequest request, CancellationToken ct = default);
        Task<ApiResult<CompanyBranchResponse>> UpdateBranchAsync(int id, UpdateCompanyBranchRequest request, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteBranchAsync(int id, CancellationToken ct = default);

        // Financial Year
        Task<ApiResult<List<FinancialYearListItem>>> GetFinancialYearsAsync(int companyId, CancellationToken ct = default);
        Task<ApiResult<FinancialYearResponse>> GetFinancialYearAsync(int id, CancellationToken ct = default);
        Task<ApiResult<FinancialYearResponse>> CreateFinancialYearAsync(int companyId, CreateFinancialYearRequest request, CancellationToken ct = default);
        /// <summary>
        /// Updates address a financial year by its own id; the company is not passed again.
        /// </summary>
        Task<ApiResult<FinancialYearResponse>> UpdateFinancialYearAsync(int id, UpdateFinancialYearRequest request, CancellationToken ct = default);

        // Accounting Period
        Task<ApiResult<List<AccountingPeriodResponse>>> GetAccountingPeriodsAsync(int financialYearId, CancellationToken ct = default);

        // Currency
        Task<ApiResult<List<CurrencyResponse>>> GetCurrenciesAsync(CancellationToken ct = default);
        /// <summary>
        /// Currencies form a flat list with no parent id, so create takes only the request DTO.
        /// </summary>
        Task<ApiResult<CurrencyResponse>> CreateCurrencyAsync(CreateCurrencyRequest request, CancellationToken ct = default);
        Task<ApiResult<CurrencyResponse>> UpdateCurrencyAsync(int id, UpdateCurrencyRequest request, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteCurrencyAsync(int id, CancellationToken ct = default);

        // Country
        Task<ApiResult<List<CountryResponse>>> GetCountriesAsync(CancellationToken ct = default);
        /// <summary>
        /// Countries can be listed, created and deleted here, but no update call is declared for
        /// them.
        /// </summary>
        Task<ApiResult<CountryResponse>> CreateCountryAsync(CreateCountryRequest request, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteCountryAsync(int id, CancellationToken ct = default);

        // State
        Task<ApiResult<List<StateResponse>>> GetStatesAsync(int countryId, CancellationToken ct = default);
        /// <summary>
        /// Unlike GetStatesAsync, which is scoped by countryId, creation takes only the request DTO
        /// and no separate parent id.
        /// </summary>
        Task<ApiResult<StateResponse>> CreateStateAsync(CreateStateRequest request, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteStateAsync(int id, CancellationToken ct = default);

        // District
        Task<ApiResult<List<DistrictCityResponse>>> GetDistrictsAsync(int stateId, CancellationToken ct = default);
        /// <summary>
        /// Districts are listed per stateId, yet creation, like states, takes only the request DTO.
        /// </summary>
        Task<ApiResult<DistrictCityResponse>> CreateDistrictAsync(CreateDistrictCityRequest request, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteDistrictAsync(int id, CancellationToken ct = default);
    }
}
