/*
 * Declares asynchronous company-setup calls: a status read optionally scoped to a financial year,
 * an import for one named entity, and a package import that returns its result directly. It also
 * declares a package job that is started, then read or cancelled by its Guid.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.CompanySetup;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface ICompanySetupHttpService
{
    Task<ApiResult<CompanySetupStatus>> GetStatusAsync(int? financialYearId = null, CancellationToken ct = default);
    Task<ApiResult<ImportResult>> ImportAsync(string entity, ImportRequest request, CancellationToken ct = default);
    Task<ApiResult<PackageResult>> ImportPackageAsync(PackageRequest request, CancellationToken ct = default);
    Task<ApiResult<ImportJobInfo>> StartPackageJobAsync(PackageRequest request, CancellationToken ct = default);
    Task<ApiResult<ImportJobInfo>> GetPackageJobAsync(Guid id, CancellationToken ct = default);
    Task<ApiResult<ImportJobInfo>> CancelPackageJobAsync(Guid id, CancellationToken ct = default);
}
