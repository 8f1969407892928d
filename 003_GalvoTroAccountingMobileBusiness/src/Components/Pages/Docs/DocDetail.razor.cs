/*
 * Shows one accounting document, picked by a registry key and a numeric id from the route, as a
 * detail page whose render tree is built by hand. OnParametersSetAsync looks up the DocDef for the
 * key and calls LoadAsync, which fetches the document and copies its line array into _lines.
 * BuildRenderTree then shows a loading, error or document view, chosen from _loading, _error and
 * _doc. Workflow actions, share and delete all call delegates on the DocDef, and the shared _busy
 * flag disables their buttons while a call runs. A successful action reloads the document; a
 * successful delete navigates back to the list for the key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Docs;

/// <summary>
/// The int constraint means a non-numeric id never reaches this component.
/// </summary>
[Route("/doc/{Key}/{Id:int}")]
public class DocDetail : ComponentBase
{
    [Inject] DocRegistry Docs { get; set; } = default!;
    [Inject] NavigationManager Nav { get; set; } = default!;
    [Inject] DialogService Dialogs { get; set; } = default!;
    [Inject] ToastService Toasts { get; set; } = default!;
    [Inject] ICustomerHttpService Customers { get; set; } = default!;
    [Inject] IVendorHttpService Vendors { get; set; } = default!;

    /// <summary>
    /// Looked up in Docs on every parameter change; an unknown key leaves _def null and ends in the
    /// "Unknown screen." error.
    /// </summary>
    [Parameter] public string Key { get; set; } = "";
    [Parameter] public int Id { get; set; }

    /// <summary>
    /// Definition for the current Key; its delegates (Get, Delete, Pdf, actions) do all the server
    /// work for this page.
    /// </summary>
    private DocDef? _def;
    /// <summary>
    /// Null while loading, after a failed load, or before the first load finishes.
    /// </summary>
    private JsonElement? _doc;
    /// <summary>
    /// Replaced only after a successful load; a failed load leaves the old list, but nothing shows
    /// it because _doc is null then.
    /// </summary>
    private List<JsonElement> _lines = new();
    private bool _loading = true;
    /// <summary>
    /// Bound to the disabled attribute of every share, action and delete button.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it exists only after the first render.
    /// </summary>
    private ShareSheet _share = default!;
    private string? _error;

    // Edit is allowed only before the document is posted / cancelled.
    private bool CanEdit
    {
        get
        {
            // With no document loaded there is nothing to edit, so both edit and delete stay
            // hidden.
            if (_doc is not { } d) return false;
            var posting = (J.Str(d, "postingStatus") ?? "");
            var doc = (J.Str(d, "documentStatus") ?? "");
            var workflow = (J.Str(d, "workflowStatus") ?? "");
            // The ?? "" above turns a missing status into an empty string, which passes every
            // check. For example postingStatus "posted" blocks editing (exact match, case
            // ignored), documentStatus "Cancelled" blocks it (contains "Cancel"), and "Unposted"
            // does not block it.
            return !posting.Equals("Posted", System.StringComparison.OrdinalIgnoreCase)
                && !doc.Contains("Cancel", System.StringComparison.OrdinalIgnoreCase)
                && !workflow.Contains("Cancel", System.StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The title, header and share sheet render in every state; only the body switches between
    /// loading, error and document. If _doc is set but _def is null, the body is left empty.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, _def?.Title ?? "Document")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page");

        builder.OpenComponent<PageHeader>(5);
        // Header title falls back from documentNo to the definition title to "Document".
        builder.AddComponentParameter(6, "Title",
            _doc is { } header ? J.Str(header, "documentNo", _def?.Title ?? "Document") : _def?.Title ?? "Document");
        builder.AddComponentParameter(7, "Subtitle", _def?.Title);
        // The back link goes to the list for this key, or to /transactions when the key matched no
        // definition.
        builder.AddComponentParameter(8, "BackHref", _def is null ? "/transactions" : "/doc/" + _def.Key);
        builder.AddAttribute(9, "Actions", (RenderFragment)RenderHeaderActions);
        builder.CloseComponent();

        if (_loading)
        {
            builder.OpenComponent<States>(10);
            builder.AddComponentParameter(11, "Mode", "loading");
            builder.AddComponentParameter(12, "Rows", 5);
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(13);
            builder.AddComponentParameter(14, "Mode", "error");
            builder.AddComponentParameter(15, "Message", _error);
            // Retry runs the same LoadAsync used on parameter changes.
            builder.AddComponentParameter(16, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_doc is { } d && _def is not null)
        {
            RenderDocument(builder, d, _def);
        }

        builder.CloseElement();

        // Placed outside the page div and outside the state branches, so the reference is captured
        // even while loading or on error.
        builder.OpenComponent<ShareSheet>(17);
        builder.AddComponentReferenceCapture(18, r => _share = (ShareSheet)r);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers restart at 0 here because this fragment gets its own builder from
    /// PageHeader.
    /// </summary>
    private void RenderHeaderActions(RenderTreeBuilder b)
    {
        // Share needs both a loaded document and a Pdf delegate on the definition.
        if (_doc is not null && _def?.Pdf is not null)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "class", "icon-btn");
            b.AddAttribute(2, "aria-label", "Share PDF");
            b.AddAttribute(3, "disabled", _busy);
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SharePdf));
            b.OpenComponent<Icon>(5);
            b.AddComponentParameter(6, "Name", "share");
            b.CloseComponent();
            b.CloseElement();
        }

        if (_doc is not null && CanEdit)
        {
            b.OpenElement(7, "button");
            b.AddAttribute(8, "class", "write icon-btn brand");
            b.AddAttribute(9, "aria-label", "Edit");
            b.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => Nav.NavigateTo($"/doc/{Key}/{Id}/edit")));
            b.OpenComponent<Icon>(11);
            b.AddComponentParameter(12, "Name", "edit");
            b.CloseComponent();
            b.CloseElement();
        }
    }

    /// <summary>
    /// Called only once the document and its definition are both present; sections render in a
    /// fixed order: hero, badges, stepper, actions, items, summary, notes, share, delete.
    /// </summary>
    private void RenderDocument(RenderTreeBuilder b, JsonElement d, DocDef def)
    {
        // Party, grand total, dates and balance.
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "hero-card");
        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "lbl");
        b.AddContent(4, J.Str(d, def.PartyNameField, def.PartyLabel));
        b.CloseElement();
        b.OpenElement(5, "div");
        b.AddAttribute(6, "class", "val");
        b.AddContent(7, Fmt.Money(J.Dec(d, "grandTotal"), true));
        b.CloseElement();
        b.OpenElement(8, "div");
        b.AddAttribute(9, "class", "sub");
        b.OpenElement(10, "span");
        b.AddContent(11, Fmt.Date(J.Date(d, "documentDate")));
        b.CloseElement();
        // The due date shows only when the definition says this kind has one and the document
        // carries a date.
        if (def.HasDueDate && J.Date(d, "dueDate") is { } due)
        {
            b.OpenElement(12, "span");
            b.AddContent(13, "Due ");
            b.AddContent(14, Fmt.Date(due));
            b.CloseElement();
        }
        if (J.Has(d, "balanceAmount"))
        {
            b.OpenElement(15, "span");
            b.AddContent(16, "Balance ");
            b.OpenElement(17, "b");
            b.AddContent(18, Fmt.Money(J.Dec(d, "balanceAmount"), true));
            b.CloseElement();
            b.CloseElement();
        }
        b.CloseElement();
        b.CloseElement();

        // Status badges.
        b.OpenElement(19, "div");
        b.AddAttribute(20, "class", "row wrap mt");
        b.AddAttribute(21, "style", "gap:6px");
        // One badge per non-empty status among these five fields, in this order. The visible label
        // drops the word "Status" from the humanized field name, and the tooltip keeps the full
        // name.
        foreach (var field in new[] { "documentStatus", "workflowStatus", "approvalStatus", "postingStatus", "settlementStatus" })
        {
            var value = J.Str(d, field);
            if (string.IsNullOrEmpty(value)) continue;
            b.OpenElement(22, "span");
            b.AddAttribute(23, "class", "badge " + Fmt.StatusClass(value));
            b.AddAttribute(24, "title", Fmt.Humanize(field));
            b.AddContent(25, Fmt.Humanize(field).Replace("Status", "").Trim());
            b.AddContent(26, ": ");
            b.AddContent(27, value);
            b.CloseElement();
        }
        b.CloseElement();

        // A stepper appears only for the six keys handled in NextStepFor.
        if (NextStepFor(def.Key, d) is { } step)
        {
            b.OpenComponent<NextStep>(28);
            b.AddComponentParameter(29, "Steps", step.Steps);
            b.AddComponentParameter(30, "Current", step.Current);
            b.AddComponentParameter(31, "Hint", step.Hint);
            b.CloseComponent();
        }

        // Workflow actions available for the current state.
        var actions = def.Actions.Where(a => a.Visible(d)).ToList();
        if (actions.Count > 0)
        {
            b.AddMarkupContent(32, "<div class=\"section-title\"><span>Actions</span></div>");
            b.OpenElement(33, "div");
            b.AddAttribute(34, "class", "stack");
            foreach (var a in actions)
            {
                // An unrecognised style gives no colour class, only the base button classes.
                var style = a.Style switch
                {
                    "primary" => "btn-primary",
                    "ok"      => "btn-ok",
                    "danger"  => "btn-danger",
                    _         => "",
                };
                b.OpenElement(35, "button");
                b.AddAttribute(36, "class", "write btn btn-block " + style);
                b.AddAttribute(37, "disabled", _busy);
                // Each button's lambda captures its own loop variable, so a tap runs that button's
                // action.
                b.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RunAsync(a)));
                b.OpenComponent<Icon>(39);
                b.AddComponentParameter(40, "Name", a.Icon);
                b.CloseComponent();
                b.AddContent(41, " ");
                b.AddContent(42, a.Label);
                b.CloseElement();
            }
            b.CloseElement();
        }

        // Line items.
        b.OpenElement(43, "div");
        b.AddAttribute(44, "class", "section-title");
        b.AddMarkupContent(45, "<span>Items</span>");
        b.OpenElement(46, "span");
        b.AddContent(47, _lines.Count);
        b.AddContent(48, " line(s)");
        b.CloseElement();
        b.CloseElement();

        b.OpenElement(49, "div");
        b.AddAttribute(50, "class", "card");
        foreach (var line in _lines)
        {
            // Discount and tax add text to the subtitle only when positive. With quantity 2, rate
            // 100, discount 10 and tax 18 the line reads like "2 × 100 − 10 + tax 18", in Fmt's
            // number and money format.
            var discount = J.Dec(line, "discountAmount");
            var tax = J.Dec(line, "totalTaxAmount");
            b.OpenElement(51, "div");
            b.AddAttribute(52, "class", "list-item");
            b.AddAttribute(53, "style", "cursor:default");
            b.OpenElement(54, "div");
            b.AddAttribute(55, "class", "li-body");
            b.OpenElement(56, "div");
            b.AddAttribute(57, "class", "li-title");
            b.AddContent(58, J.First(line, "productName", "description"));
            b.CloseElement();
            b.OpenElement(59, "div");
            b.AddAttribute(60, "class", "li-sub");
            b.AddContent(61, Fmt.Num(J.Dec(line, "quantity")));
            b.AddMarkupContent(62, " × ");
            b.AddContent(63, Fmt.Money(J.Dec(line, "rate"), true));
            b.AddContent(64, discount > 0 ? " − " + Fmt.Money(discount, true) : "");
            b.AddContent(65, tax > 0 ? " + tax " + Fmt.Money(tax, true) : "");
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(66, "div");
            b.AddAttribute(67, "class", "li-amount");
            b.AddContent(68, Fmt.Money(J.Dec(line, "netAmount"), true));
            b.CloseElement();
            b.CloseElement();
        }
        // The empty message sits inside the same card, so the card still renders with no lines.
        if (_lines.Count == 0)
            b.AddMarkupContent(69, "<div class=\"pad muted\">No line items.</div>");
        b.CloseElement();

        // Totals.
        void Total(string label, decimal amount, string rowClass = "doc-total", string numClass = "num", string prefix = "")
        {
            b.OpenElement(70, "div");
            b.AddAttribute(71, "class", rowClass);
            b.OpenElement(72, "span");
            b.AddContent(73, label);
            b.CloseElement();
            b.OpenElement(74, "span");
            b.AddAttribute(75, "class", numClass);
            b.AddContent(76, prefix + Fmt.Money(amount, true));
            b.CloseElement();
            b.CloseElement();
        }

        var cgst = J.Dec(d, "totalCgst");
        var sgst = J.Dec(d, "totalSgst");
        var igst = J.Dec(d, "totalIgst");
        var totalTax = J.Dec(d, "totalTaxAmount");
        var headerDiscount = J.Dec(d, "discountAmount");
        var roundOff = J.Dec(d, "roundOff");

        b.AddMarkupContent(77, "<div class=\"section-title\"><span>Summary</span></div>");
        b.OpenElement(78, "div");
        b.AddAttribute(79, "class", "card pad");
        Total("Sub total", J.Dec(d, "subTotal"));
        // The header discount shows with a minus prefix, and only when positive.
        if (headerDiscount > 0) Total("Discount", headerDiscount, prefix: "−");
        Total("Taxable", J.Dec(d, "taxableAmount"));
        if (cgst > 0) Total("CGST", cgst);
        if (sgst > 0) Total("SGST", sgst);
        if (igst > 0) Total("IGST", igst);
        // The single Tax row is a fallback for when no CGST, SGST or IGST part is positive. For
        // example cgst 9 and sgst 9 give two rows and no Tax row; all three at 0 with totalTax 18
        // give one Tax row.
        if (igst + cgst + sgst == 0 && totalTax > 0) Total("Tax", totalTax);
        // Round off shows whenever it is non-zero, so negative adjustments are listed too.
        if (roundOff != 0) Total("Round off", roundOff);
        Total("Grand total", J.Dec(d, "grandTotal"), rowClass: "doc-total grand");
        if (J.Has(d, "paidAmount")) Total("Paid", J.Dec(d, "paidAmount"), numClass: "num pos");
        b.CloseElement();

        // The three field names are passed in this order: notes, reason, remarks.
        var notes = J.First(d, "notes", "reason", "remarks");
        if (!string.IsNullOrWhiteSpace(notes))
        {
            b.AddMarkupContent(80, "<div class=\"section-title\"><span>Notes</span></div>");
            b.OpenElement(81, "div");
            b.AddAttribute(82, "class", "card pad");
            b.AddContent(83, notes);
            b.CloseElement();
        }

        if (def.Pdf is not null)
        {
            b.OpenElement(84, "button");
            b.AddAttribute(85, "class", "btn btn-block mt");
            b.AddAttribute(86, "disabled", _busy);
            b.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SharePdf));
            b.OpenComponent<Icon>(88);
            b.AddComponentParameter(89, "Name", "share");
            b.CloseComponent();
            b.AddContent(90, " Share: WhatsApp, email, PDF");
            b.CloseElement();
        }

        // Delete follows the same rule as Edit, so posted or cancelled documents cannot be deleted
        // from here.
        if (CanEdit)
        {
            b.OpenElement(91, "button");
            b.AddAttribute(92, "class", "write btn btn-danger btn-block mt");
            b.AddAttribute(93, "disabled", _busy);
            b.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
            b.OpenComponent<Icon>(95);
            b.AddComponentParameter(96, "Name", "trash");
            b.CloseComponent();
            b.AddContent(97, " Delete ");
            b.AddContent(98, def.Title);
            b.CloseElement();
        }
    }

    /// <summary>
    /// Runs on the first render and again when the route changes while the page stays open, so the
    /// definition is looked up again each time.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        _def = Docs.Find(Key);
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // An unknown key skips the fetch and goes straight to the error view.
        if (_def is null) { _loading = false; _error = "Unknown screen."; return; }
        _loading = true;
        _error = null;
        // Clearing the document makes the page show the loading skeleton, not stale data, while
        // the fetch runs.
        _doc = null;
        var r = await _def.Get(Id);
        _loading = false;
        if (!r.Success) { _error = J.Error(r, "Could not load this document."); return; }

        _doc = r.Data;
        _lines = new List<JsonElement>();
        // The first of "lines" or "lineItems" that is a non-empty array wins. If "lines" is empty
        // and "lineItems" has two entries, the two entries are used; if neither qualifies, _lines
        // stays empty.
        foreach (var k in new[] { "lines", "lineItems" })
            if (J.TryProp(r.Data, k, out var arr) && arr.ValueKind == JsonValueKind.Array && arr.GetArrayLength() > 0)
            { _lines = arr.EnumerateArray().ToList(); break; }
    }

    /// <summary>
    /// The steps run in order: guard, navigation shortcut, confirmation, then the server call with
    /// _busy set, a toast and a reload.
    /// </summary>
    private async Task RunAsync(DocAction a)
    {
        // A second tap that arrives before the buttons render disabled is turned away.
        if (_doc is not { } d || _busy) return;

        // Navigation actions need no confirmation and never set _busy; the target comes from the
        // current document.
        if (a.NavigateTo is not null) { Nav.NavigateTo(a.NavigateTo(d)); return; }
        // An action with neither a target nor a Run delegate does nothing.
        if (a.Run is null) return;

        // Confirmation is asked only when the action has ConfirmText, and a "danger" style marks
        // the dialog as dangerous; cancelling stops before any server call.
        if (a.ConfirmText is not null
            && !await Dialogs.ConfirmAsync(a.Label, a.ConfirmText, a.Label,
                danger: a.Style == "danger"))
            return;

        // Buttons bind disabled to this flag. The render at the confirmation await came before it
        // was set, so render again to disable them while the action runs.
        _busy = true;
        StateHasChanged();
        var r = await a.Run(Id);
        _busy = false;

        // A failure keeps the current document on screen and shows the error in a toast.
        if (!r.Success) { Toasts.Error(J.Error(r, "That didn't work.")); return; }
        Toasts.Success(a.SuccessText ?? "Done");
        // Reloading updates the badges, stepper, visible actions and CanEdit to the document's new
        // state.
        await LoadAsync();
    }

    /// <summary>
    /// Where this document sits in its lifecycle, shown as a small stepper so an employee
    /// new to the business always knows what the next tap is, and what the money state means.
    /// </summary>
    private static (string[] Steps, int Current, string? Hint)? NextStepFor(string key, JsonElement d)
    {
        var steps = new[] { "Quote", "Order", "Delivery", "Invoice", "Payment" };
        var billSteps = new[] { "Quote", "Order", "Goods", "Bill", "Payment" };
        // The status is lowercased, so the switch arms and Contains checks below are written in
        // lowercase.
        var status = (J.First(d, "status", "documentStatus", "workflowStatus") ?? "").ToLowerInvariant();
        var posted = (J.Str(d, "postingStatus") ?? "").Equals("Posted", System.StringComparison.OrdinalIgnoreCase);
        var cancelled = status.Contains("cancel");
        // Balance drives the invoice and bill step index and the amount in their hints.
        var balance = J.Dec(d, "balanceAmount");

        (string[], int, string?) Quote() => (steps, 0, status switch
        {
            "draft"    => "Check the items, then tap Mark as sent.",
            "sent"     => "Waiting for the customer. Tap Customer accepted, or Create sales order.",
            "accepted" => "Accepted. Tap Create sales order.",
            "converted"=> "Already an order. Continue from the order.",
            "rejected" => "Marked as lost.",
            _          => null,
        });

        (string[], int, string?) Order(string[] s) => (s, 1,
           cancelled ? "This order was cancelled."
           : status.Contains("confirm") ? "Deliver the goods, then tap Create invoice."
           : status.Contains("invoice") ? "Invoiced. Collect the payment from the invoice."
           : "Tap Confirm order to reserve stock.");

        (string[], int, string?) Invoice() => (steps, cancelled ? 3 : !posted ? 3 : balance > 0 ? 4 : 5,
            cancelled ? "This invoice was cancelled."
            : !posted ? "Tap Post to accounting first."
            : balance > 0 ? $"₹{balance:N0} still to collect. Tap Receive payment."
            : "Fully paid. This cycle is complete.");

        (string[], int, string?) PurchaseQ() => (billSteps, 0, status switch
        {
            "received"  => "Check the price. Tap Create purchase order, or Not chosen.",
            "accepted"  => "Accepted. Tap Create purchase order.",
            "converted" => "Already an order. Continue from the order.",
            "rejected"  => "Not chosen.",
            _           => null,
        });

        (string[], int, string?) PurchaseOrder(string[] s) => (s, 1,
           cancelled ? "This order was cancelled."
           : status.Contains("confirm") ? "When the goods arrive, tap Create bill."
           : "Tap Confirm order and send it to the vendor.");

        (string[], int, string?) Bill() => (billSteps, cancelled ? 3 : !posted ? 3 : balance > 0 ? 4 : 5,
            cancelled ? "This bill was cancelled."
            : !posted ? "Tap Post to accounting first."
            : balance > 0 ? $"₹{balance:N0} still to pay. Tap Make payment."
            : "Fully paid. This cycle is complete.");

        // Sales orders use the sales step names and purchase orders the bill names; any other key
        // gives no stepper.
        return key switch
        {
            "sales-quotation"   => Quote(),
            "sales-order"       => Order(steps),
            "sales-invoice"     => Invoice(),
            "vendor-quotation"  => PurchaseQ(),
            "purchase-order"    => PurchaseOrder(billSteps),
            "purchase-invoice"  => Bill(),
            _ => null,
        };
    }

    // ---------------- Share + delete -------------------------------------

    /// <summary>Open the share sheet for this document's PDF and pre-fill the customer or
    /// vendor's contact so the user can send it straight from here.</summary>
    private async Task SharePdf()
    {
        // Does nothing if the definition has no Pdf delegate, the document is missing, or the
        // share sheet has not been captured yet.
        if (_def?.Pdf is not { } pdf || _doc is not { } d || _share is null) return;

        // The document number falls back to the route Id as text.
        var number = J.Str(d, "documentNo", Id.ToString())!;
        var name = J.Str(d, _def.PartyNameField, "")!;
        // The greeting line is added only when a party name is present.
        var greeting = name.Length > 0 ? $"Dear {name},\n" : "";
        var message = $"{greeting}Please find {_def.Title.ToLowerInvariant()} {number} dated "
                      + $"{Fmt.Date(J.Date(d, "documentDate"))} for {Fmt.Money(J.Dec(d, "grandTotal"), true)}.";
        // The balance sentence is added only for invoice-kind definitions with a positive balance.
        if (_def.Kind == DocKind.Invoice && J.Dec(d, "balanceAmount") > 0)
            message += " Balance due: " + Fmt.Money(J.Dec(d, "balanceAmount"), true) + ".";

        // The PDF and the contact are passed as delegates, so neither is fetched until the sheet
        // calls them. The file name swaps spaces for underscores: title "Sales Invoice" and number
        // "INV-7" give "Sales_Invoice_INV-7.pdf".
        await _share.OpenAsync(
            () => pdf(Id),
            fileName: $"{_def.Title.Replace(' ', '_')}_{number}.pdf",
            title: $"{_def.Title} {number}",
            message,
            party: J.Int(d, _def.PartyField) is { } pid and > 0 ? () => ContactAsync(_def.IsSales, pid) : null);
    }

    /// <summary>
    /// Reads the customer or vendor record by id, depending on the sales flag; if that read fails
    /// it returns the default tuple, with every item null.
    /// </summary>
    private async Task<(string name, string? email, string? phone)> ContactAsync(bool sales, int id)
    {
        var party = sales
            ? J.One(await Customers.GetCustomerAsync(id))
            : J.One(await Vendors.GetVendorAsync(id));
        if (!party.Success) return default;

        var email = J.First(party.Data, "email", "contactEmail");
        var phone = J.First(party.Data, "mobile", "phone", "contactPhone");

        // The party record often only stores the contact name; the email and mobile live on
        // its contacts, so fall back to those when the party itself doesn't have them.
        if (email is null || phone is null)
        {
            var contacts = sales
                ? J.ToEls((await Customers.GetContactsAsync(id)).Data)
                : J.ToEls((await Vendors.GetContactsAsync(id)).Data);
            foreach (var c in contacts)
            {
                // ??= keeps the first value found, so the earliest contact that has each field
                // supplies it.
                email ??= J.First(c, "email");
                phone ??= J.First(c, "mobile", "phone");
            }
        }

        // The name comes from customerName, vendorName or name, passed in that order.
        return (J.First(party.Data, "customerName", "vendorName", "name"), email, phone);
    }

    /// <summary>
    /// Confirms first, then calls the definition's Delete delegate with _busy set around the call.
    /// </summary>
    private async Task DeleteAsync()
    {
        if (_def is null) return;
        if (!await Dialogs.ConfirmAsync($"Delete {_def.Title}?",
                "This can't be undone.", "Delete", danger: true))
            return;

        _busy = true;
        var r = await _def.Delete(Id);
        _busy = false;

        // A failed delete leaves the page as it was and shows the error in a toast.
        if (!r.Success) { Toasts.Error(J.Error(r, "Could not delete.")); return; }
        Toasts.Success("Deleted");
        // replace: true swaps the deleted document's address out of history, so Back does not
        // return to it.
        Nav.NavigateTo($"/doc/{Key}", forceLoad: false, replace: true);
    }
}
