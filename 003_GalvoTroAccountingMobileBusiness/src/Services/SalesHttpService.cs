/*
 * Maps each sales operation of the mobile app onto a path under api/sales and hands it to the
 * injected IApiClient, which makes the request and builds the result. Orders, invoices, credit
 * notes, debit notes and dispatches each get a paged list, a fetch by id, create, update and
 * delete, with paths built from Base, a resource segment and an id. Every paged list goes through
 * the private Q helper, so search and paging always travel as the same three query parameters.
 * Workflow actions such as confirm, cancel or post are POSTs whose meaning lies wholly in the
 * path, and PDF calls return raw bytes instead of an ApiResult. ConvertOrderToInvoiceAsync returns
 * a CreateSalesInvoiceRequest rather than an invoice, which is the shape CreateSalesInvoiceAsync
 * accepts. The class keeps no state beyond the client and checks no order between workflow calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Sales;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The primary-constructor parameter api is the only dependency and is captured for the instance's
/// lifetime; every method is a one-line forward to it.
/// </summary>
public sealed class SalesHttpService(IApiClient api) : ISalesHttpService
{
    // ---------- Sales Workflow Actions ----------
    public Task<ApiResult<object>> ReserveInventoryAsync(int orderId, CancellationToken ct) => api.PostAsync<object>($"{Base}/orders/{orderId}/reserve-inventory", new { }, ct);
    /// <summary>
    /// Action endpoints take no payload, so an empty anonymous object is sent as the body; for
    /// orderId 42 this posts to api/sales/orders/42/confirm. Confirm and cancel return the order
    /// DTO, while ReserveInventoryAsync is typed only as object.
    /// </summary>
    public Task<ApiResult<SalesOrderResponse>> ConfirmOrderAsync(int orderId, CancellationToken ct) => api.PostAsync<SalesOrderResponse>($"{Base}/orders/{orderId}/confirm", new { }, ct);
    public Task<ApiResult<SalesOrderResponse>> CancelOrderAsync(int orderId, CancellationToken ct) => api.PostAsync<SalesOrderResponse>($"{Base}/orders/{orderId}/cancel", new { }, ct);
    /// <summary>
    /// Invoices have two separate posting calls, post-inventory and post. This class neither chains
    /// them nor enforces an order, so the caller decides the sequence.
    /// </summary>
    public Task<ApiResult<SalesInvoiceResponse>> PostToInventoryAsync(int invoiceId, CancellationToken ct) => api.PostAsync<SalesInvoiceResponse>($"{Base}/invoices/{invoiceId}/post-inventory", new { }, ct);
    public Task<ApiResult<SalesInvoiceResponse>> PostToAccountingAsync(int invoiceId, CancellationToken ct) => api.PostAsync<SalesInvoiceResponse>($"{Base}/invoices/{invoiceId}/post", new { }, ct);
    public Task<ApiResult<SalesInvoiceResponse>> CancelInvoiceAsync(int invoiceId, CancellationToken ct) => api.PostAsync<SalesInvoiceResponse>($"{Base}/invoices/{invoiceId}/cancel", new { }, ct);
    /// <summary>
    /// PDF downloads skip ApiResult and hand back the byte array from GetBytesAsync directly, so
    /// how a failed download shows up depends on IApiClient. The four PDF calls differ only in the
    /// segment; for example, id 7 on invoices gives api/sales/invoices/7/pdf.
    /// </summary>
    public Task<byte[]> GetSalesOrderPdfAsync(int id, CancellationToken ct) => api.GetBytesAsync($"{Base}/orders/{id}/pdf", ct);
    public Task<byte[]> GetSalesInvoicePdfAsync(int id, CancellationToken ct) => api.GetBytesAsync($"{Base}/invoices/{id}/pdf", ct);
    public Task<byte[]> GetSalesCreditNotePdfAsync(int id, CancellationToken ct) => api.GetBytesAsync($"{Base}/credit-notes/{id}/pdf", ct);
    public Task<byte[]> GetSalesDebitNotePdfAsync(int id, CancellationToken ct) => api.GetBytesAsync($"{Base}/debit-notes/{id}/pdf", ct);

    /// <summary>
    /// As a const, Base is fixed at compile time, so declaring it after the methods that use it
    /// does not change their paths.
    /// </summary>
    private const string Base = "api/sales";

    /// <summary>
    /// Appends ep to Base and passes search, page and pageSize to BuildQuery as strings, which
    /// returns the final URL. For example, Q("invoices", "acme", 2, 25) starts from
    /// api/sales/invoices with search=acme, page=2 and pageSize=25; how a null or empty search is
    /// handled is left to BuildQuery.
    /// </summary>
    private string Q(string ep, string search, int page, int pageSize) =>
        api.BuildQuery($"{Base}/{ep}", new Dictionary<string, string>
        {
            ["search"] = search,
            ["page"] = page.ToString(),
            ["pageSize"] = pageSize.ToString()
        });

    // =============== SALES ORDERS ===============

    public Task<PagedResult<SalesOrderResponse>> GetSalesOrdersAsync(
        string search,
        int page,
        int pageSize,
        CancellationToken ct) => api.GetPagedAsync<SalesOrderResponse>(Q("orders", search, page, pageSize), ct);

    public Task<ApiResult<SalesOrderResponse>> GetSalesOrderAsync(
        int id,
        CancellationToken ct) => api.GetAsync<SalesOrderResponse>($"{Base}/orders/{id}", ct);

    public Task<ApiResult<SalesOrderResponse>> CreateSalesOrderAsync(
        CreateSalesOrderRequest req,
        CancellationToken ct) => api.PostAsync<SalesOrderResponse>(Base + "/orders", req, ct);

    /// <summary>
    /// The update is a PUT to the same id path that the fetch uses, and it sends the whole
    /// UpdateSalesOrderRequest.
    /// </summary>
    public Task<ApiResult<SalesOrderResponse>> UpdateSalesOrderAsync(
        int id,
        UpdateSalesOrderRequest req,
        CancellationToken ct) => api.PutAsync<SalesOrderResponse>($"{Base}/orders/{id}", req, ct);

    /// <summary>
    /// Delete is typed as ApiResult&lt;object&gt; because no specific response DTO is expected; the
    /// same holds for the other deletes here.
    /// </summary>
    public Task<ApiResult<object>> DeleteSalesOrderAsync(
        int id,
        CancellationToken ct) => api.DeleteAsync<object>($"{Base}/orders/{id}", ct);

    /// <summary>
    /// Lines are read from the lines/all sub-path as one unpaged list, while a new line is posted
    /// to the plain lines path, so the two routes are not interchangeable; the invoice line calls
    /// follow the same split.
    /// </summary>
    public Task<ApiResult<List<SalesOrderLineResponse>>> GetSalesOrderLinesAsync(
        int orderId,
        CancellationToken ct) => api.GetAsync<List<SalesOrderLineResponse>>($"{Base}/orders/{orderId}/lines/all", ct);

    public Task<ApiResult<SalesOrderLineResponse>> CreateSalesOrderLineAsync(
        int orderId,
        CreateSalesOrderLineRequest req,
        CancellationToken ct) => api.PostAsync<SalesOrderLineResponse>($"{Base}/orders/{orderId}/lines", req, ct);

    // =============== NEXT DOCUMENT NUMBER ===============

    public Task<ApiResult<string>> GetNextDocumentNoAsync(
        string prefix,
        CancellationToken ct) => api.GetAsync<string>($"{Base}/next-doc-no?prefix={prefix}", ct);

    // =============== CONVERT ORDER TO INVOICE ===============

    public Task<ApiResult<CreateSalesInvoiceRequest>> ConvertOrderToInvoiceAsync(
        int orderId,
        CancellationToken ct) => api.PostAsync<CreateSalesInvoiceRequest>($"{Base}/orders/{orderId}/convert-to-invoice", new { }, ct);

    // =============== SALES INVOICES ===============

    public Task<PagedResult<SalesInvoiceResponse>> GetSalesInvoicesAsync(
        string search,
        int page,
        int pageSize,
        CancellationToken ct) => api.GetPagedAsync<SalesInvoiceResponse>(Q("invoices", search, page, pageSize), ct);

    public Task<ApiResult<SalesInvoiceResponse>> GetSalesInvoiceAsync(
        int id,
        CancellationToken ct) => api.GetAsync<SalesInvoiceResponse>($"{Base}/invoices/{id}", ct);

    public Task<ApiResult<SalesInvoiceResponse>> CreateSalesInvoiceAsync(
        CreateSalesInvoiceRequest req,
        CancellationToken ct) => api.PostAsync<SalesInvoiceResponse>(Base + "/invoices", req, ct);

    public Task<ApiResult<SalesInvoiceResponse>> UpdateSalesInvoiceAsync(
        int id,
        UpdateSalesInvoiceRequest req,
        CancellationToken ct) => api.PutAsync<SalesInvoiceResponse>($"{Base}/invoices/{id}", req, ct);

    public Task<ApiResult<object>> DeleteSalesInvoiceAsync(
        int id,
        CancellationToken ct) => api.DeleteAsync<object>($"{Base}/invoices/{id}", ct);

    public Task<ApiResult<List<SalesInvoiceLineResponse>>> GetSalesInvoiceLinesAsync(
        int invoiceId,
        CancellationToken ct) => api.GetAsync<List<SalesInvoiceLineResponse>>($"{Base}/invoices/{invoiceId}/lines/all", ct);

    public Task<ApiResult<SalesInvoiceLineResponse>> CreateSalesInvoiceLineAsync(
        int invoiceId,
        CreateSalesInvoiceLineRequest req,
        CancellationToken ct) => api.PostAsync<SalesInvoiceLineResponse>($"{Base}/invoices/{invoiceId}/lines", req, ct);

    // =============== SUB-RECORD: CRN / DBN LINES ===============

    public Task<ApiResult<SalesCreditNoteLineResponse>> CreateSalesCreditNoteLineAsync(
        int creditNoteId,
        CreateSalesCreditNoteLineRequest req,
        CancellationToken ct) => api.PostAsync<SalesCreditNoteLineResponse>($"{Base}/credit-notes/{creditNoteId}/lines", req, ct);

    /// <summary>
    /// Credit and debit note lines can only be added through this class; unlike order and invoice
    /// lines, there is no call here to list them.
    /// </summary>
    public Task<ApiResult<SalesDebitNoteLineResponse>> CreateSalesDebitNoteLineAsync(
        int debitNoteId,
        CreateSalesDebitNoteLineRequest req,
        CancellationToken ct) => api.PostAsync<SalesDebitNoteLineResponse>($"{Base}/debit-notes/{debitNoteId}/lines", req, ct);

    // =============== CREDIT NOTES ===============

    public Task<PagedResult<SalesCreditNoteResponse>> GetCreditNotesAsync(
        string search,
        int page,
        int pageSize,
        CancellationToken ct) => api.GetPagedAsync<SalesCreditNoteResponse>(Q("credit-notes", search, page, pageSize), ct);

    public Task<ApiResult<SalesCreditNoteResponse>> GetCreditNoteAsync(
        int id,
        CancellationToken ct) => api.GetAsync<SalesCreditNoteResponse>($"{Base}/credit-notes/{id}", ct);

    public Task<ApiResult<SalesCreditNoteResponse>> CreateCreditNoteAsync(
        CreateSalesCreditNoteRequest req,
        CancellationToken ct) => api.PostAsync<SalesCreditNoteResponse>(Base + "/credit-notes", req, ct);

    public Task<ApiResult<SalesCreditNoteResponse>> UpdateCreditNoteAsync(
        int id,
        UpdateSalesCreditNoteRequest req,
        CancellationToken ct) => api.PutAsync<SalesCreditNoteResponse>($"{Base}/credit-notes/{id}", req, ct);

    public Task<ApiResult<object>> DeleteCreditNoteAsync(
        int id,
        CancellationToken ct) => api.DeleteAsync<object>($"{Base}/credit-notes/{id}", ct);

    /// <summary>
    /// Posting a credit note is a single POST to its post sub-path that returns the note; notes
    /// have no separate inventory posting call as invoices do, and debit notes follow the same
    /// pattern.
    /// </summary>
    public Task<ApiResult<SalesCreditNoteResponse>> PostCreditNoteAsync(
        int id,
        CancellationToken ct) => api.PostAsync<SalesCreditNoteResponse>($"{Base}/credit-notes/{id}/post", new { }, ct);

    // =============== DEBIT NOTES ===============

    public Task<PagedResult<SalesDebitNoteResponse>> GetDebitNotesAsync(
        string search,
        int page,
        int pageSize,
        CancellationToken ct) => api.GetPagedAsync<SalesDebitNoteResponse>(Q("debit-notes", search, page, pageSize), ct);

    public Task<ApiResult<SalesDebitNoteResponse>> GetDebitNoteAsync(
        int id,
        CancellationToken ct) => api.GetAsync<SalesDebitNoteResponse>($"{Base}/debit-notes/{id}", ct);

    public Task<ApiResult<SalesDebitNoteResponse>> CreateDebitNoteAsync(
        CreateSalesDebitNoteRequest req,
        CancellationToken ct) => api.PostAsync<SalesDebitNoteResponse>(Base + "/debit-notes", req, ct);

    public Task<ApiResult<SalesDebitNoteResponse>> UpdateDebitNoteAsync(
        int id,
        UpdateSalesDebitNoteRequest req,
        CancellationToken ct) => api.PutAsync<SalesDebitNoteResponse>($"{Base}/debit-notes/{id}", req, ct);

    public Task<ApiResult<object>> DeleteDebitNoteAsync(
        int id,
        CancellationToken ct) => api.DeleteAsync<object>($"{Base}/debit-notes/{id}", ct);

    public Task<ApiResult<SalesDebitNoteResponse>> PostDebitNoteAsync(
        int id,
        CancellationToken ct) => api.PostAsync<SalesDebitNoteResponse>($"{Base}/debit-notes/{id}/post", new { }, ct);

    // =============== DISPATCHES ===============

    public Task<PagedResult<SalesDispatchResponse>> GetDispatchesAsync(
        string search,
        int page,
        int pageSize,
        CancellationToken ct) => api.GetPagedAsync<SalesDispatchResponse>(Q("dispatches", search, page, pageSize), ct);

    public Task<ApiResult<SalesDispatchResponse>> GetDispatchAsync(
        int id,
        CancellationToken ct) => api.GetAsync<SalesDispatchResponse>($"{Base}/dispatches/{id}", ct);

    public Task<ApiResult<SalesDispatchResponse>> CreateDispatchAsync(
        CreateSalesDispatchRequest req,
        CancellationToken ct) => api.PostAsync<SalesDispatchResponse>(Base + "/dispatches", req, ct);

    public Task<ApiResult<SalesDispatchResponse>> UpdateDispatchAsync(
        int id,
        UpdateSalesDispatchRequest req,
        CancellationToken ct) => api.PutAsync<SalesDispatchResponse>($"{Base}/dispatches/{id}", req, ct);

    public Task<ApiResult<object>> DeleteDispatchAsync(
        int id,
        CancellationToken ct) => api.DeleteAsync<object>($"{Base}/dispatches/{id}", ct);

    /// <summary>
    /// Dispatches for one order sit under the orders route and come back as one unpaged list,
    /// whereas GetDispatchesAsync pages through all dispatches via Q.
    /// </summary>
    public Task<ApiResult<List<SalesDispatchResponse>>> GetDispatchesForOrderAsync(
        int orderId,
        CancellationToken ct) => api.GetAsync<List<SalesDispatchResponse>>($"{Base}/orders/{orderId}/dispatches", ct);
}
