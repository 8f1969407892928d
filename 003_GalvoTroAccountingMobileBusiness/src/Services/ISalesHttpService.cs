/*
 * Declares the asynchronous contract for sales documents, covering orders, invoices, credit notes,
 * debit notes and dispatches, along with order lifecycle steps, invoice posting and PDF download.
 * Each document kind follows the same shape: a searchable paged list and calls to get, create,
 * update and delete by int id. The list defaults are no search text, page 1 and 20 items per page.
 * Orders, invoices and both note kinds also have a call that adds one line to a given parent
 * document. Results come wrapped in ApiResult or PagedResult, except PDFs, which come back as raw
 * bytes.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Sales;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface ISalesHttpService
{
    // ── Sales Orders ──────────────────────────────────────────────────────────
    Task<PagedResult<SalesOrderResponse>> GetSalesOrdersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<SalesOrderResponse>> GetSalesOrderAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesOrderResponse>> CreateSalesOrderAsync(CreateSalesOrderRequest req, CancellationToken ct = default);
    Task<ApiResult<SalesOrderResponse>> UpdateSalesOrderAsync(int id, UpdateSalesOrderRequest req, CancellationToken ct = default);
    /// <summary>
    /// Deletes return ApiResult&lt;object?&gt;, so the wrapper carries the outcome and no document
    /// comes back; every delete in this interface uses this same shape.
    /// </summary>
    Task<ApiResult<object?>> DeleteSalesOrderAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Order lines are read as a plain List rather than a paged one, and they are added one at a
    /// time against the parent orderId.
    /// </summary>
    Task<ApiResult<List<SalesOrderLineResponse>>> GetSalesOrderLinesAsync(int orderId, CancellationToken ct = default);
    Task<ApiResult<SalesOrderLineResponse>> CreateSalesOrderLineAsync(int orderId, CreateSalesOrderLineRequest req, CancellationToken ct = default);
    /// <summary>
    /// Takes a document prefix and returns the next document number as a string inside an
    /// ApiResult.
    /// </summary>
    Task<ApiResult<string>> GetNextDocumentNoAsync(string prefix, CancellationToken ct = default);

    // ── Convert order → invoice ───────────────────────────────────────────────
    Task<ApiResult<CreateSalesInvoiceRequest>> ConvertOrderToInvoiceAsync(int orderId, CancellationToken ct = default);

    // ── Sales Invoices ────────────────────────────────────────────────────────
    Task<PagedResult<SalesInvoiceResponse>> GetSalesInvoicesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<SalesInvoiceResponse>> GetSalesInvoiceAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Accepts the same CreateSalesInvoiceRequest type that ConvertOrderToInvoiceAsync returns. An
    /// order can therefore be converted into a request, adjusted if needed, and then passed here to
    /// create the invoice.
    /// </summary>
    Task<ApiResult<SalesInvoiceResponse>> CreateSalesInvoiceAsync(CreateSalesInvoiceRequest req, CancellationToken ct = default);
    Task<ApiResult<SalesInvoiceResponse>> UpdateSalesInvoiceAsync(int id, UpdateSalesInvoiceRequest req, CancellationToken ct = default);
    Task<ApiResult<object?>> DeleteSalesInvoiceAsync(int id, CancellationToken ct = default);
    Task<ApiResult<List<SalesInvoiceLineResponse>>> GetSalesInvoiceLinesAsync(int invoiceId, CancellationToken ct = default);
    Task<ApiResult<SalesInvoiceLineResponse>> CreateSalesInvoiceLineAsync(int invoiceId, CreateSalesInvoiceLineRequest req, CancellationToken ct = default);

    // ── Credit Notes ──────────────────────────────────────────────────────────
    Task<PagedResult<SalesCreditNoteResponse>> GetCreditNotesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<SalesCreditNoteResponse>> GetCreditNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesCreditNoteResponse>> CreateCreditNoteAsync(CreateSalesCreditNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<SalesCreditNoteResponse>> UpdateCreditNoteAsync(int id, UpdateSalesCreditNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<object?>> DeleteCreditNoteAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Posting a credit note is a separate call from create and update, and it returns the note as
    /// it stands after posting; debit notes follow the same pattern below.
    /// </summary>
    Task<ApiResult<SalesCreditNoteResponse>> PostCreditNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesCreditNoteLineResponse>> CreateSalesCreditNoteLineAsync(int creditNoteId, CreateSalesCreditNoteLineRequest req, CancellationToken ct = default);

    // ── Debit Notes ───────────────────────────────────────────────────────────
    Task<PagedResult<SalesDebitNoteResponse>> GetDebitNotesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<SalesDebitNoteResponse>> GetDebitNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesDebitNoteResponse>> CreateDebitNoteAsync(CreateSalesDebitNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<SalesDebitNoteResponse>> UpdateDebitNoteAsync(int id, UpdateSalesDebitNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<object?>> DeleteDebitNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesDebitNoteResponse>> PostDebitNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesDebitNoteLineResponse>> CreateSalesDebitNoteLineAsync(int debitNoteId, CreateSalesDebitNoteLineRequest req, CancellationToken ct = default);

    // ── Dispatch ──────────────────────────────────────────────────────────────
    Task<PagedResult<SalesDispatchResponse>> GetDispatchesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<SalesDispatchResponse>> GetDispatchAsync(int id, CancellationToken ct = default);
    Task<ApiResult<SalesDispatchResponse>> CreateDispatchAsync(CreateSalesDispatchRequest req, CancellationToken ct = default);
    Task<ApiResult<SalesDispatchResponse>> UpdateDispatchAsync(int id, UpdateSalesDispatchRequest req, CancellationToken ct = default);
    Task<ApiResult<object?>> DeleteDispatchAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Returns the dispatches for one order as an unpaged List, unlike the paged and searchable
    /// GetDispatchesAsync above.
    /// </summary>
    Task<ApiResult<List<SalesDispatchResponse>>> GetDispatchesForOrderAsync(int orderId, CancellationToken ct = default);

    // ── Order lifecycle ──────────────────────────────────────────────────────
    Task<ApiResult<object?>> ReserveInventoryAsync(int orderId, CancellationToken ct = default);
    /// <summary>
    /// Confirm and cancel return the updated SalesOrderResponse, whereas ReserveInventoryAsync
    /// above returns no document, only the ApiResult outcome.
    /// </summary>
    Task<ApiResult<SalesOrderResponse>> ConfirmOrderAsync(int orderId, CancellationToken ct = default);
    Task<ApiResult<SalesOrderResponse>> CancelOrderAsync(int orderId, CancellationToken ct = default);

    // ── Invoice post / cancel ────────────────────────────────────────────────
    Task<ApiResult<SalesInvoiceResponse>> PostToInventoryAsync(int invoiceId, CancellationToken ct = default);
    /// <summary>
    /// Inventory posting and accounting posting are two separate calls on the same invoice id, and
    /// each returns the invoice afterwards. This contract sets no order between them or with
    /// CancelInvoiceAsync.
    /// </summary>
    Task<ApiResult<SalesInvoiceResponse>> PostToAccountingAsync(int invoiceId, CancellationToken ct = default);
    Task<ApiResult<SalesInvoiceResponse>> CancelInvoiceAsync(int invoiceId, CancellationToken ct = default);

    // ── PDF ──────────────────────────────────────────────────────────────────
    Task<byte[]> GetSalesOrderPdfAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// PDF calls return a bare byte array with no ApiResult wrapper, so the result type itself
    /// carries no success flag or error message.
    /// </summary>
    Task<byte[]> GetSalesInvoicePdfAsync(int id, CancellationToken ct = default);
    Task<byte[]> GetSalesCreditNotePdfAsync(int id, CancellationToken ct = default);
    Task<byte[]> GetSalesDebitNotePdfAsync(int id, CancellationToken ct = default);
}
