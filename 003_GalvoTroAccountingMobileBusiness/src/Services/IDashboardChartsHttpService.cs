using System.Net.Http.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Dashboard;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Client for the dashboard charts endpoint
/// (<see cref="DashboardChartsResponse"/>) of a given <paramref name="area"/>.</summary>
public interface IDashboardChartsHttpService
{
    /// <summary>
    /// The area parameter picks which chart set is returned. The from and to dates are both
    /// optional and can be given independently.
    /// </summary>
    Task<ApiResult<DashboardChartsResponse>> GetAsync(
        string area, DateOnly? from = null, DateOnly? to = null, CancellationToken ct = default);
}
