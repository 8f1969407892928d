/*
 * Declares the asynchronous contract for voucher types, voucher series, vouchers, voucher lines
 * and journal entry maps. Lines and maps are scoped by the owning voucherId. Deletes return
 * ApiResult<object> with no typed payload.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Voucher;
using System.Net.Http.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IVoucherHttpService
{
    /// <summary>
    /// Voucher types come back paged, but the call takes no search or paging arguments.
    /// </summary>
    Task<PagedResult<VoucherTypeListItem>> GetVoucherTypesAsync(CancellationToken ct = default);
    Task<ApiResult<VoucherTypeResponse>> CreateVoucherTypeAsync(CreateVoucherTypeRequest req, CancellationToken ct = default);
    Task<ApiResult<VoucherTypeResponse>> UpdateVoucherTypeAsync(int id, UpdateVoucherTypeRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteVoucherTypeAsync(int id, CancellationToken ct = default);

    Task<PagedResult<VoucherSeriesListItem>> GetVoucherSeriesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<VoucherSeriesResponse>> CreateVoucherSeriesAsync(CreateVoucherSeriesRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteVoucherSeriesAsync(int id, CancellationToken ct = default);

    /// <summary>
    /// voucherClass comes after the CancellationToken, so a caller that leaves ct at its default
    /// must pass voucherClass as a named argument.
    /// </summary>
    Task<PagedResult<VoucherListItem>> GetVouchersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default, string? voucherClass = null);
    Task<ApiResult<VoucherResponse>> GetVoucherAsync(int id, CancellationToken ct = default);
    Task<ApiResult<VoucherResponse>> CreateVoucherAsync(CreateVoucherRequest req, CancellationToken ct = default);
    Task<ApiResult<VoucherResponse>> UpdateVoucherAsync(int id, UpdateVoucherRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteVoucherAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// This takes the voucher id and an override request and returns a full VoucherResponse, not a
    /// narrower type.
    /// </summary>
    Task<ApiResult<VoucherResponse>> OverrideCashFlowCategoryAsync(int id, OverrideVoucherCashFlowCategoryRequest req, CancellationToken ct = default);

    Task<PagedResult<VoucherLineListItem>> GetVoucherLinesAsync(int voucherId, CancellationToken ct = default);
    Task<ApiResult<VoucherLineResponse>> CreateVoucherLineAsync(int voucherId, CreateVoucherLineRequest req, CancellationToken ct = default);
    /// <summary>
    /// Line ids are long, while every other id in this contract is int.
    /// </summary>
    Task<ApiResult<object>> DeleteVoucherLineAsync(int voucherId, long lineId, CancellationToken ct = default);

    /// <summary>
    /// Journal maps come back as an unpaged list, unlike voucher lines.
    /// </summary>
    Task<ApiResult<List<JournalEntryMapListItem>>> GetJournalMapsAsync(int voucherId, CancellationToken ct = default);
    Task<ApiResult<JournalEntryMapResponse>> CreateJournalMapAsync(int voucherId, CreateJournalEntryMapRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteJournalMapAsync(int voucherId, int mapId, CancellationToken ct = default);
}
