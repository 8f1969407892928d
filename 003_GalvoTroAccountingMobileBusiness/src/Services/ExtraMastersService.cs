/*
 * Reads and updates single commercial master records (categories, units of measure and warehouses)
 * through IApiClient. Each record is addressed by id under
 * api/CommercialMasters/{collection}/{id}, and the updated record comes back in the matching
 * response type.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using GalvoTro.Accounting.Model.DTOs.Intelligence;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class ExtraMastersService : IExtraMastersService
{
    private const string Base = "api/CommercialMasters";
    private readonly IApiClient _api;
    public ExtraMastersService(IApiClient api) => _api = api;

    /// <summary>
    /// Categories have a get and an update here, both on the same id route and told apart only by
    /// GET versus PUT.
    /// </summary>
    public Task<ApiResult<CategoryResponse>> GetCategoryAsync(int id, CancellationToken ct) => _api.GetAsync<CategoryResponse>($"{Base}/categories/{id}", ct);
    public Task<ApiResult<CategoryResponse>> UpdateCategoryAsync(int id, UpdateCategoryRequest req, CancellationToken ct) => _api.PutAsync<CategoryResponse>($"{Base}/categories/{id}", req, ct);
    /// <summary>
    /// Units of measure use the hyphenated units-of-measure segment, and their methods are
    /// shortened to Uom.
    /// </summary>
    public Task<ApiResult<UnitOfMeasureResponse>> GetUomAsync(int id, CancellationToken ct) => _api.GetAsync<UnitOfMeasureResponse>($"{Base}/units-of-measure/{id}", ct);
    public Task<ApiResult<UnitOfMeasureResponse>> UpdateUomAsync(int id, UpdateUnitOfMeasureRequest req, CancellationToken ct) => _api.PutAsync<UnitOfMeasureResponse>($"{Base}/units-of-measure/{id}", req, ct);
    /// <summary>
    /// Warehouses have only an update call in this class; no warehouse read is offered here.
    /// </summary>
    public Task<ApiResult<WarehouseResponse>> UpdateWarehouseAsync(int id, UpdateWarehouseRequest req, CancellationToken ct) => _api.PutAsync<WarehouseResponse>($"{Base}/warehouses/{id}", req, ct);
}
