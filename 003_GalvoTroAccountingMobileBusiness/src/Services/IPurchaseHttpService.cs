/*
 * Declares the client calls for purchasing documents: orders, receipts, invoices, credit notes and
 * debit notes, plus PDF downloads. Each list method returns a PagedResult and takes an optional
 * search, with page defaulting to 1 and pageSize to 20. Single-record and action calls return an
 * ApiResult that wraps a response DTO, and every method accepts an optional CancellationToken.
 * Orders, invoices and both kinds of note have state actions (confirm, cancel, post) that take
 * only an id and return the updated response type.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Purchase;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface IPurchaseHttpService
{
    // Purchase Orders
    Task<PagedResult<PurchaseOrderResponse>> GetOrdersAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PurchaseOrderResponse>> GetOrderAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Create and update return the response DTO, not the request they were given, so the caller
    /// receives the record in its response shape.
    /// </summary>
    Task<ApiResult<PurchaseOrderResponse>> CreateOrderAsync(CreatePurchaseOrderRequest req, CancellationToken ct = default);
    Task<ApiResult<PurchaseOrderResponse>> UpdateOrderAsync(int id, UpdatePurchaseOrderRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteOrderAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseOrderResponse>> ConfirmOrderAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseOrderResponse>> CancelOrderAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Conversion takes the order id and returns a PurchaseInvoiceResponse, the same type the
    /// invoice calls below return.
    /// </summary>
    Task<ApiResult<PurchaseInvoiceResponse>> ConvertOrderToInvoiceAsync(int orderId, CancellationToken ct = default);
    /// <summary>
    /// Order lines come back as a plain list with no paging, and they are added one at a time; no
    /// method here updates or deletes a line.
    /// </summary>
    Task<ApiResult<List<PurchaseOrderLineResponse>>> GetOrderLinesAsync(int orderId, CancellationToken ct = default);
    Task<ApiResult<PurchaseOrderLineResponse>> CreateOrderLineAsync(int orderId, CreatePurchaseOrderLineRequest req, CancellationToken ct = default);
    /// <summary>
    /// The next number is asked for per prefix string and is returned as a string, not a number.
    /// </summary>
    Task<ApiResult<string>> GetNextDocumentNoAsync(string prefix, CancellationToken ct = default);

    // Purchase Receipts
    Task<PagedResult<PurchaseReceiptResponse>> GetReceiptsAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    /// <summary>
    /// Receipts have only get, create and update here, with no delete, status action or line
    /// methods.
    /// </summary>
    Task<ApiResult<PurchaseReceiptResponse>> GetReceiptAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseReceiptResponse>> CreateReceiptAsync(CreatePurchaseReceiptRequest req, CancellationToken ct = default);
    Task<ApiResult<PurchaseReceiptResponse>> UpdateReceiptAsync(int id, UpdatePurchaseReceiptRequest req, CancellationToken ct = default);

    // Purchase Invoices
    Task<PagedResult<PurchaseInvoiceResponse>> GetInvoicesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoiceResponse>> GetInvoiceAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoiceResponse>> CreateInvoiceAsync(CreatePurchaseInvoiceRequest req, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoiceResponse>> UpdateInvoiceAsync(int id, UpdatePurchaseInvoiceRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteInvoiceAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Posting to accounting and posting to inventory are separate calls on the same invoice id,
    /// and each returns the invoice; these signatures set no order between them.
    /// </summary>
    Task<ApiResult<PurchaseInvoiceResponse>> PostToAccountingAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoiceResponse>> PostToInventoryAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoiceResponse>> CancelInvoiceAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// Invoice lines follow the same pattern as order lines: an unpaged list read plus single-line
    /// creation.
    /// </summary>
    Task<ApiResult<List<PurchaseInvoiceLineResponse>>> GetInvoiceLinesAsync(int invoiceId, CancellationToken ct = default);
    Task<ApiResult<PurchaseInvoiceLineResponse>> CreateInvoiceLineAsync(int invoiceId, CreatePurchaseInvoiceLineRequest req, CancellationToken ct = default);

    // Purchase Credit Notes
    Task<PagedResult<PurchaseCreditNoteResponse>> GetCreditNotesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    /// <summary>
    /// Credit notes and debit notes mirror each other, with CRUD, one post action and line
    /// creation, but no method that lists their lines.
    /// </summary>
    Task<ApiResult<PurchaseCreditNoteResponse>> GetCreditNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseCreditNoteResponse>> CreateCreditNoteAsync(CreatePurchaseCreditNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<PurchaseCreditNoteResponse>> UpdateCreditNoteAsync(int id, UpdatePurchaseCreditNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteCreditNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseCreditNoteResponse>> PostCreditNoteAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// A line is added against the parent note's id, and the call returns only the new line's
    /// response.
    /// </summary>
    Task<ApiResult<PurchaseCreditNoteLineResponse>> CreateCreditNoteLineAsync(int creditNoteId, CreatePurchaseCreditNoteLineRequest req, CancellationToken ct = default);

    // Purchase Debit Notes
    Task<PagedResult<PurchaseDebitNoteResponse>> GetDebitNotesAsync(string? search = null, int page = 1, int pageSize = 20, CancellationToken ct = default);
    Task<ApiResult<PurchaseDebitNoteResponse>> GetDebitNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseDebitNoteResponse>> CreateDebitNoteAsync(CreatePurchaseDebitNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<PurchaseDebitNoteResponse>> UpdateDebitNoteAsync(int id, UpdatePurchaseDebitNoteRequest req, CancellationToken ct = default);
    Task<ApiResult<object>> DeleteDebitNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseDebitNoteResponse>> PostDebitNoteAsync(int id, CancellationToken ct = default);
    Task<ApiResult<PurchaseDebitNoteLineResponse>> CreateDebitNoteLineAsync(int debitNoteId, CreatePurchaseDebitNoteLineRequest req, CancellationToken ct = default);

    // PDFs
    Task<byte[]> GetPurchaseOrderPdfAsync(int id, CancellationToken ct = default);
    /// <summary>
    /// All four PDF calls return raw byte[] with no ApiResult wrapper, unlike every other method in
    /// this interface.
    /// </summary>
    Task<byte[]> GetPurchaseInvoicePdfAsync(int id, CancellationToken ct = default);
    Task<byte[]> GetPurchaseCreditNotePdfAsync(int id, CancellationToken ct = default);
    Task<byte[]> GetPurchaseDebitNotePdfAsync(int id, CancellationToken ct = default);
}
