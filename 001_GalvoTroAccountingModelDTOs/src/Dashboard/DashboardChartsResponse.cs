using GalvoTro.Accounting.Model.DTOs.Intelligence;

namespace GalvoTro.Accounting.Model.DTOs.Dashboard;

/// <summary>Dashboard payload: KPI cards and chart cards.</summary>
public sealed record DashboardChartsResponse
{
    /// <summary>
    /// Record equality compares these lists by reference, not by their contents.
    /// </summary>
    public List<KpiValue> Kpis { get; init; } = new();
    public List<ChartDto> Charts { get; init; } = new();
}
