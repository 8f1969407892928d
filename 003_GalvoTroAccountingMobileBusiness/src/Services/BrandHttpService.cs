/*
 * Turns brand operations into typed calls on the backend API. Each method builds a path under
 * "api/brands", adding an id segment or a query string where needed. It then hands the path, any
 * request body and the cancellation token to the injected IApiClient, which sends the request and
 * wraps the reply.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class BrandHttpService : IBrandHttpService
{
    private readonly IApiClient _api;
    private const string Base = "api/brands";

    public BrandHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// The page number and size go out as text next to the search term. How a null search term ends
    /// up in the URL is left to BuildQuery.
    /// </summary>
    public Task<PagedResult<BrandListItem>> GetBrandsAsync(string? search, int page, int pageSize, CancellationToken ct) =>
        _api.GetPagedAsync<BrandListItem>(_api.BuildQuery(Base, new Dictionary<string, string?>
        {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString()
        }), ct: ct);

    public Task<ApiResult<BrandResponse>> GetBrandAsync(int id, CancellationToken ct) =>
        _api.GetAsync<BrandResponse>($"{Base}/{id}", ct);

    public Task<ApiResult<BrandResponse>> CreateBrandAsync(CreateBrandRequest request, CancellationToken ct) =>
        _api.PostAsync<BrandResponse>(Base, request, ct);

    public Task<ApiResult<BrandResponse>> UpdateBrandAsync(int id, UpdateBrandRequest request, CancellationToken ct) =>
        _api.PutAsync<BrandResponse>($"{Base}/{id}", request, ct);

    public Task<ApiResult<object>> DeleteBrandAsync(int id, CancellationToken ct) =>
        _api.DeleteAsync<object>($"{Base}/{id}", ct);
}
