/*
 * Sends report, dashboard, budget and sales-target requests to routes under api/intelligence
 * through IApiClient. Filtered reads turn an IntelligenceFilter into query parameters with
 * ToQuery, and BuildQuery appends them to the route. ToQuery relies on D and Id so that dates and
 * numbers are sent as the same text whatever the device's culture. Saves post a request body and
 * get back an int, and a single sales target can be deleted by id.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Intelligence;
using System.Globalization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Wraps the web app's <c>api/intelligence/...</c> endpoints so
/// the MAUI app reuses the server-side reports instead of reimplementing them.</summary>
public sealed class IntelligenceHttpService : IIntelligenceHttpService
{
    private const string Base = "api/intelligence";
    private readonly IApiClient _api;

    public IntelligenceHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// The executive dashboard takes the full filter query, the same as every report read.
    /// </summary>
    public Task<ApiResult<ExecutiveDashboardResponse>> GetExecutiveDashboardAsync(IntelligenceFilter filter, CancellationToken ct)
        => _api.GetAsync<ExecutiveDashboardResponse>(_api.BuildQuery($"{Base}/executive-dashboard", ToQuery(filter)), ct);

    /// <summary>
    /// route is inserted after api/intelligence/reports/ without escaping. TRow sets the row type
    /// that the report is deserialized into.
    /// </summary>
    public Task<ApiResult<IntelligenceReport<TRow>>> GetReportAsync<TRow>(string route, IntelligenceFilter filter, CancellationToken ct)
        => _api.GetAsync<IntelligenceReport<TRow>>(_api.BuildQuery($"{Base}/reports/{route}", ToQuery(filter)), ct);

    /// <summary>
    /// Unlike GetReportAsync, apiPath is used as the whole route, so a report at any path can be
    /// read with the same filter parameters.
    /// </summary>
    public Task<ApiResult<IntelligenceReport<TRow>>> GetReportAtAsync<TRow>(string apiPath, IntelligenceFilter filter, CancellationToken ct)
        => _api.GetAsync<IntelligenceReport<TRow>>(_api.BuildQuery(apiPath, ToQuery(filter)), ct);

    /// <summary>
    /// year is always sent. userAccountId becomes null when absent, and BuildQuery decides how a
    /// null value is handled.
    /// </summary>
    public Task<ApiResult<List<SalesTargetItem>>> GetSalesTargetsAsync(int year, long? userAccountId, CancellationToken ct)
        => _api.GetAsync<List<SalesTargetItem>>(_api.BuildQuery($"{Base}/sales-targets", new Dictionary<string, string?>
        {
            ["year"] = year.ToString(CultureInfo.InvariantCulture),
            ["userAccountId"] = userAccountId?.ToString(CultureInfo.InvariantCulture),
        }), ct);

    public Task<ApiResult<List<BudgetItem>>> GetBudgetAsync(int fiscalYear, CancellationToken ct)
        => _api.GetAsync<List<BudgetItem>>(_api.BuildQuery($"{Base}/budget", new Dictionary<string, string?>
        {
            ["fiscalYear"] = fiscalYear.ToString(CultureInfo.InvariantCulture),
        }), ct);

    /// <summary>
    /// Budget reads and saves share the api/intelligence/budget route, distinguished only by GET
    /// versus POST.
    /// </summary>
    public Task<ApiResult<int>> SaveBudgetAsync(SaveBudgetRequest request, CancellationToken ct)
        => _api.PostAsync<int>($"{Base}/budget", request, ct);

    /// <summary>
    /// Sales targets are saved in bulk by one POST to the same route that lists them.
    /// </summary>
    public Task<ApiResult<int>> SaveSalesTargetsAsync(BulkSaveSalesTargetsRequest request, CancellationToken ct)
        => _api.PostAsync<int>($"{Base}/sales-targets", request, ct);

    public Task<ApiResult<object>> DeleteSalesTargetAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/sales-targets/{id}", ct);

    /// <summary>Builds the query-string parameters for an <see cref="IntelligenceFilter"/>.</summary>
    public static Dictionary<string, string?> ToQuery(IntelligenceFilter f) => new()
    {
        ["from"] = D(f.From),
        ["to"] = D(f.To),
        ["compareToPrevious"] = f.CompareToPrevious ? "true" : "false",
        ["customerId"] = Id(f.CustomerId),
        ["vendorId"] = Id(f.VendorId),
        ["productId"] = Id(f.ProductId),
        ["categoryId"] = Id(f.CategoryId),
        ["brandId"] = Id(f.BrandId),
        ["warehouseId"] = Id(f.WarehouseId),
        ["salesPersonUserId"] = Id(f.SalesPersonUserId),
        ["groupBy"] = f.GroupBy,
        ["priceChangePct"] = Id(f.PriceChangePct),
        ["discountChangePts"] = Id(f.DiscountChangePts),
        ["costChangePct"] = Id(f.CostChangePct),
        ["volumeChangePct"] = Id(f.VolumeChangePct),
        ["elasticity"] = Id(f.Elasticity),
        ["search"] = f.Search,
        ["sortBy"] = f.SortBy,
        ["sortDescending"] = f.SortDescending ? "true" : "false",
        ["page"] = f.Page.ToString(CultureInfo.InvariantCulture),
        ["pageSize"] = f.PageSize.ToString(CultureInfo.InvariantCulture),
    };

    /// <summary>
    /// Returns null for a missing date, otherwise yyyy-MM-dd, so a date with no value yields no
    /// text for that parameter.
    /// </summary>
    internal static string? D(DateOnly? d) => d?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    /// <summary>
    /// Formats any nullable numeric struct, not only ids, since ToQuery also passes the percentage
    /// and elasticity values through it. A null format with invariant culture keeps a dot as the
    /// decimal separator. For example, 2.5 becomes "2.5" even where the device culture writes
    /// "2,5".
    /// </summary>
    internal static string? Id<T>(T? v) where T : struct, IFormattable => v?.ToString(null, CultureInfo.InvariantCulture);
}
