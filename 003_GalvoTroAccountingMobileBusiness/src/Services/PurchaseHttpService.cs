/*
 * Maps the mobile app's purchase-document operations onto HTTP routes under api/purchase and hands
 * every request to the injected IApiClient. Each method builds a route from the id and a sub-path,
 * then calls one client method: GetBytesAsync for PDFs, GetPagedAsync for searchable lists, and
 * GetAsync, PostAsync, PutAsync or DeleteAsync for single records and workflow actions. The only
 * field is the client reference, so calls need no set order here. Whether actions such as confirm,
 * post or cancel are allowed in a given sequence is not checked in this class.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Purchase;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class PurchaseHttpService : IPurchaseHttpService
{
    /// <summary>
    /// The client is the only dependency and is assigned once in the constructor; every method
    /// reaches the server through it.
    /// </summary>
    private readonly IApiClient _api;
    /// <summary>
    /// Shared route prefix for the interpolated paths. Several methods spell out "api/purchase" as
    /// a literal instead, so editing this constant alone does not move all routes.
    /// </summary>
    private const string Base = "api/purchase";
    /// <summary>
    /// The client is stored without a null check, so a missing client fails only at the first call.
    /// </summary>
    public PurchaseHttpService(IApiClient api) { _api = api; }

    /// <summary>
    /// The four PDF methods differ only in the document segment (orders, invoices, credit-notes,
    /// debit-notes) and return the raw byte array from GetBytesAsync without inspecting it.
    /// </summary>
    public Task<byte[]> GetPurchaseOrderPdfAsync(int id, CancellationToken ct) => _api.GetBytesAsync($"{Base}/orders/{id}/pdf", ct);
    public Task<byte[]> GetPurchaseInvoicePdfAsync(int id, CancellationToken ct) => _api.GetBytesAsync($"{Base}/invoices/{id}/pdf", ct);
    public Task<byte[]> GetPurchaseCreditNotePdfAsync(int id, CancellationToken ct) => _api.GetBytesAsync($"{Base}/credit-notes/{id}/pdf", ct);
    public Task<byte[]> GetPurchaseDebitNotePdfAsync(int id, CancellationToken ct) => _api.GetBytesAsync($"{Base}/debit-notes/{id}/pdf", ct);

    /// <summary>
    /// Returns a string wrapped in ApiResult. The prefix is interpolated into the query text as
    /// given rather than passed through BuildQuery.
    /// </summary>
    public Task<ApiResult<string>> GetNextDocumentNoAsync(string prefix, CancellationToken ct)
        => _api.GetAsync<string>($"api/purchase/next-doc-no?prefix={prefix}", ct);

    /// <summary>
    /// Builds the paged-list URL for one document type by giving BuildQuery the route and three
    /// parameters. For example, Q("orders", "acme", 2, 20) passes route "api/purchase/orders" with
    /// search "acme", page "2" and pageSize "20". Search may be null, and that null goes into the
    /// dictionary unchanged for BuildQuery to handle. Page and pageSize are converted to strings
    /// without any range check.
    /// </summary>
    private string Q(string ep, string? search, int page, int pageSize) => _api.BuildQuery($"api/purchase/{ep}", new Dictionary<string, string?> { ["search"] = search, ["page"] = page.ToString(), ["pageSize"] = pageSize.ToString() });

    // ORDERS
    public Task<PagedResult<PurchaseOrderResponse>> GetOrdersAsync(string? search, int page, int pageSize, CancellationToken ct) => _api.GetPagedAsync<PurchaseOrderResponse>(Q("orders", search, page, pageSize), ct);
    /// <summary>
    /// The single-order read, update and delete calls all target the same orders/{id} route and
    /// differ only in HTTP verb.
    /// </summary>
    public Task<ApiResult<PurchaseOrderResponse>> GetOrderAsync(int id, CancellationToken ct) => _api.GetAsync<PurchaseOrderResponse>($"{Base}/orders/{id}", ct);
    /// <summary>
    /// Creation posts the request body to the collection route, and the server's response type is
    /// the same one used for reads.
    /// </summary>
    public Task<ApiResult<PurchaseOrderResponse>> CreateOrderAsync(CreatePurchaseOrderRequest req, CancellationToken ct) => _api.PostAsync<PurchaseOrderResponse>("api/purchase/orders", req, ct);
    public Task<ApiResult<PurchaseOrderResponse>> UpdateOrderAsync(int id, UpdatePurchaseOrderRequest req, CancellationToken ct) => _api.PutAsync<PurchaseOrderResponse>($"{Base}/orders/{id}", req, ct);
    /// <summary>
    /// Delete responses are typed as object, so callers can inspect the ApiResult's outcome but get
    /// no typed payload.
    /// </summary>
    public Task<ApiResult<object>> DeleteOrderAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/orders/{id}", ct);
    /// <summary>
    /// Workflow actions send an empty anonymous object as the POST body because the route alone
    /// identifies the order and action.
    /// </summary>
    public Task<ApiResult<PurchaseOrderResponse>> ConfirmOrderAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseOrderResponse>($"{Base}/orders/{id}/confirm", new { }, ct);
    public Task<ApiResult<PurchaseOrderResponse>> CancelOrderAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseOrderResponse>($"{Base}/orders/{id}/cancel", new { }, ct);
    /// <summary>
    /// Conversion posts to the order but deserializes the reply as an invoice, so callers get the
    /// new invoice rather than the updated order.
    /// </summary>
    public Task<ApiResult<PurchaseInvoiceResponse>> ConvertOrderToInvoiceAsync(int orderId, CancellationToken ct) => _api.PostAsync<PurchaseInvoiceResponse>($"{Base}/orders/{orderId}/convert-to-invoice", new { }, ct);

    /// <summary>
    /// Lines are read as a whole list with no paging, unlike the document lists that go through Q.
    /// </summary>
    public Task<ApiResult<List<PurchaseOrderLineResponse>>> GetOrderLinesAsync(int orderId, CancellationToken ct) => _api.GetAsync<List<PurchaseOrderLineResponse>>($"{Base}/orders/{orderId}/lines", ct);
    /// <summary>
    /// Adds one line under the given order id; the line's parent comes from the route, not from the
    /// request body.
    /// </summary>
    public Task<ApiResult<PurchaseOrderLineResponse>> CreateOrderLineAsync(int orderId, CreatePurchaseOrderLineRequest req, CancellationToken ct) => _api.PostAsync<PurchaseOrderLineResponse>($"{Base}/orders/{orderId}/lines", req, ct);

    // RECEIPTS
    public Task<PagedResult<PurchaseReceiptResponse>> GetReceiptsAsync(string? search, int page, int pageSize, CancellationToken ct) => _api.GetPagedAsync<PurchaseReceiptResponse>(Q("receipts", search, page, pageSize), ct);
    /// <summary>
    /// Receipts follow the same create, read and update pattern as orders, but with no delete or
    /// workflow-action methods in this class.
    /// </summary>
    public Task<ApiResult<PurchaseReceiptResponse>> GetReceiptAsync(int id, CancellationToken ct) => _api.GetAsync<PurchaseReceiptResponse>($"{Base}/receipts/{id}", ct);
    public Task<ApiResult<PurchaseReceiptResponse>> CreateReceiptAsync(CreatePurchaseReceiptRequest req, CancellationToken ct) => _api.PostAsync<PurchaseReceiptResponse>("api/purchase/receipts", req, ct);
    public Task<ApiResult<PurchaseReceiptResponse>> UpdateReceiptAsync(int id, UpdatePurchaseReceiptRequest req, CancellationToken ct) => _api.PutAsync<PurchaseReceiptResponse>($"{Base}/receipts/{id}", req, ct);


    // INVOICES
    public Task<PagedResult<PurchaseInvoiceResponse>> GetInvoicesAsync(string? search, int page, int pageSize, CancellationToken ct) => _api.GetPagedAsync<PurchaseInvoiceResponse>(Q("invoices", search, page, pageSize), ct);
    /// <summary>
    /// Invoice methods reuse the order pattern, plus three action endpoints that post an empty
    /// body.
    /// </summary>
    public Task<ApiResult<PurchaseInvoiceResponse>> GetInvoiceAsync(int id, CancellationToken ct) => _api.GetAsync<PurchaseInvoiceResponse>($"{Base}/invoices/{id}", ct);
    public Task<ApiResult<PurchaseInvoiceResponse>> CreateInvoiceAsync(CreatePurchaseInvoiceRequest req, CancellationToken ct) => _api.PostAsync<PurchaseInvoiceResponse>("api/purchase/invoices", req, ct);
    public Task<ApiResult<PurchaseInvoiceResponse>> UpdateInvoiceAsync(int id, UpdatePurchaseInvoiceRequest req, CancellationToken ct) => _api.PutAsync<PurchaseInvoiceResponse>($"{Base}/invoices/{id}", req, ct);
    public Task<ApiResult<object>> DeleteInvoiceAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/invoices/{id}", ct);
    /// <summary>
    /// Posting to accounting uses the post sub-route, while inventory posting uses a separate
    /// post-inventory sub-route; each returns the invoice as the server reports it after the
    /// action.
    /// </summary>
    public Task<ApiResult<PurchaseInvoiceResponse>> PostToAccountingAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseInvoiceResponse>($"{Base}/invoices/{id}/post", new { }, ct);
    public Task<ApiResult<PurchaseInvoiceResponse>> PostToInventoryAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseInvoiceResponse>($"{Base}/invoices/{id}/post-inventory", new { }, ct);
    /// <summary>
    /// Cancel uses the same empty-body POST shape as order cancellation, on the invoices route.
    /// </summary>
    public Task<ApiResult<PurchaseInvoiceResponse>> CancelInvoiceAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseInvoiceResponse>($"{Base}/invoices/{id}/cancel", new { }, ct);

    /// <summary>
    /// Fetches every line of one invoice in a single call, with no search or paging parameters.
    /// </summary>
    public Task<ApiResult<List<PurchaseInvoiceLineResponse>>> GetInvoiceLinesAsync(int invoiceId, CancellationToken ct) => _api.GetAsync<List<PurchaseInvoiceLineResponse>>($"{Base}/invoices/{invoiceId}/lines", ct);
    public Task<ApiResult<PurchaseInvoiceLineResponse>> CreateInvoiceLineAsync(int invoiceId, CreatePurchaseInvoiceLineRequest req, CancellationToken ct) => _api.PostAsync<PurchaseInvoiceLineResponse>($"{Base}/invoices/{invoiceId}/lines", req, ct);

    // CREDIT NOTES
    public Task<PagedResult<PurchaseCreditNoteResponse>> GetCreditNotesAsync(string? search, int page, int pageSize, CancellationToken ct) => _api.GetPagedAsync<PurchaseCreditNoteResponse>(Q("credit-notes", search, page, pageSize), ct);
    /// <summary>
    /// Credit notes have read, create, update and delete methods plus a single post action, and no
    /// cancel method.
    /// </summary>
    public Task<ApiResult<PurchaseCreditNoteResponse>> GetCreditNoteAsync(int id, CancellationToken ct) => _api.GetAsync<PurchaseCreditNoteResponse>($"{Base}/credit-notes/{id}", ct);
    public Task<ApiResult<PurchaseCreditNoteResponse>> CreateCreditNoteAsync(CreatePurchaseCreditNoteRequest req, CancellationToken ct) => _api.PostAsync<PurchaseCreditNoteResponse>("api/purchase/credit-notes", req, ct);
    public Task<ApiResult<PurchaseCreditNoteResponse>> UpdateCreditNoteAsync(int id, UpdatePurchaseCreditNoteRequest req, CancellationToken ct) => _api.PutAsync<PurchaseCreditNoteResponse>($"{Base}/credit-notes/{id}", req, ct);
    public Task<ApiResult<object>> DeleteCreditNoteAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/credit-notes/{id}", ct);
    /// <summary>
    /// The post action sends an empty body, and the reply is deserialized as the credit note
    /// itself.
    /// </summary>
    public Task<ApiResult<PurchaseCreditNoteResponse>> PostCreditNoteAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseCreditNoteResponse>($"{Base}/credit-notes/{id}/post", new { }, ct);

    /// <summary>
    /// Creates one credit-note line under the id given in the route; this class has no matching
    /// line-list method for credit notes.
    /// </summary>
    public Task<ApiResult<PurchaseCreditNoteLineResponse>> CreateCreditNoteLineAsync(int creditNoteId, CreatePurchaseCreditNoteLineRequest req, CancellationToken ct) => _api.PostAsync<PurchaseCreditNoteLineResponse>($"{Base}/credit-notes/{creditNoteId}/lines", req, ct);

    // DEBIT NOTES
    public Task<PagedResult<PurchaseDebitNoteResponse>> GetDebitNotesAsync(string? search, int page, int pageSize, CancellationToken ct) => _api.GetPagedAsync<PurchaseDebitNoteResponse>(Q("debit-notes", search, page, pageSize), ct);
    /// <summary>
    /// Debit-note methods mirror the credit-note set route for route, with debit-notes as the path
    /// segment.
    /// </summary>
    public Task<ApiResult<PurchaseDebitNoteResponse>> GetDebitNoteAsync(int id, CancellationToken ct) => _api.GetAsync<PurchaseDebitNoteResponse>($"{Base}/debit-notes/{id}", ct);
    public Task<ApiResult<PurchaseDebitNoteResponse>> CreateDebitNoteAsync(CreatePurchaseDebitNoteRequest req, CancellationToken ct) => _api.PostAsync<PurchaseDebitNoteResponse>("api/purchase/debit-notes", req, ct);
    public Task<ApiResult<PurchaseDebitNoteResponse>> UpdateDebitNoteAsync(int id, UpdatePurchaseDebitNoteRequest req, CancellationToken ct) => _api.PutAsync<PurchaseDebitNoteResponse>($"{Base}/debit-notes/{id}", req, ct);
    public Task<ApiResult<object>> DeleteDebitNoteAsync(int id, CancellationToken ct) => _api.DeleteAsync<object>($"{Base}/debit-notes/{id}", ct);
    /// <summary>
    /// Posting a debit note uses the same empty-body POST to the post sub-route as credit notes.
    /// </summary>
    public Task<ApiResult<PurchaseDebitNoteResponse>> PostDebitNoteAsync(int id, CancellationToken ct) => _api.PostAsync<PurchaseDebitNoteResponse>($"{Base}/debit-notes/{id}/post", new { }, ct);

    /// <summary>
    /// Adds a line under the given debit note, following the same parent-in-route pattern as the
    /// other line-creation methods.
    /// </summary>
    public Task<ApiResult<PurchaseDebitNoteLineResponse>> CreateDebitNoteLineAsync(int debitNoteId, CreatePurchaseDebitNoteLineRequest req, CancellationToken ct) => _api.PostAsync<PurchaseDebitNoteLineResponse>($"{Base}/debit-notes/{debitNoteId}/lines", req, ct);
}
