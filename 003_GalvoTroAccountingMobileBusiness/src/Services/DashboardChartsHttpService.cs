/*
 * Fetches dashboard chart data for a named area from api/dashboard/charts through IApiClient,
 * optionally limited to a date range.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Dashboard;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class DashboardChartsHttpService : IDashboardChartsHttpService
{
    private readonly IApiClient _api;
    public DashboardChartsHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// area is URL-escaped. from and to are appended only when they have a value, formatted as
    /// yyyy-MM-dd with invariant culture. For example, area "sales" with only from set yields
    /// ?area=sales&amp;from= followed by that date, and no to parameter.
    /// </summary>
    public Task<ApiResult<DashboardChartsResponse>> GetAsync(string area, DateOnly? from = null, DateOnly? to = null, CancellationToken ct = default)
        => _api.GetAsync<DashboardChartsResponse>($"api/dashboard/charts?area={Uri.EscapeDataString(area)}{(from.HasValue ? FormattableString.Invariant($"&from={from:yyyy-MM-dd}") : "")}{(to.HasValue ? FormattableString.Invariant($"&to={to:yyyy-MM-dd}") : "")}", ct);
}
