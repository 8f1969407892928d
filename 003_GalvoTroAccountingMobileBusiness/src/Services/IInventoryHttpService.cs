/*
 * Declares an asynchronous contract for inventory records: stock balances, stock transactions,
 * stock adjustments, reservations, batch/serial tracking, valuation snapshots, employees and
 * material issues. Each group has a paged list query, a fetch by integer id, create and update
 * calls that take request DTOs, and a delete. The list queries take optional search text with page
 * and pageSize defaults of 1 and 20. Employees add an optional isActive filter and material issues
 * an optional documentStatus filter, each placed before the CancellationToken, so positional
 * callers must supply it to pass a token. Paged queries return a nullable PagedResult that callers
 * must null-check, while other calls wrap their outcome in ApiResult.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Inventory;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public interface IInventoryHttpService
    {
        // Stock Balance
        Task<PagedResult<StockBalanceListItem>?> GetStockBalancesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        /// <summary>
        /// Unlike the paged list above, the return type is not nullable; the outcome, including any
        /// missing record, has to be read from the ApiResult wrapper.
        /// </summary>
        Task<ApiResult<StockBalanceResponse>> GetStockBalanceAsync(int id, CancellationToken ct = default);
        /// <summary>
        /// Takes only a product id, with no search or paging parameters, and yields a plain List of
        /// list items instead of a PagedResult.
        /// </summary>
        Task<ApiResult<List<StockBalanceListItem>>> GetStockBalancesByProductAsync(int productId, CancellationToken ct = default);
        Task<ApiResult<StockBalanceResponse>> CreateStockBalanceAsync(CreateStockBalanceRequest req, CancellationToken ct = default);
        /// <summary>
        /// The record to change is named by the separate id argument, and the request DTO carries
        /// the values to apply.
        /// </summary>
        Task<ApiResult<StockBalanceResponse>> UpdateStockBalanceAsync(int id, UpdateStockBalanceRequest req, CancellationToken ct = default);
        /// <summary>
        /// Delete returns ApiResult&lt;object&gt;, so callers inspect the wrapper's outcome and get
        /// no typed payload to read.
        /// </summary>
        Task<ApiResult<object>> DeleteStockBalanceAsync(int id, CancellationToken ct = default);

        // Stock Transaction
        Task<PagedResult<StockTransactionListItem>?> GetStockTransactionsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        /// <summary>
        /// Single-record calls return the full response type, while the paged query returns the
        /// lighter list-item type.
        /// </summary>
        Task<ApiResult<StockTransactionResponse>> GetStockTransactionAsync(int id, CancellationToken ct = default);
        Task<ApiResult<StockTransactionResponse>> CreateStockTransactionAsync(CreateStockTransactionRequest req, CancellationToken ct = default);
        Task<ApiResult<StockTransactionResponse>> UpdateStockTransactionAsync(int id, UpdateStockTransactionRequest req, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteStockTransactionAsync(int id, CancellationToken ct = default);

        // Stock Adjustment
        Task<PagedResult<StockAdjustmentListItem>?> GetStockAdjustmentsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<StockAdjustmentResponse>> GetStockAdjustmentAsync(int id, CancellationToken ct = default);
        Task<ApiResult<StockAdjustmentResponse>> CreateStockAdjustmentAsync(CreateStockAdjustmentRequest req, CancellationToken ct = default);
        Task<ApiResult<StockAdjustmentResponse>> UpdateStockAdjustmentAsync(int id, UpdateStockAdjustmentRequest req, CancellationToken ct = default);
        /// <summary>
        /// Approve and post take only the adjustment id, with no request body, and both return a
        /// StockAdjustmentResponse.
        /// </summary>
        Task<ApiResult<StockAdjustmentResponse>> ApproveStockAdjustmentAsync(int id, CancellationToken ct = default);
        Task<ApiResult<StockAdjustmentResponse>> PostStockAdjustmentAsync(int id, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteStockAdjustmentAsync(int id, CancellationToken ct = default);

        // Reservations
        Task<PagedResult<StockReservationListItem>?> GetStockReservationsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<StockReservationResponse>> GetStockReservationAsync(int id, CancellationToken ct = default);
        Task<ApiResult<StockReservationResponse>> CreateStockReservationAsync(CreateStockReservationRequest req, CancellationToken ct = default);
        Task<ApiResult<StockReservationResponse>> UpdateStockReservationAsync(int id, UpdateStockReservationRequest req, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteStockReservationAsync(int id, CancellationToken ct = default);

        // Batch/Serial
        Task<PagedResult<BatchSerialTrackingListItem>?> GetBatchSerialTrackingsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        /// <summary>
        /// Batch/serial tracking follows the same five-call pattern as stock balances, minus any
        /// by-product lookup.
        /// </summary>
        Task<ApiResult<BatchSerialTrackingResponse>> GetBatchSerialTrackingAsync(int id, CancellationToken ct = default);
        Task<ApiResult<BatchSerialTrackingResponse>> CreateBatchSerialTrackingAsync(CreateBatchSerialTrackingRequest req, CancellationToken ct = default);
        Task<ApiResult<BatchSerialTrackingResponse>> UpdateBatchSerialTrackingAsync(int id, UpdateBatchSerialTrackingRequest req, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteBatchSerialTrackingAsync(int id, CancellationToken ct = default);

        // Valuation
        Task<PagedResult<StockValuationSnapshotListItem>?> GetValuationSnapshotsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
        Task<ApiResult<StockValuationSnapshotResponse>> GetValuationSnapshotAsync(int id, CancellationToken ct = default);
        Task<ApiResult<StockValuationSnapshotResponse>> CreateValuationSnapshotAsync(CreateStockValuationSnapshotRequest req, CancellationToken ct = default);
        Task<ApiResult<StockValuationSnapshotResponse>> UpdateValuationSnapshotAsync(int id, UpdateStockValuationSnapshotRequest req, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteValuationSnapshotAsync(int id, CancellationToken ct = default);
        /// <summary>
        /// Both ids default to null, so callers may pass neither, one or both filters; the result
        /// carries no typed payload.
        /// </summary>
        Task<ApiResult<object>> RefreshStockValuationAsync(int? productId = null, int? warehouseId = null, CancellationToken ct = default);

        // Employee
        Task<PagedResult<EmployeeListItem>?> GetEmployeesAsync(string? search = null, int page = 1, int pageSize = 20, bool? isActive = null, CancellationToken ct = default);
        /// <summary>
        /// A single employee is fetched by id alone; the isActive filter applies only to the paged
        /// list.
        /// </summary>
        Task<ApiResult<EmployeeResponse>> GetEmployeeAsync(int id, CancellationToken ct = default);
        Task<ApiResult<EmployeeResponse>> CreateEmployeeAsync(CreateEmployeeRequest req, CancellationToken ct = default);
        Task<ApiResult<EmployeeResponse>> UpdateEmployeeAsync(int id, UpdateEmployeeRequest req, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteEmployeeAsync(int id, CancellationToken ct = default);

        // Material Issue
        Task<PagedResult<MaterialIssueListItem>?> GetMaterialIssuesAsync(string? search = null, int page = 1, int pageSize = 20, string? documentStatus = null, CancellationToken ct = default);
        /// <summary>
        /// The documentStatus filter of the paged list is a free string, not an enum, so callers
        /// must pass values the server accepts.
        /// </summary>
        Task<ApiResult<MaterialIssueResponse>> GetMaterialIssueAsync(int id, CancellationToken ct = default);
        Task<ApiResult<MaterialIssueResponse>> CreateMaterialIssueAsync(CreateMaterialIssueRequest req, CancellationToken ct = default);
        Task<ApiResult<MaterialIssueResponse>> UpdateMaterialIssueAsync(int id, UpdateMaterialIssueRequest req, CancellationToken ct = default);
        /// <summary>
        /// Approve and post for material issues mirror the stock adjustment pair, taking only the
        /// id and returning a MaterialIssueResponse.
        /// </summary>
        Task<ApiResult<MaterialIssueResponse>> ApproveMaterialIssueAsync(int id, CancellationToken ct = default);
        Task<ApiResult<MaterialIssueResponse>> PostMaterialIssueAsync(int id, CancellationToken ct = default);
        Task<ApiResult<object>> DeleteMaterialIssueAsync(int id, CancellationToken ct = default);
    }
}
