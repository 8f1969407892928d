/*
 * Declares the reads and updates that complete ICommercialHttpService for three masters: get and
 * update for categories and units of measure, and update for warehouses. They return the same
 * response DTOs as that interface. Together, the two interfaces give each of these masters list,
 * get, create, update and delete.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Forms;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using GalvoTro.Accounting.Model.DTOs.Customer;
using GalvoTro.Accounting.Model.DTOs.Store;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Additional API methods for business masters.
/// </summary>
public interface IExtraMastersService
{
    // ── Categories ──
    Task<ApiResult<CategoryResponse>> GetCategoryAsync(int id, CancellationToken ct = default);
    Task<ApiResult<CategoryResponse>> UpdateCategoryAsync(int id, UpdateCategoryRequest req, CancellationToken ct = default);

    // ── UOM ──
    Task<ApiResult<UnitOfMeasureResponse>> GetUomAsync(int id, CancellationToken ct = default);
    Task<ApiResult<UnitOfMeasureResponse>> UpdateUomAsync(int id, UpdateUnitOfMeasureRequest req, CancellationToken ct = default);

    // ── Warehouses ──
    Task<ApiResult<WarehouseResponse>> UpdateWarehouseAsync(int id, UpdateWarehouseRequest req, CancellationToken ct = default);
}
