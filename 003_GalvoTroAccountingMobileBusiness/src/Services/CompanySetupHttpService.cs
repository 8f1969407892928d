/*
 * Calls the company-setup endpoints: setup status for an optional financial year, imports of a
 * single entity, imports of a whole package, and package imports run as jobs. A job is started
 * with StartPackageJobAsync and then read or cancelled by its Guid. Each method composes a route
 * under "api/company-setup" and passes it to the shared IApiClient.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.CompanySetup;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class CompanySetupHttpService : ICompanySetupHttpService
{
    private readonly IApiClient _api;
    private const string Base = "api/company-setup";

    public CompanySetupHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// A null financialYearId is handed to BuildQuery as null, while 3 goes as "3".
    /// </summary>
    public Task<ApiResult<CompanySetupStatus>> GetStatusAsync(int? financialYearId, CancellationToken ct = default) =>
        _api.GetAsync<CompanySetupStatus>(
            _api.BuildQuery($"{Base}/status", new Dictionary<string, string?>
            {
                ["financialYearId"] = financialYearId?.ToString()
            }), ct);

    /// <summary>
    /// The entity string goes into the path unchanged as its last segment, so entity "x" posts to
    /// "api/company-setup/x".
    /// </summary>
    public Task<ApiResult<ImportResult>> ImportAsync(string entity, ImportRequest request, CancellationToken ct = default) =>
        _api.PostAsync<ImportResult>($"{Base}/{entity}", request, ct);

    public Task<ApiResult<PackageResult>> ImportPackageAsync(PackageRequest request, CancellationToken ct = default) =>
        _api.PostAsync<PackageResult>($"{Base}/packages", request, ct);

    public Task<ApiResult<ImportJobInfo>> StartPackageJobAsync(PackageRequest request, CancellationToken ct = default) =>
        _api.PostAsync<ImportJobInfo>($"{Base}/packages/jobs", request, ct);

    public Task<ApiResult<ImportJobInfo>> GetPackageJobAsync(Guid id, CancellationToken ct = default) =>
        _api.GetAsync<ImportJobInfo>($"{Base}/packages/jobs/{id}", ct);

    /// <summary>
    /// Cancelling is a POST with a null body and returns the job's info.
    /// </summary>
    public Task<ApiResult<ImportJobInfo>> CancelPackageJobAsync(Guid id, CancellationToken ct = default) =>
        _api.PostAsync<ImportJobInfo>($"{Base}/packages/jobs/{id}/cancel", null, ct);
}
