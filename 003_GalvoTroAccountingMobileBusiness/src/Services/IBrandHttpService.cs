/*
 * Declares asynchronous list, get, create, update and delete operations for brands, each with an
 * optional CancellationToken. Every call returns an ApiResult-wrapped response except the list,
 * which returns a bare PagedResult.
 */
using System.Net.Http.Json;
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IBrandHttpService
{
    /// <summary>
    /// Brand lists default to 50 items per page.
    /// </summary>
    Task<PagedResult<BrandListItem>> GetBrandsAsync(string? search = null, int page = 1, int pageSize = 50, CancellationToken ct = default);
    Task<ApiResult<BrandResponse?>> GetBrandAsync(int id, CancellationToken ct = default);
    Task<ApiResult<BrandResponse?>> CreateBrandAsync(CreateBrandRequest request, CancellationToken ct = default);
    Task<ApiResult<BrandResponse?>> UpdateBrandAsync(int id, UpdateBrandRequest request, CancellationToken ct = default);
    Task<ApiResult<object?>> DeleteBrandAsync(int id, CancellationToken ct = default);
}
