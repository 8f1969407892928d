/*
 * Declares asynchronous analytics calls: an executive dashboard and tabular reports, both filtered
 * by an IntelligenceFilter. It also covers read, bulk save and delete of sales targets by year and
 * optional user account, and read and save of a budget by fiscal year. Both saves return an int
 * inside the ApiResult.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Intelligence;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IIntelligenceHttpService
{
    Task<ApiResult<ExecutiveDashboardResponse>> GetExecutiveDashboardAsync(
        IntelligenceFilter filter, CancellationToken ct = default);

    /// <summary>
    /// Reports are generic in TRow, which the caller picks to match the row shape. GetReportAtAsync
    /// takes an apiPath where this method takes a route.
    /// </summary>
    Task<ApiResult<IntelligenceReport<TRow>>> GetReportAsync<TRow>(
        string route, IntelligenceFilter filter, CancellationToken ct = default);

    Task<ApiResult<IntelligenceReport<TRow>>> GetReportAtAsync<TRow>(
        string apiPath, IntelligenceFilter filter, CancellationToken ct = default);

    Task<ApiResult<List<SalesTargetItem>>> GetSalesTargetsAsync(
        int year, long? userAccountId = null, CancellationToken ct = default);

    Task<ApiResult<int>> SaveSalesTargetsAsync(
        BulkSaveSalesTargetsRequest request, CancellationToken ct = default);

    Task<ApiResult<object>> DeleteSalesTargetAsync(int id, CancellationToken ct = default);

    Task<ApiResult<List<BudgetItem>>> GetBudgetAsync(int fiscalYear, CancellationToken ct = default);
    Task<ApiResult<int>> SaveBudgetAsync(SaveBudgetRequest request, CancellationToken ct = default);
}
