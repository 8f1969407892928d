/*
 * Declares the client contract behind the point-of-sale screens: counters and sessions, product
 * and customer lookup, tiles and favourites, customer dues and cash entries, bills with returns
 * and voids, invoice PDFs and held bills. Most members return an ApiResult. The catalogue page
 * returns a PagedResult and the invoice PDF returns raw bytes. Session-scoped calls take the
 * sessionId of a session that has been opened.
 */
using System.Net.Http.Json;
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IPosHttpService
{
    Task<ApiResult<List<PosCounterDto>>> GetCountersAsync(CancellationToken ct = default);
    Task<ApiResult<PosSessionDto>> GetCurrentSessionAsync(CancellationToken ct = default);
    Task<ApiResult<PosSessionDto>> OpenSessionAsync(OpenPosSessionRequest request, CancellationToken ct = default);
    /// <summary>
    /// Closing returns the same summary type that GetSessionSummaryAsync reads, so the close screen
    /// can show the summary without a second call.
    /// </summary>
    Task<ApiResult<PosSessionSummaryDto>> CloseSessionAsync(int sessionId, ClosePosSessionRequest request, CancellationToken ct = default);
    Task<ApiResult<PosSessionSummaryDto>> GetSessionSummaryAsync(int sessionId, CancellationToken ct = default);

    /// <summary>
    /// The query is required and the result is capped by take, which defaults to 20.
    /// </summary>
    Task<ApiResult<List<PosProductDto>>> LookupProductsAsync(string query, int take = 20, CancellationToken ct = default);
    /// <summary>
    /// The page number has no default, so the caller must track which page to load next. The
    /// default page size of 500 is much larger than the lookup cap.
    /// </summary>
    Task<PagedResult<PosProductDto>> GetCatalogPageAsync(int page, int pageSize = 500, CancellationToken ct = default);
    Task<ApiResult<PosCustomerDto>> GetWalkInAsync(CancellationToken ct = default);
    Task<ApiResult<List<PosCustomerDto>>> LookupCustomersAsync(string query, CancellationToken ct = default);
    Task<ApiResult<List<PosLookupItem>>> GetTaxOptionsAsync(CancellationToken ct = default);
    Task<ApiResult<PosProductDto>> QuickAddItemAsync(PosQuickItemRequest request, CancellationToken ct = default);
    Task<ApiResult<PosCustomerDto>> QuickAddCustomerAsync(PosQuickCustomerRequest request, CancellationToken ct = default);

    /// <summary>
    /// A null categoryId is the default, and take defaults to 40 tiles.
    /// </summary>
    Task<ApiResult<PosTilesResponse>> GetTilesAsync(int? categoryId = null, int take = 40, CancellationToken ct = default);
    Task<ApiResult<object>> SetFavouriteAsync(int productId, bool favourite, CancellationToken ct = default);
    Task<ApiResult<PosCustomerDuesDto>> GetDuesAsync(int customerId, CancellationToken ct = default);
    Task<ApiResult<PosShiftEntryDto>> CollectDueAsync(PosDueRequest request, CancellationToken ct = default);
    Task<ApiResult<PosCashOptions>> GetCashOptionsAsync(CancellationToken ct = default);
    Task<ApiResult<PosShiftEntryDto>> RecordCashAsync(PosCashRequest request, CancellationToken ct = default);

    Task<ApiResult<PosBillResponse>> CreateBillAsync(CreatePosBillRequest request, CancellationToken ct = default);
    Task<ApiResult<PosBillResponse>> GetBillAsync(int posBillId, CancellationToken ct = default);
    Task<ApiResult<PosBillResponse>> GetBillByNoAsync(string billNo, CancellationToken ct = default);
    /// <summary>
    /// The sessionId is nullable but has no default, so every caller must pass it, even when the
    /// value is null.
    /// </summary>
    Task<ApiResult<List<PosBillListItem>>> GetRecentBillsAsync(int? sessionId, int take = 20, CancellationToken ct = default);
    Task<ApiResult<PosReturnResponse>> ReturnBillAsync(int posBillId, CreatePosReturnRequest request, CancellationToken ct = default);
    Task<ApiResult<PosReturnResponse>> VoidBillAsync(int posBillId, VoidPosBillRequest request, CancellationToken ct = default);
    /// <summary>
    /// This call has no ApiResult wrapper, and its nullable byte array means callers must handle a
    /// null result.
    /// </summary>
    Task<byte[]?> GetInvoicePdfAsync(int salesInvoiceId, CancellationToken ct = default);

    /// <summary>
    /// Two overloads share this name: without an id it returns a list of held bills, and with an id
    /// it returns a single held bill.
    /// </summary>
    Task<ApiResult<List<PosHeldBillDto>>> GetHeldAsync(CancellationToken ct = default);
    Task<ApiResult<PosHeldBillDto>> GetHeldAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PosHeldBillDto>> HoldAsync(SaveHeldBillRequest request, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteHeldAsync(int id, CancellationToken ct = default);
}
