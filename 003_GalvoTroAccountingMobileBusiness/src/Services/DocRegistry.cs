/*
 * Registers ten document types in a table keyed by route key, pairing each side (sales or
 * purchase) with its kind and adapting the typed sales, purchase and quotation service calls into
 * JsonElement-based delegates through J.One and J.Page, so one generic set of screens can list,
 * load, save, delete, print and act on any of them. Each type's workflow buttons are DocActions
 * whose Visible predicates read the loaded document's status and posting fields, and which either
 * call a service (Run) or build a route (NavigateTo). Turning a quotation into an order chains
 * three calls: a server-drafted order, its creation, then marking the quotation converted.
 * NextNoAsync picks the numbering endpoint from the definition's kind and side.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Purchase;
using GalvoTro.Accounting.Model.DTOs.Quotation;
using GalvoTro.Accounting.Model.DTOs.Sales;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The document types behind <c>/doc/{Key}</c>: sales and purchase orders, invoices, credit and
/// debit notes, and both sides' quotations. Each <see cref="DocDef"/> binds one type to its
/// service calls and the workflow buttons the detail screen offers.
/// </summary>
public sealed class DocRegistry
{
    /// <summary>
    /// Keys compare ignoring case, so a route segment such as "Sales-Order" finds the "sales-order"
    /// entry.
    /// </summary>
    private readonly Dictionary<string, DocDef> _defs = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The constructor's lambdas capture the parameters directly; these fields serve NextNoAsync
    /// and the instance helpers QuoteStatus and ConvertQuoteAsync.
    /// </summary>
    private readonly ISalesHttpService _sales;
    private readonly IPurchaseHttpService _purchase;
    private readonly IQuotationHttpService _quotes;

    /// <summary>
    /// All registration happens here, so the table is complete before any caller can reach Find or
    /// All.
    /// </summary>
    public DocRegistry(ISalesHttpService sales, IPurchaseHttpService purchase, IQuotationHttpService quotes)
    {
        _sales = sales;
        _purchase = purchase;
        // QuoteStatus and ConvertQuoteAsync read _quotes when their actions run, so this field
        // must be set before any registered action is used.
        _quotes = quotes;

        // ─────────────────────────────── Sales ───────────────────────────────
        Add(new DocDef
        {
            Key = "sales-quotation", Title = "Sales Quotation", Plural = "Sales Quotations", Icon = "file-text",
            Kind = DocKind.Quotation, IsSales = true, NoPrefix = "SQ",
            List = async (s, p, n) => J.Page(await quotes.ListQuotationsAsync("Sales", s, p, n)),
            Get = async id => J.One(await quotes.GetQuotationAsync(id)),
            Create = async o => J.One(await quotes.CreateQuotationAsync(Quote(o, "Sales"))),
            Update = async (id, o) => J.One(await quotes.UpdateQuotationAsync(id, Quote(o, "Sales"))),
            Delete = async id => J.One(await quotes.DeleteQuotationAsync(id)),
            Pdf = id => quotes.GetQuotationPdfAsync(id),
            Actions =
            [
                QuoteStatus("Mark as sent", "send", "Sent", "draft"),
                QuoteStatus("Customer accepted", "check", "Accepted", "sent"),
                new DocAction
                {
                    Label = "Create sales order", Icon = "shopping-cart", Style = "primary",
                    Visible = d => Status(d) is "sent" or "accepted",
                    Run = id => ConvertQuoteAsync(id, "SalesOrder", quotes.QuotationToSalesOrderAsync, sales.CreateSalesOrderAsync),
                    SuccessText = "Sales order created",
                },
                QuoteStatus("Mark as lost", "x", "Rejected", "sent", "danger"),
            ],
        });

        // The order's invoice action navigates to "/doc/sales-invoice/new?fromOrder={id}", which
        // is why the sales-invoice entry below is the one that defines FromOrder.
        Add(new DocDef
        {
            Key = "sales-order", Title = "Sales Order", Plural = "Sales Orders", Icon = "shopping-cart",
            Kind = DocKind.Order, IsSales = true, NoPrefix = "SO",
            List = async (s, p, n) => J.Page(await sales.GetSalesOrdersAsync(s, p, n)),
            Get = async id => J.One(await sales.GetSalesOrderAsync(id)),
            Create = async o => J.One(await sales.CreateSalesOrderAsync(J.To<CreateSalesOrderRequest>(o))),
            Update = async (id, o) => J.One(await sales.UpdateSalesOrderAsync(id, J.To<UpdateSalesOrderRequest>(o))),
            Delete = async id => J.One(await sales.DeleteSalesOrderAsync(id)),
            Pdf = id => sales.GetSalesOrderPdfAsync(id),
            Actions = OrderActions("sales-invoice", "Create invoice",
                async id => J.One(await sales.ConfirmOrderAsync(id)), async id => J.One(await sales.CancelOrderAsync(id))),
        });

        // Payment for a sales invoice opens the payment form with direction "Inward"; the purchase
        // invoice uses "Outward" with the same action set.
        Add(new DocDef
        {
            Key = "sales-invoice", Title = "Sales Invoice", Plural = "Sales Invoices", Icon = "file-text",
            Kind = DocKind.Invoice, IsSales = true, NoPrefix = "INV",
            List = async (s, p, n) => J.Page(await sales.GetSalesInvoicesAsync(s, p, n)),
            Get = async id => J.One(await sales.GetSalesInvoiceAsync(id)),
            Create = async o => J.One(await sales.CreateSalesInvoiceAsync(J.To<CreateSalesInvoiceRequest>(o))),
            Update = async (id, o) => J.One(await sales.UpdateSalesInvoiceAsync(id, J.To<UpdateSalesInvoiceRequest>(o))),
            Delete = async id => J.One(await sales.DeleteSalesInvoiceAsync(id)),
            Pdf = id => sales.GetSalesInvoicePdfAsync(id),
            FromOrder = async orderId => J.One(await sales.ConvertOrderToInvoiceAsync(orderId)),
            Actions = InvoiceActions("Receive payment", "Inward",
                async id => J.One(await sales.PostToAccountingAsync(id)), async id => J.One(await sales.CancelInvoiceAsync(id))),
        });

        // Note derives Plural by appending "s", so "Sales Credit Note" becomes "Sales Credit
        // Notes", and gives every note type a single Post action.
        Add(Note("sales-credit-note", "Sales Credit Note", "SCN", DocKind.CreditNote, true,
            async (s, p, n) => J.Page(await sales.GetCreditNotesAsync(s, p, n)),
            async id => J.One(await sales.GetCreditNoteAsync(id)),
            async o => J.One(await sales.CreateCreditNoteAsync(J.To<CreateSalesCreditNoteRequest>(o))),
            async (id, o) => J.One(await sales.UpdateCreditNoteAsync(id, J.To<UpdateSalesCreditNoteRequest>(o))),
            async id => J.One(await sales.DeleteCreditNoteAsync(id)),
            id => sales.GetSalesCreditNotePdfAsync(id),
            async id => J.One(await sales.PostCreditNoteAsync(id))));

        // Same shape as the credit note, bound to the sales debit-note calls and the "SDN" prefix.
        Add(Note("sales-debit-note", "Sales Debit Note", "SDN", DocKind.DebitNote, true,
            async (s, p, n) => J.Page(await sales.GetDebitNotesAsync(s, p, n)),
            async id => J.One(await sales.GetDebitNoteAsync(id)),
            async o => J.One(await sales.CreateDebitNoteAsync(J.To<CreateSalesDebitNoteRequest>(o))),
            async (id, o) => J.One(await sales.UpdateDebitNoteAsync(id, J.To<UpdateSalesDebitNoteRequest>(o))),
            async id => J.One(await sales.DeleteDebitNoteAsync(id)),
            id => sales.GetSalesDebitNotePdfAsync(id),
            async id => J.One(await sales.PostDebitNoteAsync(id))));

        // ────────────────────────────── Purchases ──────────────────────────────
        Add(new DocDef
        {
            Key = "vendor-quotation", Title = "Vendor Quotation", Plural = "Vendor Quotations", Icon = "file-text",
            Kind = DocKind.Quotation, IsSales = false, NoPrefix = "VQ",
            List = async (s, p, n) => J.Page(await quotes.ListQuotationsAsync("Purchase", s, p, n)),
            Get = async id => J.One(await quotes.GetQuotationAsync(id)),
            Create = async o => J.One(await quotes.CreateQuotationAsync(Quote(o, "Purchase"))),
            Update = async (id, o) => J.One(await quotes.UpdateQuotationAsync(id, Quote(o, "Purchase"))),
            Delete = async id => J.One(await quotes.DeleteQuotationAsync(id)),
            Pdf = id => quotes.GetQuotationPdfAsync(id),
            Actions =
            [
                QuoteStatus("Accept", "check", "Accepted", "received"),
                new DocAction
                {
                    Label = "Create purchase order", Icon = "shopping-cart", Style = "primary",
                    Visible = d => Status(d) is "received" or "accepted",
                    Run = id => ConvertQuoteAsync(id, "PurchaseOrder", quotes.QuotationToPurchaseOrderAsync, purchase.CreateOrderAsync),
                    SuccessText = "Purchase order created",
                },
                QuoteStatus("Not chosen", "x", "Rejected", "received", "danger"),
            ],
        });

        // Purchase orders reuse OrderActions; their invoice button reads "Create bill" and targets
        // the purchase-invoice entry.
        Add(new DocDef
        {
            Key = "purchase-order", Title = "Purchase Order", Plural = "Purchase Orders", Icon = "shopping-bag",
            Kind = DocKind.Order, IsSales = false, NoPrefix = "PO",
            List = async (s, p, n) => J.Page(await purchase.GetOrdersAsync(s, p, n)),
            Get = async id => J.One(await purchase.GetOrderAsync(id)),
            Create = async o => J.One(await purchase.CreateOrderAsync(J.To<CreatePurchaseOrderRequest>(o))),
            Update = async (id, o) => J.One(await purchase.UpdateOrderAsync(id, J.To<UpdatePurchaseOrderRequest>(o))),
            Delete = async id => J.One(await purchase.DeleteOrderAsync(id)),
            Pdf = id => purchase.GetPurchaseOrderPdfAsync(id),
            Actions = OrderActions("purchase-invoice", "Create bill",
                async id => J.One(await purchase.ConfirmOrderAsync(id)), async id => J.One(await purchase.CancelOrderAsync(id))),
        });

        // Only the two invoice types set FromOrder, each wrapping its own service's
        // order-to-invoice conversion.
        Add(new DocDef
        {
            Key = "purchase-invoice", Title = "Purchase Invoice", Plural = "Purchase Invoices", Icon = "file-text",
            Kind = DocKind.Invoice, IsSales = false, NoPrefix = "PINV",
            List = async (s, p, n) => J.Page(await purchase.GetInvoicesAsync(s, p, n)),
            Get = async id => J.One(await purchase.GetInvoiceAsync(id)),
            Create = async o => J.One(await purchase.CreateInvoiceAsync(J.To<CreatePurchaseInvoiceRequest>(o))),
            Update = async (id, o) => J.One(await purchase.UpdateInvoiceAsync(id, J.To<UpdatePurchaseInvoiceRequest>(o))),
            Delete = async id => J.One(await purchase.DeleteInvoiceAsync(id)),
            Pdf = id => purchase.GetPurchaseInvoicePdfAsync(id),
            FromOrder = async orderId => J.One(await purchase.ConvertOrderToInvoiceAsync(orderId)),
            Actions = InvoiceActions("Make payment", "Outward",
                async id => J.One(await purchase.PostToAccountingAsync(id)), async id => J.One(await purchase.CancelInvoiceAsync(id))),
        });

        // Purchase-side notes pass isSales false, which makes NextNoAsync ask the purchase service
        // for the "PCN" or "PDN" number.
        Add(Note("purchase-credit-note", "Purchase Credit Note", "PCN", DocKind.CreditNote, false,
            async (s, p, n) => J.Page(await purchase.GetCreditNotesAsync(s, p, n)),
            async id => J.One(await purchase.GetCreditNoteAsync(id)),
            async o => J.One(await purchase.CreateCreditNoteAsync(J.To<CreatePurchaseCreditNoteRequest>(o))),
            async (id, o) => J.One(await purchase.UpdateCreditNoteAsync(id, J.To<UpdatePurchaseCreditNoteRequest>(o))),
            async id => J.One(await purchase.DeleteCreditNoteAsync(id)),
            id => purchase.GetPurchaseCreditNotePdfAsync(id),
            async id => J.One(await purchase.PostCreditNoteAsync(id))));

        Add(Note("purchase-debit-note", "Purchase Debit Note", "PDN", DocKind.DebitNote, false,
            async (s, p, n) => J.Page(await purchase.GetDebitNotesAsync(s, p, n)),
            async id => J.One(await purchase.GetDebitNoteAsync(id)),
            async o => J.One(await purchase.CreateDebitNoteAsync(J.To<CreatePurchaseDebitNoteRequest>(o))),
            async (id, o) => J.One(await purchase.UpdateDebitNoteAsync(id, J.To<UpdatePurchaseDebitNoteRequest>(o))),
            async id => J.One(await purchase.DeleteDebitNoteAsync(id)),
            id => purchase.GetPurchaseDebitNotePdfAsync(id),
            async id => J.One(await purchase.PostDebitNoteAsync(id))));
    }

    /// <summary>The definition for a route key, or null for an unknown key.</summary>
    public DocDef? Find(string? key) => key is not null && _defs.TryGetValue(key, out DocDef? d) ? d : null;

    /// <summary>All definitions, in registration order.</summary>
    public IEnumerable<DocDef> All => _defs.Values;

    /// <summary>
    /// The number the server would give the next document of this type; null when the server
    /// has none to offer, so the form falls back to a draft number.
    /// </summary>
    public async Task<string?> NextNoAsync(DocDef def)
    {
        // Quotations are numbered per side by the quotation service ("Sales" or "Purchase"); every
        // other kind goes to the sales or purchase service with its NoPrefix, e.g. a purchase
        // invoice asks the purchase service for the next "PINV" number.
        ApiResult<string> r = def.Kind == DocKind.Quotation
            ? await _quotes.NextQuotationNoAsync(def.IsSales ? "Sales" : "Purchase")
            : def.IsSales
                ? await _sales.GetNextDocumentNoAsync(def.NoPrefix)
                : await _purchase.GetNextDocumentNoAsync(def.NoPrefix);
        // A failed call, a null number and a whitespace-only number all come back as null.
        return r.Success && !string.IsNullOrWhiteSpace(r.Data) ? r.Data : null;
    }

    /// <summary>
    /// Indexer assignment replaces an entry with the same key (ignoring case) instead of throwing,
    /// so a later registration wins.
    /// </summary>
    private void Add(DocDef d) => _defs[d.Key] = d;

    /// <summary>
    /// Reads the first non-empty of three possible status names and lowercases it, e.g. "Confirmed"
    /// becomes "confirmed"; a document with none gives "", which matches no exact status and
    /// contains none of the substrings the predicates test.
    /// </summary>
    private static string Status(JsonElement d) =>
        (J.First(d, "status", "documentStatus", "workflowStatus") ?? "").ToLowerInvariant();

    /// <summary>
    /// Only a postingStatus equal to "Posted" in any case counts; a missing or other value reads as
    /// unposted.
    /// </summary>
    private static bool Posted(JsonElement d) =>
        (J.Str(d, "postingStatus") ?? "").Equals("Posted", StringComparison.OrdinalIgnoreCase);

    /// <summary>A quotation body carries its side; the form composes the rest.</summary>
    private static SaveQuotationRequest Quote(System.Text.Json.Nodes.JsonObject o, string type)
    {
        // J.To leaves any field that does not fit the request at its default instead of failing
        // the whole conversion.
        SaveQuotationRequest q = J.To<SaveQuotationRequest>(o);
        // Set after conversion so that a form field of the same name cannot change which side the
        // quotation belongs to.
        q.QuotationType = type;
        return q;
    }

    /// <summary>
    /// The button shows only when the lowercased status equals from exactly, so from must be given
    /// in lowercase; running it asks the server to set the quotation's status to status, and it
    /// carries no SuccessText.
    /// </summary>
    private DocAction QuoteStatus(string label, string icon, string status, string from, string style = "") => new()
    {
        Label = label, Icon = icon, Style = style,
        Visible = d => Status(d) == from,
        Run = async id => J.One(await _quotes.SetQuotationStatusAsync(id, new QuotationStatusRequest { Status = status })),
    };

    /// <summary>
    /// Turns a quotation into an order: the server drafts the order, it is saved, and the
    /// quotation is marked converted to it.
    /// </summary>
    private async Task<ApiResult<JsonElement>> ConvertQuoteAsync<TReq, TOrder>(int id, string documentType,
        Func<int, CancellationToken, Task<ApiResult<TReq>>> draft,
        Func<TReq, CancellationToken, Task<ApiResult<TOrder>>> create)
    {
        // No cancellation token is threaded through, so each of the chained calls runs with
        // default.
        ApiResult<TReq> d = await draft(id, default);
        // A failed draft or one without data stops the chain; its envelope, message and errors are
        // returned so the screen reports why the draft failed.
        if (!d.Success || d.Data is null)
        {
            return J.One(d);
        }

        // Converted to an element first so the new order's id can be read generically, whatever
        // the order type.
        ApiResult<JsonElement> order = J.One(await create(d.Data, default));
        // The quotation is marked converted only when the order was created and an id can be read
        // from it, e.g. an id sent as "42" still parses; the mark call's own result is ignored.
        if (order.Success && J.Int(order.Data, "id") is { } orderId)
        {
            await _quotes.MarkQuotationConvertedAsync(id, new MarkConvertedRequest { DocumentType = documentType, DocumentId = orderId });
        }

        // The caller sees the order's result even if marking the quotation converted failed.
        return order;
    }

    /// <summary>
    /// Tracing the substring checks: "draft" shows Confirm and Cancel; "confirmed" shows the
    /// invoice link and Cancel; "invoiced" shows nothing because it contains "invoice" and not
    /// "confirm"; "cancelled" shows nothing.
    /// </summary>
    private static List<DocAction> OrderActions(string invoiceKey, string invoiceLabel,
        Func<int, Task<ApiResult<JsonElement>>> confirm, Func<int, Task<ApiResult<JsonElement>>> cancel) =>
    [
        new DocAction
        {
            // Contains matches substrings, so any status containing "confirm", "cancel" or
            // "invoice" hides this button.
            Label = "Confirm order", Icon = "check", Style = "primary",
            Visible = d => Status(d) is var s && !s.Contains("confirm") && !s.Contains("cancel") && !s.Contains("invoice"),
            Run = confirm, SuccessText = "Order confirmed",
        },
        new DocAction
        {
            Label = invoiceLabel, Icon = "file-text", Style = "ok",
            Visible = d => Status(d).Contains("confirm"),
            NavigateTo = d => $"/doc/{invoiceKey}/new?fromOrder={J.Int(d, "id")}",
        },
        new DocAction
        {
            Label = "Cancel order", Icon = "x", Style = "danger", ConfirmText = "Cancel this order?",
            Visible = d => Status(d) is var s && !s.Contains("cancel") && !s.Contains("invoice"),
            Run = cancel, SuccessText = "Order cancelled",
        },
    ];

    /// <summary>
    /// Post stays visible until postingStatus reads Posted or the status contains "cancel"; the
    /// payment link appears only after posting and while balanceAmount is above zero, and a missing
    /// balance reads as 0, so it stays hidden; Cancel remains offered even after posting.
    /// </summary>
    private static List<DocAction> InvoiceActions(string payLabel, string direction,
        Func<int, Task<ApiResult<JsonElement>>> post, Func<int, Task<ApiResult<JsonElement>>> cancel) =>
    [
        new DocAction
        {
            Label = "Post to accounting", Icon = "check", Style = "primary",
            Visible = d => !Posted(d) && !Status(d).Contains("cancel"),
            Run = post, SuccessText = "Posted",
        },
        new DocAction
        {
            Label = payLabel, Icon = "wallet", Style = "ok",
            Visible = d => Posted(d) && !Status(d).Contains("cancel") && J.Dec(d, "balanceAmount") > 0,
            NavigateTo = d => $"/payments/new?dir={direction}",
        },
        new DocAction
        {
            Label = "Cancel", Icon = "x", Style = "danger", ConfirmText = "Cancel this document?",
            Visible = d => !Status(d).Contains("cancel"),
            Run = cancel, SuccessText = "Cancelled",
        },
    ];

    /// <summary>
    /// Shared builder for the four credit and debit note types; they all use the "file-minus" icon
    /// and, unlike orders and invoices, offer no cancel or follow-on action.
    /// </summary>
    private static DocDef Note(string key, string title, string prefix, DocKind kind, bool isSales,
        Func<string, int, int, Task<PageData<JsonElement>>> list,
        Func<int, Task<ApiResult<JsonElement>>> get,
        Func<System.Text.Json.Nodes.JsonObject, Task<ApiResult<JsonElement>>> create,
        Func<int, System.Text.Json.Nodes.JsonObject, Task<ApiResult<JsonElement>>> update,
        Func<int, Task<ApiResult<JsonElement>>> delete,
        Func<int, Task<byte[]>> pdf,
        Func<int, Task<ApiResult<JsonElement>>> post) => new()
    {
        Key = key, Title = title, Plural = title + "s", Icon = "file-minus",
        Kind = kind, IsSales = isSales, NoPrefix = prefix,
        List = list, Get = get, Create = create, Update = update, Delete = delete, Pdf = pdf,
        Actions =
        [
            new DocAction
            {
                // Same visibility rule as the invoices' Post button: hidden once posted or once
                // the status contains "cancel".
                Label = "Post", Icon = "check", Style = "primary",
                Visible = d => !Posted(d) && !Status(d).Contains("cancel"),
                Run = post, SuccessText = "Posted",
            },
        ],
    };
}
