/*
 * Maps inventory operations (stock balances, transactions, adjustments, reservations, batch/serial
 * trackings, valuation snapshots, employees and material issues) onto routes under api/inventory
 * and passes them to the injected IApiClient, which sends the request and wraps the result. Paged
 * list calls use the Q helper or an inline BuildQuery call to turn search and paging arguments
 * into a query string. Single-record calls append the numeric id to the route, and create/update
 * calls send the request object as the body. The class holds no state beyond the client reference,
 * imposes no call order itself, and forwards each CancellationToken unchanged.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Inventory;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// HTTP client for accounting-api /api/inventory/* endpoints
/// </summary>
public sealed class InventoryHttpService : IInventoryHttpService
{
    /// <summary>
    /// The one client reference shared by every method; it is set once in the constructor and never
    /// replaced, so all requests go through the same instance.
    /// </summary>
    private readonly IApiClient _api;
    /// <summary>
    /// Prefix used only for routes that carry an id or an action suffix. List and create routes,
    /// the Q helper and the query-building methods spell out "api/inventory" literally, so changing
    /// this value alone would leave those paths on the old prefix.
    /// </summary>
    private const string Base = "api/inventory";

    /// <summary>
    /// The client is stored as given with no null check, so a null client would only fail with a
    /// NullReferenceException on the first call.
    /// </summary>
    public InventoryHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// Builds a paged list URL for the endpoint segment ep. For example, Q("stock-balances",
    /// "bolt", 2, 20) gives BuildQuery the path "api/inventory/stock-balances" with search "bolt",
    /// page "2" and pageSize "20". Page and pageSize are always stringified and sent, while search
    /// is passed as-is and may be null; BuildQuery decides how null values appear in the query
    /// string. Nothing is range-checked here, so page 0 or a negative pageSize reaches the server
    /// unchanged.
    /// </summary>
    private string Q(string ep, string? search, int page, int pageSize) =>
        _api.BuildQuery($"api/inventory/{ep}", new Dictionary<string, string?>
        {
            ["search"] = search,
            ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString(),
        });

    // ── Stock Balances ────────────────────────────────────────────────────────
    public Task<PagedResult<StockBalanceListItem>> GetStockBalancesAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<StockBalanceListItem>(Q("stock-balances", search, page, pageSize), ct);
    /// <summary>
    /// Id routes are built by interpolation, so GetStockBalanceAsync(42, ct) requests
    /// "api/inventory/stock-balances/42". Ids are not validated, so 0 or a negative number is sent
    /// as-is.
    /// </summary>
    public Task<ApiResult<StockBalanceResponse>> GetStockBalanceAsync(int id, CancellationToken ct)
        => _api.GetAsync<StockBalanceResponse>($"{Base}/stock-balances/{id}", ct);
    /// <summary>
    /// Sends no search or paging parameters and expects a plain list rather than a PagedResult.
    /// </summary>
    public Task<ApiResult<List<StockBalanceListItem>>> GetStockBalancesByProductAsync(int productId, CancellationToken ct)
        => _api.GetAsync<List<StockBalanceListItem>>($"{Base}/stock-balances/by-product/{productId}", ct);
    /// <summary>
    /// Create calls POST the request object as the body to the collection route and expect back the
    /// same detail DTO that the single-record GET returns.
    /// </summary>
    public Task<ApiResult<StockBalanceResponse>> CreateStockBalanceAsync(CreateStockBalanceRequest req, CancellationToken ct)
        => _api.PostAsync<StockBalanceResponse>("api/inventory/stock-balances", req, ct);
    /// <summary>
    /// The id travels only in the path; this method does not inspect or alter the request body it
    /// PUTs.
    /// </summary>
    public Task<ApiResult<StockBalanceResponse>> UpdateStockBalanceAsync(int id, UpdateStockBalanceRequest req, CancellationToken ct)
        => _api.PutAsync<StockBalanceResponse>($"{Base}/stock-balances/{id}", req, ct);
    /// <summary>
    /// Typed as object, so no response DTO shape is assumed for deletes; every entity below repeats
    /// this pattern.
    /// </summary>
    public Task<ApiResult<object>> DeleteStockBalanceAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/stock-balances/{id}", ct);

    // ── Stock Transactions ────────────────────────────────────────────────────
    public Task<PagedResult<StockTransactionListItem>> GetStockTransactionsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<StockTransactionListItem>(Q("stock-transactions", search, page, pageSize), ct);
    /// <summary>
    /// Transactions follow the same list/get/create/update/delete route pattern as stock balances,
    /// with only the "stock-transactions" segment changed.
    /// </summary>
    public Task<ApiResult<StockTransactionResponse>> GetStockTransactionAsync(int id, CancellationToken ct)
        => _api.GetAsync<StockTransactionResponse>($"{Base}/stock-transactions/{id}", ct);
    public Task<ApiResult<StockTransactionResponse>> CreateStockTransactionAsync(CreateStockTransactionRequest req, CancellationToken ct)
        => _api.PostAsync<StockTransactionResponse>("api/inventory/stock-transactions", req, ct);
    public Task<ApiResult<StockTransactionResponse>> UpdateStockTransactionAsync(int id, UpdateStockTransactionRequest req, CancellationToken ct)
        => _api.PutAsync<StockTransactionResponse>($"{Base}/stock-transactions/{id}", req, ct);
    public Task<ApiResult<object>> DeleteStockTransactionAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/stock-transactions/{id}", ct);

    // ── Stock Adjustments ────────────────────────────────────────────────────
    public Task<PagedResult<StockAdjustmentListItem>> GetStockAdjustmentsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<StockAdjustmentListItem>(Q("stock-adjustments", search, page, pageSize), ct);
    public Task<ApiResult<StockAdjustmentResponse>> GetStockAdjustmentAsync(int id, CancellationToken ct)
        => _api.GetAsync<StockAdjustmentResponse>($"{Base}/stock-adjustments/{id}", ct);
    public Task<ApiResult<StockAdjustmentResponse>> CreateStockAdjustmentAsync(CreateStockAdjustmentRequest req, CancellationToken ct)
        => _api.PostAsync<StockAdjustmentResponse>("api/inventory/stock-adjustments", req, ct);
    public Task<ApiResult<StockAdjustmentResponse>> UpdateStockAdjustmentAsync(int id, UpdateStockAdjustmentRequest req, CancellationToken ct)
        => _api.PutAsync<StockAdjustmentResponse>($"{Base}/stock-adjustments/{id}", req, ct);
    /// <summary>
    /// Approve is a state-change action on an existing adjustment: it POSTs a null body to the id
    /// route plus "/approve" and expects the adjustment DTO back. This class does not enforce any
    /// order between approving and posting.
    /// </summary>
    public Task<ApiResult<StockAdjustmentResponse>> ApproveStockAdjustmentAsync(int id, CancellationToken ct)
        => _api.PostAsync<StockAdjustmentResponse>($"{Base}/stock-adjustments/{id}/approve", null, ct);
    /// <summary>
    /// Same null-body POST as approval; only the "/post" suffix differs.
    /// </summary>
    public Task<ApiResult<StockAdjustmentResponse>> PostStockAdjustmentAsync(int id, CancellationToken ct)
        => _api.PostAsync<StockAdjustmentResponse>($"{Base}/stock-adjustments/{id}/post", null, ct);
    public Task<ApiResult<object>> DeleteStockAdjustmentAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/stock-adjustments/{id}", ct);

    // ── Stock Reservations ───────────────────────────────────────────────────
    public Task<PagedResult<StockReservationListItem>> GetStockReservationsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<StockReservationListItem>(Q("stock-reservations", search, page, pageSize), ct);
    /// <summary>
    /// Reservations have no action endpoints, only the five list/get/create/update/delete routes.
    /// </summary>
    public Task<ApiResult<StockReservationResponse>> GetStockReservationAsync(int id, CancellationToken ct)
        => _api.GetAsync<StockReservationResponse>($"{Base}/stock-reservations/{id}", ct);
    public Task<ApiResult<StockReservationResponse>> CreateStockReservationAsync(CreateStockReservationRequest req, CancellationToken ct)
        => _api.PostAsync<StockReservationResponse>("api/inventory/stock-reservations", req, ct);
    public Task<ApiResult<StockReservationResponse>> UpdateStockReservationAsync(int id, UpdateStockReservationRequest req, CancellationToken ct)
        => _api.PutAsync<StockReservationResponse>($"{Base}/stock-reservations/{id}", req, ct);
    public Task<ApiResult<object>> DeleteStockReservationAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/stock-reservations/{id}", ct);

    // ── Batch/Serial Trackings ───────────────────────────────────────────────
    public Task<PagedResult<BatchSerialTrackingListItem>> GetBatchSerialTrackingsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<BatchSerialTrackingListItem>(Q("batch-serial-trackings", search, page, pageSize), ct);
    /// <summary>
    /// Uses the hyphenated "batch-serial-trackings" segment for the list query and the id paths
    /// alike.
    /// </summary>
    public Task<ApiResult<BatchSerialTrackingResponse>> GetBatchSerialTrackingAsync(int id, CancellationToken ct)
        => _api.GetAsync<BatchSerialTrackingResponse>($"{Base}/batch-serial-trackings/{id}", ct);
    public Task<ApiResult<BatchSerialTrackingResponse>> CreateBatchSerialTrackingAsync(CreateBatchSerialTrackingRequest req, CancellationToken ct)
        => _api.PostAsync<BatchSerialTrackingResponse>("api/inventory/batch-serial-trackings", req, ct);
    public Task<ApiResult<BatchSerialTrackingResponse>> UpdateBatchSerialTrackingAsync(int id, UpdateBatchSerialTrackingRequest req, CancellationToken ct)
        => _api.PutAsync<BatchSerialTrackingResponse>($"{Base}/batch-serial-trackings/{id}", req, ct);
    public Task<ApiResult<object>> DeleteBatchSerialTrackingAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/batch-serial-trackings/{id}", ct);

    // ── Valuation Snapshots ──────────────────────────────────────────────────
    public Task<PagedResult<StockValuationSnapshotListItem>> GetValuationSnapshotsAsync(string? search, int page, int pageSize, CancellationToken ct)
        => _api.GetPagedAsync<StockValuationSnapshotListItem>(Q("stock-valuation-snapshots", search, page, pageSize), ct);
    /// <summary>
    /// Method names say "ValuationSnapshot", but the route segment is the longer
    /// "stock-valuation-snapshots".
    /// </summary>
    public Task<ApiResult<StockValuationSnapshotResponse>> GetValuationSnapshotAsync(int id, CancellationToken ct)
        => _api.GetAsync<StockValuationSnapshotResponse>($"{Base}/stock-valuation-snapshots/{id}", ct);
    public Task<ApiResult<StockValuationSnapshotResponse>> CreateValuationSnapshotAsync(CreateStockValuationSnapshotRequest req, CancellationToken ct)
        => _api.PostAsync<StockValuationSnapshotResponse>("api/inventory/stock-valuation-snapshots", req, ct);
    public Task<ApiResult<StockValuationSnapshotResponse>> UpdateValuationSnapshotAsync(int id, UpdateStockValuationSnapshotRequest req, CancellationToken ct)
        => _api.PutAsync<StockValuationSnapshotResponse>($"{Base}/stock-valuation-snapshots/{id}", req, ct);
    public Task<ApiResult<object>> DeleteValuationSnapshotAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/stock-valuation-snapshots/{id}", ct);
    /// <summary>
    /// Triggers the refresh action on valuation snapshots, optionally scoped by product and
    /// warehouse. Unlike the approve/post actions, the scope travels in the query string rather
    /// than the path.
    /// </summary>
    public Task<ApiResult<object>> RefreshStockValuationAsync(int? productId, int? warehouseId, CancellationToken ct)
    {
        // productId?.ToString() yields null when no id is given. So RefreshStockValuationAsync(5,
        // null, ct) passes productId "5" and warehouseId null to BuildQuery, which decides whether
        // the null key appears.
        var qs = _api.BuildQuery("api/inventory/stock-valuation-snapshots/refresh",
            new() { ["productId"] = productId?.ToString(), ["warehouseId"] = warehouseId?.ToString() });
        // The full URL, query string included, is used as the POST target with a null body.
        return _api.PostAsync<object>(qs, null, ct);
    }

    // ── Employees ────────────────────────────────────────────────────────────
    public Task<PagedResult<EmployeeListItem>> GetEmployeesAsync(string? search, int page, int pageSize, bool? isActive, CancellationToken ct)
    {
        // Same shape as Q plus an isActive filter. bool.ToString produces "True" or "False", and a
        // null isActive is passed to BuildQuery as a null value.
        var qs = _api.BuildQuery("api/inventory/employees", new() {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString(),
            ["isActive"] = isActive?.ToString(),
        });
        // Employees are served from the inventory route prefix, not a separate area.
        return _api.GetPagedAsync<EmployeeListItem>(qs, ct);
    }
    public Task<ApiResult<EmployeeResponse>> GetEmployeeAsync(int id, CancellationToken ct)
        => _api.GetAsync<EmployeeResponse>($"{Base}/employees/{id}", ct);
    public Task<ApiResult<EmployeeResponse>> CreateEmployeeAsync(CreateEmployeeRequest req, CancellationToken ct)
        => _api.PostAsync<EmployeeResponse>("api/inventory/employees", req, ct);
    public Task<ApiResult<EmployeeResponse>> UpdateEmployeeAsync(int id, UpdateEmployeeRequest req, CancellationToken ct)
        => _api.PutAsync<EmployeeResponse>($"{Base}/employees/{id}", req, ct);
    public Task<ApiResult<object>> DeleteEmployeeAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/employees/{id}", ct);

    // ── Material Issues ──────────────────────────────────────────────────────
    public Task<PagedResult<MaterialIssueListItem>> GetMaterialIssuesAsync(string? search, int page, int pageSize, string? documentStatus, CancellationToken ct)
    {
        // Adds a documentStatus filter passed through verbatim as a string; its allowed values are
        // not checked here.
        var qs = _api.BuildQuery("api/inventory/material-issues", new() {
            ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString(),
            ["documentStatus"] = documentStatus,
        });
        return _api.GetPagedAsync<MaterialIssueListItem>(qs, ct);
    }
    public Task<ApiResult<MaterialIssueResponse>> GetMaterialIssueAsync(int id, CancellationToken ct)
        => _api.GetAsync<MaterialIssueResponse>($"{Base}/material-issues/{id}", ct);
    public Task<ApiResult<MaterialIssueResponse>> CreateMaterialIssueAsync(CreateMaterialIssueRequest req, CancellationToken ct)
        => _api.PostAsync<MaterialIssueResponse>("api/inventory/material-issues", req, ct);
    public Task<ApiResult<MaterialIssueResponse>> UpdateMaterialIssueAsync(int id, UpdateMaterialIssueRequest req, CancellationToken ct)
        => _api.PutAsync<MaterialIssueResponse>($"{Base}/material-issues/{id}", req, ct);
    /// <summary>
    /// Material issues share the approve/post action pattern with stock adjustments: null-body
    /// POSTs to "/approve" and "/post" under the issue's id.
    /// </summary>
    public Task<ApiResult<MaterialIssueResponse>> ApproveMaterialIssueAsync(int id, CancellationToken ct)
        => _api.PostAsync<MaterialIssueResponse>($"{Base}/material-issues/{id}/approve", null, ct);
    public Task<ApiResult<MaterialIssueResponse>> PostMaterialIssueAsync(int id, CancellationToken ct)
        => _api.PostAsync<MaterialIssueResponse>($"{Base}/material-issues/{id}/post", null, ct);
    /// <summary>
    /// Deleting a material issue uses the same id route as get and update, with no action suffix.
    /// </summary>
    public Task<ApiResult<object>> DeleteMaterialIssueAsync(int id, CancellationToken ct)
        => _api.DeleteAsync<object>($"{Base}/material-issues/{id}", ct);
}
