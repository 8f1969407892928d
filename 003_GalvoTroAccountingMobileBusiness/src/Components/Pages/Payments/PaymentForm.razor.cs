/*
 * Renders a three-step wizard that records money received from a customer or paid to a vendor,
 * either as a new payment or as an edit of a saved one. InitAsync runs on every parameter set. In
 * edit mode it loads the saved payment into the fields and keeps its JSON in _base. For a new
 * payment it reads direction, party, invoice and amount from the query string and loads that
 * party's open invoices. BuildRenderTree draws the step held in _step, and every step change goes
 * through GoStep, which checks party and amount. SaveAsync repeats that check, writes the fields
 * over _base or a fresh JsonObject, adds invoice allocations only for a new payment, sends create
 * or update, and then navigates to the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Payment;
using GalvoTro.Accounting.Model.DTOs.Purchase;
using GalvoTro.Accounting.Model.DTOs.Sales;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Payments
{
    /// <summary>
    /// Receipts and payments share this form.
    /// </summary>
    [Route("/payments/new")]
    [Route("/payments/{Id:int}/edit")]
    public class PaymentForm : ComponentBase
    {
        /// <summary>
        /// These services are set by the framework's injection; null! only silences the nullable
        /// warning until that happens.
        /// </summary>
        [Inject] private LookupService Lookups { get; set; } = null!;
        [Inject] private ToastService Toasts { get; set; } = null!;
        [Inject] private NavigationManager Nav { get; set; } = null!;
        [Inject] private IPurchaseHttpService Purchases { get; set; } = null!;
        [Inject] private ISalesHttpService Sales { get; set; } = null!;
        [Inject] private IPaymentHttpService Payments { get; set; } = null!;

        /// <summary>
        /// Set only by the edit route; its presence switches the whole form into edit mode through
        /// IsEdit.
        /// </summary>
        [Parameter] public int? Id { get; set; }

        /// <summary>"Inward" (receipt) or "Outward" (payment) — from the list page.</summary>
        [SupplyParameterFromQuery(Name = "dir")] public string? Dir { get; set; }
        /// <summary>
        /// Query-string inputs used only for a new payment: a party id, an invoice id to settle and
        /// an amount. InitAsync ignores each one unless it is greater than zero.
        /// </summary>
        [SupplyParameterFromQuery(Name = "party")] public int? PartyQ { get; set; }
        [SupplyParameterFromQuery(Name = "inv")] public int? InvQ { get; set; }
        [SupplyParameterFromQuery(Name = "amt")] public decimal? AmtQ { get; set; }

        private bool IsEdit => Id.HasValue;
        /// <summary>
        /// True means a receipt from a customer, false a payment to a vendor. It decides the lookup
        /// kind, the document-number prefix, the invoice source and which party fields go into the
        /// saved JSON.
        /// </summary>
        private bool _inward = true;
        /// <summary>
        /// Starts true so the first render shows the loading placeholder until InitAsync finishes.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Makes SaveAsync return early on a second click while a save is running, and disables the
        /// action buttons meanwhile.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// _error is a load failure and replaces the whole form with a retry state. _saveError
        /// below is a validation or save message shown above the actions while the form stays
        /// visible.
        /// </summary>
        private string? _error;
        private string? _saveError;

        // fields
        private string? _partyName;
        private string? _docNo;
        /// <summary>
        /// Should match an entry of Modes so the select shows a selected option. "Cash" selects the
        /// cash-account lookup and any other mode selects the bank-account lookup.
        /// </summary>
        private string _mode = "Cash";
        private static readonly string[] Modes = { "Cash", "Cheque", "NEFT", "RTGS", "UPI" };
        private DateOnly _date = DateOnly.FromDateTime(DateTime.Today);
        private string? _chequeNo, _txnId, _ref, _notes;
        /// <summary>
        /// SaveAsync sends only one of _bankId and _cashId, chosen by _mode, so the other keeps its
        /// value on screen but is not sent.
        /// </summary>
        private int? _partyId, _bankId, _cashId;
        private DateOnly? _chequeDate;
        /// <summary>
        /// Zero is shown as an empty input and fails validation, so zero stands for "not entered".
        /// </summary>
        private decimal _amount;

        /// <summary>Open invoices of the chosen party — what this payment settles.</summary>
        private readonly List<OpenInvoice> _invoices = new();
        /// <summary>
        /// True while LoadInvoicesAsync is fetching; RenderInvoices then shows a loading
        /// placeholder instead of the list.
        /// </summary>
        private bool _loadingInv;

        /// <summary>
        /// Recomputed on every read as the sum of the per-invoice amounts; for example, pays of 300
        /// and 200 give 500.
        /// </summary>
        private decimal Allocated => _invoices.Sum(i => i.Pay);

        /// <summary>
        /// The payment JSON loaded in edit mode. SaveAsync writes the form fields over it, so
        /// properties the form does not edit are sent back as loaded. It stays null for a new
        /// payment.
        /// </summary>
        private JsonObject? _base;
        /// <summary>
        /// Holds the keys of fields that failed validation: 'p' for party and 'a' for amount. The
        /// render methods check it to add the invalid styling.
        /// </summary>
        private readonly HashSet<char> _invalid = new();

        // -------- step wizard --------
        private int _step;                                 // 0 amount/party, 1 mode, 2 settle+review
        /// <summary>
        /// The third step is labelled Review in edit mode because invoice settlement is offered
        /// only for new payments.
        /// </summary>
        private string[] StepNames => new[] { "Amount", "Mode", IsEdit ? "Review" : "Settle" };
        private string StepHint => _step switch
        {
            0 => _inward ? "Who paid you, and how much?" : "Whom are you paying, and how much?",
            1 => "How was the money paid?",
            _ => IsEdit ? "Check and save." : "Set the amount against open bills, then save."
        };

        /// <summary>
        /// Each call site uses a fixed sequence number so the diff can match elements between
        /// renders. Each helper is wrapped in its own region so its numbering starting at 0 does
        /// not clash with these numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var title = IsEdit ? "Edit payment" : _inward ? "Receive payment" : "Make payment";

            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, title)));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page");

            builder.OpenComponent<PageHeader>(5);
            builder.AddComponentParameter(6, "Title", title);
            // In edit mode the back link leads to the payment's own page; otherwise it leads to
            // the list.
            builder.AddComponentParameter(7, "BackHref", IsEdit ? $"/payments/{Id}" : "/payments");
            builder.CloseComponent();

            if (_loading)
            {
                builder.OpenComponent<States>(8);
                builder.AddComponentParameter(9, "Mode", "loading");
                builder.AddComponentParameter(10, "Rows", 4);
                builder.CloseComponent();
            }
            else if (_error != null)
            {
                builder.OpenComponent<States>(11);
                builder.AddComponentParameter(12, "Mode", "error");
                builder.AddComponentParameter(13, "Message", _error);
                // Retry reruns the whole load, which also resets the wizard to step 0.
                builder.AddComponentParameter(14, "OnRetry", EventCallback.Factory.Create(this, InitAsync));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Stepper>(15);
                builder.AddComponentParameter(16, "Steps", StepNames);
                builder.AddComponentParameter(17, "Current", _step);
                // AllowAll lets the stepper jump to any step in edit mode. Jumps still go through
                // GoStep, so a missing party or amount sends the user back to step 0.
                builder.AddComponentParameter(18, "AllowAll", IsEdit);
                builder.AddComponentParameter(19, "OnGo", EventCallback.Factory.Create<int>(this, GoStep));
                builder.AddComponentParameter(20, "Hint", StepHint);
                builder.CloseComponent();

                // Direction can be chosen only for a new payment and only on the first step,
                // because changing it clears the party and the invoices.
                if (!IsEdit && _step == 0)
                {
                    builder.OpenRegion(21);
                    RenderDirectionToggle(builder);
                    builder.CloseRegion();
                }

                // Steps 0 and 1 share one card wrapper, while the review step lays out its own
                // cards.
                if (_step < 2)
                {
                    builder.OpenElement(22, "div");
                    builder.AddAttribute(23, "class", "card pad");
                    if (_step == 0)
                    {
                        builder.OpenRegion(24);
                        RenderAmountStep(builder);
                        builder.CloseRegion();
                    }
                    else
                    {
                        builder.OpenRegion(25);
                        RenderModeStep(builder);
                        builder.CloseRegion();
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenRegion(26);
                    RenderReview(builder);
                    builder.CloseRegion();
                }

                // Rendered on every step, so a message set by GoStep or SaveAsync shows on step 0,
                // where the offending fields are.
                if (_saveError != null)
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "banner err");
                    builder.OpenComponent<Icon>(29);
                    builder.AddComponentParameter(30, "Name", "alert");
                    builder.CloseComponent();
                    builder.OpenElement(31, "span");
                    builder.AddContent(32, _saveError);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenRegion(33);
                RenderActions(builder);
                builder.CloseRegion();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Both buttons call SetDirection, which does nothing when the clicked direction is already
        /// active.
        /// </summary>
        private void RenderDirectionToggle(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "seg mb");

            b.OpenElement(2, "button");
            b.AddAttribute(3, "class", _inward ? "active" : "");
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDirection(true)));
            b.AddContent(5, "Received (from customer)");
            b.CloseElement();

            b.OpenElement(6, "button");
            b.AddAttribute(7, "class", !_inward ? "active" : "");
            b.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDirection(false)));
            b.AddContent(9, "Paid (to vendor)");
            b.CloseElement();

            b.CloseElement();
        }

        private void RenderAmountStep(RenderTreeBuilder b)
        {
            // Customer and vendor lookups use different sequence numbers, so switching direction
            // replaces the lookup component instead of reusing it with the other kind.
            if (_inward) RenderPartyLookup(b, 0, LookupKind.Customer, "Customer");
            else RenderPartyLookup(b, 1, LookupKind.Vendor, "Vendor");

            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "form-grid");

            RenderTextField(b, 4, "Payment no.", _docNo, v => _docNo = v);

            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "field");
            b.AddMarkupContent(7, "<label>Date <span class=\"req\">*</span></label>");
            b.OpenElement(8, "input");
            b.AddAttribute(9, "type", "date");
            b.AddAttribute(10, "class", "input");
            // A date input expects yyyy-MM-dd, so the invariant format is used both to write the
            // value and to parse it back.
            b.AddAttribute(11, "value", _date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // An unparsable or cleared value keeps the previous date, so _date is never empty.
            b.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                _date = DateOnly.TryParse(e.Value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : _date));
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(13, "div");
            b.AddAttribute(14, "class", "field");
            b.AddMarkupContent(15, "<label>Amount (₹) <span class=\"req\">*</span></label>");
            b.OpenElement(16, "input");
            b.AddAttribute(17, "class", "input " + (_invalid.Contains('a') ? "invalid" : ""));
            b.AddAttribute(18, "inputmode", "decimal");
            // The format "0.##" drops trailing zeros, so 1500.50 is shown as 1500.5.
            b.AddAttribute(19, "value", _amount == 0 ? "" : _amount.ToString("0.##", CultureInfo.InvariantCulture));
            b.AddAttribute(20, "placeholder", "0.00");
            // Num turns unparsable text into 0, and zero then fails the amount check in GoStep and
            // SaveAsync.
            b.AddAttribute(21, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _amount = Num(e.Value)));
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
        }

        private void RenderModeStep(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "form-grid");
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "field");
            b.AddMarkupContent(4, "<label>Mode</label>");
            b.OpenElement(5, "select");
            b.AddAttribute(6, "class", "select");
            // If the select reports no value, the mode falls back to "Cash".
            b.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _mode = e.Value?.ToString() ?? "Cash"));
            foreach (var mode in Modes)
            {
                b.OpenElement(8, "option");
                b.AddAttribute(9, "value", mode);
                // The selected flag is set on each option, so the rendered choice follows _mode
                // after every render.
                b.AddAttribute(10, "selected", _mode == mode);
                b.AddContent(11, mode);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // The cash and bank lookups use different sequence numbers, so a mode switch replaces
            // the component. Each lookup writes only to its own field.
            if (_mode == "Cash") RenderAccountLookup(b, 12, LookupKind.CashAccount, "Cash account", _cashId, v => _cashId = v);
            else RenderAccountLookup(b, 13, LookupKind.BankAccount, "Bank account", _bankId, v => _bankId = v);

            // Cheque mode shows cheque number and date, any other non-cash mode shows a
            // transaction number, and Cash shows neither.
            if (_mode == "Cheque")
            {
                b.OpenElement(14, "div");
                b.AddAttribute(15, "class", "form-grid");

                RenderTextField(b, 16, "Cheque no.", _chequeNo, v => _chequeNo = v);

                b.OpenElement(17, "div");
                b.AddAttribute(18, "class", "field");
                b.AddMarkupContent(19, "<label>Cheque date</label>");
                b.OpenElement(20, "input");
                b.AddAttribute(21, "type", "date");
                b.AddAttribute(22, "class", "input");
                b.AddAttribute(23, "value", _chequeDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                b.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    _chequeDate = DateOnly.TryParse(e.Value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null));
                b.CloseElement();
                b.CloseElement();

                b.CloseElement();
            }
            else if (_mode != "Cash")
            {
                RenderTextField(b, 25, "Transaction / UTR no.", _txnId, v => _txnId = v);
            }

            // The reference field is shown in every mode.
            RenderTextField(b, 26, "Reference no.", _ref, v => _ref = v);
        }

        private void RenderReview(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "card pad mb");

            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "kv");
            b.OpenElement(4, "span");
            b.AddContent(5, _inward ? "Received from" : "Paid to");
            b.CloseElement();
            b.OpenElement(6, "span");
            // "Selected" appears when a party id is set but its name was not resolved.
            b.AddContent(7, _partyName ?? "Selected");
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(8, "div");
            b.AddAttribute(9, "class", "kv");
            b.AddMarkupContent(10, "<span>Amount</span>");
            b.OpenElement(11, "span");
            b.AddContent(12, Fmt.Money(_amount, true));
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(13, "div");
            b.AddAttribute(14, "class", "kv");
            b.AddMarkupContent(15, "<span>Mode · date</span>");
            b.OpenElement(16, "span");
            b.AddContent(17, _mode);
            b.AddMarkupContent(18, " · ");
            b.AddContent(19, Fmt.Date(_date));
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();

            // Invoice settlement is shown only for a new payment, matching SaveAsync, which sends
            // allocations only in that case.
            if (!IsEdit)
            {
                b.OpenRegion(20);
                RenderInvoices(b);
                b.CloseRegion();
            }

            b.OpenElement(21, "div");
            b.AddAttribute(22, "class", "field mt");
            b.AddMarkupContent(23, "<label>Notes</label>");
            b.OpenElement(24, "textarea");
            b.AddAttribute(25, "class", "textarea");
            // The binder together with SetUpdatesAttributeName produces two-way binding: the value
            // is written from _notes and updated on change.
            b.AddAttribute(26, "value", BindConverter.FormatValue(_notes));
            b.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, v => _notes = v, _notes));
            b.SetUpdatesAttributeName("value");
            b.CloseElement();
            b.CloseElement();
        }

        private void RenderInvoices(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "section-title");
            b.AddMarkupContent(2, "<span>Settle invoices</span>");
            b.OpenElement(3, "span");
            b.AddContent(4, Fmt.Money(Allocated, true));
            b.AddContent(5, " of ");
            b.AddContent(6, Fmt.Money(_amount, true));
            b.CloseElement();
            b.CloseElement();

            // The checks run in order: no party, then loading, then no open invoices, then the
            // editable list.
            if (!_partyId.HasValue)
            {
                b.OpenElement(7, "div");
                b.AddAttribute(8, "class", "card");
                b.OpenComponent<States>(9);
                b.AddComponentParameter(10, "Title", "Pick a party first");
                b.AddComponentParameter(11, "Message", "Their open invoices will appear here.");
                b.AddComponentParameter(12, "IconName", "file-text");
                b.CloseComponent();
                b.CloseElement();
            }
            else if (_loadingInv)
            {
                b.OpenComponent<States>(13);
                b.AddComponentParameter(14, "Mode", "loading");
                b.AddComponentParameter(15, "Rows", 2);
                b.CloseComponent();
            }
            else if (_invoices.Count == 0)
            {
                b.OpenElement(16, "div");
                b.AddAttribute(17, "class", "banner info");
                b.OpenComponent<Icon>(18);
                b.AddComponentParameter(19, "Name", "info");
                b.CloseComponent();
                // This matches SaveAsync, which marks the payment as an advance when nothing is
                // allocated.
                b.AddMarkupContent(20, "<span>No open invoices. The amount will be recorded as an advance.</span>");
                b.CloseElement();
            }
            else
            {
                b.OpenElement(21, "div");
                b.AddAttribute(22, "class", "card");
                foreach (var inv in _invoices)
                {
                    b.OpenElement(23, "div");
                    b.AddAttribute(24, "class", "list-item");
                    b.AddAttribute(25, "style", "cursor:default");

                    b.OpenElement(26, "div");
                    b.AddAttribute(27, "class", "li-body");
                    b.OpenElement(28, "div");
                    b.AddAttribute(29, "class", "li-title");
                    b.AddContent(30, inv.No);
                    b.CloseElement();
                    b.OpenElement(31, "div");
                    b.AddAttribute(32, "class", "li-sub");
                    b.AddContent(33, Fmt.Date(inv.Due));
                    b.AddMarkupContent(34, " · Balance ");
                    b.AddContent(35, Fmt.Money(inv.Balance, true));
                    b.CloseElement();
                    b.CloseElement();

                    b.OpenElement(36, "input");
                    b.AddAttribute(37, "class", "input");
                    b.AddAttribute(38, "style", "width:112px;text-align:right");
                    b.AddAttribute(39, "inputmode", "decimal");
                    b.AddAttribute(40, "placeholder", "0.00");
                    b.AddAttribute(41, "value", inv.Pay == 0 ? "" : inv.Pay.ToString("0.##", CultureInfo.InvariantCulture));
                    // A typed amount is capped at the invoice balance, so entering 900 against a
                    // balance of 750 stores 750. It is not capped by the payment amount; SaveAsync
                    // rejects a total above it.
                    b.AddAttribute(42, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => inv.Pay = Math.Min(Num(e.Value), inv.Balance)));
                    b.CloseElement();

                    b.OpenElement(43, "button");
                    b.AddAttribute(44, "class", "btn btn-sm");
                    // Full sets Pay to the whole balance without looking at how much of the
                    // payment is still unallocated.
                    b.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => inv.Pay = inv.Balance));
                    b.AddContent(46, "Full");
                    b.CloseElement();

                    b.CloseElement();
                }
                b.CloseElement();

                b.OpenElement(47, "div");
                b.AddAttribute(48, "class", "row between mt-s small muted");
                b.OpenElement(49, "span");
                b.AddContent(50, "Unallocated: ");
                b.OpenElement(51, "b");
                // The unallocated figure is floored at zero, so an over-allocation shows 0 rather
                // than a negative amount.
                b.AddContent(52, Fmt.Money(Math.Max(0m, _amount - Allocated), true));
                b.CloseElement();
                b.CloseElement();
                b.OpenElement(53, "button");
                b.AddAttribute(54, "class", "btn btn-ghost btn-sm");
                b.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AutoAllocate));
                b.AddContent(56, "Auto-allocate");
                b.CloseElement();
                b.CloseElement();
            }
        }

        private void RenderActions(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "sticky-actions");

            // Step 0 offers Cancel, which leaves the form; later steps offer Back instead.
            if (_step == 0)
            {
                b.OpenElement(2, "button");
                b.AddAttribute(3, "class", "btn");
                b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                b.AddAttribute(5, "disabled", _saving);
                b.AddContent(6, "Cancel");
                b.CloseElement();
            }
            else
            {
                b.OpenElement(7, "button");
                b.AddAttribute(8, "class", "btn");
                b.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoStep(_step - 1)));
                b.AddAttribute(10, "disabled", _saving);
                b.AddContent(11, "Back");
                b.CloseElement();
            }

            if (_step < 2)
            {
                b.OpenElement(12, "button");
                b.AddAttribute(13, "class", "btn btn-primary");
                b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoStep(_step + 1)));
                b.OpenElement(15, "span");
                b.AddContent(16, "Next: ");
                // Indexing _step + 1 stays within the three step names because this branch runs
                // only when _step is below 2.
                b.AddContent(17, StepNames[_step + 1]);
                b.CloseElement();
                b.OpenComponent<Icon>(18);
                b.AddComponentParameter(19, "Name", "chevron-right");
                b.CloseComponent();
                b.CloseElement();
            }

            // In edit mode Save is available on every step; for a new payment it appears only on
            // the last step.
            if (_step == 2 || IsEdit)
            {
                b.OpenElement(20, "button");
                b.AddAttribute(21, "class", "btn btn-primary");
                b.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                b.AddAttribute(23, "disabled", _saving);
                if (_saving)
                {
                    b.AddMarkupContent(24, "<span class=\"spinner sm\"></span>");
                }
                else
                {
                    b.OpenComponent<Icon>(25);
                    b.AddComponentParameter(26, "Name", "check");
                    b.CloseComponent();
                }
                b.OpenElement(27, "span");
                b.AddContent(28, IsEdit ? "Save changes" : "Save payment");
                b.CloseElement();
                b.CloseElement();
            }

            b.CloseElement();
        }

        /// <summary>
        /// The party lookup is required, marked invalid when 'p' is in _invalid, and disabled in
        /// edit mode, so a saved payment's party cannot change. A pick sets the id through
        /// OnPartyChanged, which also reloads invoices, and sets the display name through OnPicked.
        /// </summary>
        private void RenderPartyLookup(RenderTreeBuilder b, int seq, LookupKind kind, string label)
        {
            b.OpenRegion(seq);
            b.OpenComponent<LookupField>(0);
            b.AddComponentParameter(1, "Kind", kind);
            b.AddComponentParameter(2, "Label", label);
            b.AddComponentParameter(3, "Required", true);
            b.AddComponentParameter(4, "Invalid", _invalid.Contains('p'));
            b.AddComponentParameter(5, "Value", _partyId);
            b.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<int?>(this, OnPartyChanged));
            b.AddComponentParameter(7, "OnPicked", EventCallback.Factory.Create<LookupItem>(this, p => _partyName = p?.Name));
            b.AddComponentParameter(8, "Display", _partyName);
            b.AddComponentParameter(9, "Disabled", IsEdit);
            b.CloseComponent();
            b.CloseRegion();
        }

        /// <summary>
        /// Account lookups are optional and carry no validation; the setter passed in decides which
        /// field is written.
        /// </summary>
        private void RenderAccountLookup(RenderTreeBuilder b, int seq, LookupKind kind, string label, int? value, Action<int?> set)
        {
            b.OpenRegion(seq);
            b.OpenComponent<LookupField>(0);
            b.AddComponentParameter(1, "Kind", kind);
            b.AddComponentParameter(2, "Label", label);
            b.AddComponentParameter(3, "Value", value);
            b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<int?>(this, set));
            b.CloseComponent();
            b.CloseRegion();
        }

        /// <summary>
        /// Builds a labelled text input with two-way binding. The label text is inserted into the
        /// markup as given.
        /// </summary>
        private void RenderTextField(RenderTreeBuilder b, int seq, string label, string? value, Action<string?> set)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "field");
            b.AddMarkupContent(2, $"<label>{label}</label>");
            b.OpenElement(3, "input");
            b.AddAttribute(4, "class", "input");
            b.AddAttribute(5, "value", BindConverter.FormatValue(value));
            b.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, set, value));
            b.SetUpdatesAttributeName("value");
            b.CloseElement();
            b.CloseElement();
            b.CloseRegion();
        }

        /// <summary>
        /// The only gate between steps. Moving to any step above 0 requires a party id greater than
        /// zero and an amount greater than zero. On failure the keys go into _invalid, the message
        /// names the first problem (party before amount), and the step is forced to 0. Moving to
        /// step 0 always succeeds. The result is clamped, so GoStep(3) lands on step 2.
        /// </summary>
        private void GoStep(int step)
        {
            _saveError = null;
            _invalid.Clear();
            if (step > 0)
            {
                if (!_partyId.HasValue || _partyId <= 0) _invalid.Add('p');
                if (_amount <= 0) _invalid.Add('a');
                if (_invalid.Count > 0)
                {
                    _saveError = _invalid.Contains('p') ? $"Please select a {(_inward ? "customer" : "vendor")}." : "Amount must be greater than zero.";
                    step = 0;
                }
            }
            _step = Math.Clamp(step, 0, 2);
        }

        /// <summary>
        /// This runs on every parameter set, including a change of query string on the same route,
        /// so the form reloads and returns to step 0 each time.
        /// </summary>
        protected override async Task OnParametersSetAsync() => await InitAsync();

        private async Task InitAsync()
        {
            _loading = true;
            _step = 0;
            _error = null;
            try
            {
                if (IsEdit)
                {
                    var r = await Payments.GetPaymentAsync(Id!.Value);
                    // An early return still runs the finally block, so _loading is cleared and the
                    // error state renders.
                    if (!r.Success || r.Data is null) { _error = J.Error(r, "Could not load this payment."); return; }
                    var el = J.ToEl(r.Data);
                    // The raw JSON is parsed again into a mutable JsonObject, which SaveAsync
                    // later uses as the base of the update.
                    _base = System.Text.Json.Nodes.JsonNode.Parse(el.GetRawText()) as JsonObject;
                    _inward = J.Str(el, "paymentDirection") == "Inward";
                    _docNo = J.Str(el, "documentNo");
                    // A missing document date keeps today's date.
                    _date = J.Date(el, "documentDate") ?? _date;
                    // Only the id and name of the party matching the loaded direction are read.
                    _partyId = _inward ? J.Int(el, "customerId") : J.Int(el, "vendorId");
                    _partyName = _inward ? J.Str(el, "customerName") : J.Str(el, "vendorName");
                    _amount = J.Dec(el, "amount");
                    _mode = J.Str(el, "paymentType") ?? "Cash";
                    _bankId = J.Int(el, "bankAccountId");
                    _cashId = J.Int(el, "cashAccountId");
                    _chequeNo = J.Str(el, "chequeNo");
                    _chequeDate = J.Date(el, "chequeDate");
                    _txnId = J.Str(el, "transactionId");
                    _ref = J.Str(el, "referenceNo");
                    _notes = J.Str(el, "notes");
                    // Edit mode skips fetching a new document number and loading invoices.
                    return;
                }

                // new — direction comes from the query string ("dir")
                _inward = !string.Equals(Dir, "Outward", StringComparison.OrdinalIgnoreCase);
                await RefreshDocNoAsync();

                // A pre-chosen party is used only when its id is positive.
                if (PartyQ.HasValue && PartyQ > 0)
                {
                    _partyId = PartyQ;
                    var p = await Lookups.ResolveAsync(_inward ? LookupKind.Customer : LookupKind.Vendor, PartyQ.Value);
                    _partyName = p?.Name;
                    // came here from an openings / item-wise screen with the balance and
                    // the bill already chosen — settle that bill straight away
                    await LoadInvoicesAsync();
                    // The amount is pre-filled only when positive. The invoice is pre-settled only
                    // if it is among the loaded open invoices, capped at its balance: an amount of
                    // 1000 against a balance of 600 gives Pay 600 and leaves 400 unallocated.
                    if (AmtQ is > 0)
                    {
                        _amount = AmtQ.Value;
                        var inv = InvQ is > 0 ? _invoices.FirstOrDefault(i => i.Id == InvQ) : null;
                        if (inv is not null) inv.Pay = Math.Min(AmtQ.Value, inv.Balance);
                    }
                }
            }
            finally { _loading = false; }
        }

        private async Task RefreshDocNoAsync()
        {
            // The prefix is REC for receipts and PAY for payments. If the call fails or returns
            // blank text, a placeholder such as "REC-DRAFT" is used.
            var r = await Payments.GetNextDocumentNoAsync(_inward ? "REC" : "PAY");
            _docNo = r.Success && !string.IsNullOrWhiteSpace(r.Data) ? r.Data : $"{(_inward ? "REC" : "PAY")}-DRAFT";
        }

        /// <summary>
        /// Customers and vendors come from different lookups and invoice sources, so the party and
        /// invoices are cleared and a number with the new prefix is fetched.
        /// </summary>
        private async Task SetDirection(bool inward)
        {
            if (_inward == inward) return;
            _inward = inward;
            _partyId = null;
            _partyName = null;
            _invoices.Clear();
            await RefreshDocNoAsync();
        }

        /// <summary>
        /// The invoices are cleared on any change and reloaded only for a positive id on a new
        /// payment.
        /// </summary>
        private async Task OnPartyChanged(int? id)
        {
            _partyId = id;
            _invoices.Clear();
            if (id.HasValue && id > 0 && !IsEdit) await LoadInvoicesAsync();
        }

        /// <summary>
        /// Open invoices of the chosen party. We pull a generous page and keep
        /// the ones that still carry a balance and aren’t cancelled.
        /// </summary>
        private async Task LoadInvoicesAsync()
        {
            // Calling StateHasChanged here lets the loading placeholder render before the fetch
            // awaits.
            _loadingInv = true;
            StateHasChanged();
            _invoices.Clear();
            try
            {
                if (_inward)
                {
                    // Page 1 with up to 200 rows is fetched and filtered here. Rows are kept when
                    // they belong to this customer, have a positive balance, and have a status
                    // that does not contain "Cancel" in any letter case.
                    var list = await Sales.GetSalesInvoicesAsync(null, 1, 200);
                    foreach (var x in list.Data!.Where(x => x.CustomerId == _partyId && x.BalanceAmount > 0
                                                            && !(x.DocumentStatus ?? "").Contains("Cancel", StringComparison.OrdinalIgnoreCase)))
                        _invoices.Add(new OpenInvoice { Id = x.Id, No = x.DocumentNo, Due = x.DueDate, Balance = x.BalanceAmount });
                }
                else
                {
                    // The same filtering is applied to purchase invoices, matched on vendor id.
                    var list = await Purchases.GetInvoicesAsync(null, 1, 200);
                    foreach (var x in list.Data!.Where(x => x.VendorId == _partyId && x.BalanceAmount > 0
                                                            && !(x.DocumentStatus ?? "").Contains("Cancel", StringComparison.OrdinalIgnoreCase)))
                        _invoices.Add(new OpenInvoice { Id = x.Id, No = x.DocumentNo, Due = x.DueDate, Balance = x.BalanceAmount });
                }
                // Invoices are sorted by due date ascending. Nullable.Compare places null due
                // dates first, so AutoAllocate fills undated invoices before dated ones.
                _invoices.Sort((a, b) => Nullable.Compare(a.Due, b.Due));
            }
            finally { _loadingInv = false; }
        }

        /// <summary>FIFO — walk open invoices oldest-first and pay them down.</summary>
        private void AutoAllocate()
        {
            // Worked example: an amount of 1000 with balances 600, 300 and 500 gives pays of 600,
            // 300 and 100, and the loop then stops. Invoices after the break keep whatever Pay
            // they held before.
            var left = _amount;
            foreach (var inv in _invoices)
            {
                inv.Pay = Math.Min(left, inv.Balance);
                left -= inv.Pay;
                if (left <= 0) break;
            }
        }

        private static decimal Num(object? v)
        {
            // Commas are removed before parsing, so "1,500.50" reads as 1500.50. NumberStyles.Any
            // also accepts signs and currency symbols, and unparsable or null input gives 0.
            var s = v?.ToString()?.Replace(",", "").Trim();
            return decimal.TryParse(s, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0;
        }

        /// <summary>
        /// replace: true swaps the form out of browser history, so going back does not return to
        /// it.
        /// </summary>
        private void Cancel() => Nav.NavigateTo(IsEdit ? $"/payments/{Id}" : "/payments", replace: true);

        private async Task SaveAsync()
        {
            if (_saving) return;
            _saveError = null;
            _invalid.Clear();
            // These are the same checks as in GoStep. They are repeated because edit mode can save
            // from any step.
            if (!_partyId.HasValue || _partyId <= 0) _invalid.Add('p');
            if (_amount <= 0) _invalid.Add('a');
            if (_invalid.Count > 0)
            {
                _step = 0;                       // send them back to where the error is
                _saveError = _invalid.Contains('p') ? $"Please select a {(_inward ? "customer" : "vendor")}." : "Amount must be greater than zero.";
                return;
            }
            // This allows a tolerance of half a hundredth: with an amount of 1000, allocations
            // totalling 1000.004 pass, while 1000.01 is rejected.
            if (Allocated > _amount + 0.005m)
            {
                _saveError = "Allocated amount is more than the payment amount.";
                return;
            }

            // An edit writes over the loaded JSON; a new payment starts from an empty object.
            var o = _base ?? new JsonObject();
            o["documentNo"] = _docNo ?? "";
            o["documentDate"] = _date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            o["paymentType"] = _mode;
            o["paymentDirection"] = _inward ? "Inward" : "Outward";
            o["partyType"] = _inward ? "Customer" : "Vendor";
            // Exactly one of customerId and vendorId carries the party id; the other is written as
            // an explicit null.
            o["customerId"] = _inward ? _partyId : null;
            o["vendorId"] = _inward ? null : _partyId;
            // Only the account matching the mode is sent: the bank account for non-cash modes and
            // the cash account for Cash.
            o["bankAccountId"] = _mode == "Cash" ? null : _bankId;
            o["cashAccountId"] = _mode != "Cash" ? null : _cashId;
            o["amount"] = _amount;
            o["referenceNo"] = string.IsNullOrWhiteSpace(_ref) ? null : _ref;
            // Cheque fields are sent only in Cheque mode, even if values were entered earlier
            // under that mode.
            o["chequeNo"] = _mode == "Cheque" && !string.IsNullOrWhiteSpace(_chequeNo) ? _chequeNo : null;
            o["chequeDate"] = _mode == "Cheque" ? _chequeDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null;
            o["transactionId"] = string.IsNullOrWhiteSpace(_txnId) ? null : _txnId;
            o["notes"] = string.IsNullOrWhiteSpace(_notes) ? null : _notes;
            // An exchange rate already present in the loaded payment is kept; otherwise 1 is
            // written.
            o["exchangeRate"] = o["exchangeRate"] ?? 1m;
            o["isActive"] = true;
            // Only a new payment gets a Draft status, the advance flags, an empty lines array and
            // the invoice allocations; an edit leaves these as loaded.
            if (!IsEdit)
            {
                o["documentStatus"] = "Draft";
                // Nothing allocated makes the payment an advance, and a partial allocation marks
                // it on account. A full allocation sets both flags to false. For example, an
                // amount of 1000 with 400 allocated gives isAdvance false and isOnAccount true.
                o["isAdvance"] = Allocated == 0;
                o["isOnAccount"] = Allocated > 0 && Allocated < _amount;
                o["lines"] = new JsonArray();

                var allocs = new JsonArray();
                // Only invoices with a positive Pay are sent, each tagged as a sales or purchase
                // invoice according to the direction.
                foreach (var inv in _invoices.Where(i => i.Pay > 0))
                    allocs.Add(new JsonObject
                    {
                        ["invoiceType"] = _inward ? "SalesInvoice" : "PurchaseInvoice",
                        ["invoiceId"] = inv.Id,
                        ["amount"] = inv.Pay
                    });
                o["invoiceAllocations"] = allocs;
            }

            _saving = true;
            try
            {
                // An edit sends an update with the route id, and a new payment sends a create.
                var result = IsEdit
                    ? J.One<PaymentResponse>(await Payments.UpdatePaymentAsync(Id!.Value, J.To<UpdatePaymentRequest>(o)))
                    : J.One<PaymentResponse>(await Payments.CreatePaymentAsync(J.To<CreatePaymentRequest>(o)));
                // On failure the message is shown and the form stays open; the finally block
                // clears _saving.
                if (!result.Success) { _saveError = J.Error(result, "Could not save the payment."); return; }
                Toasts.Success(IsEdit ? "Payment updated" : "Payment saved");
                // For a new payment the id is read from the response. If it is not above zero, the
                // list page opens instead of the detail page.
                int? newId = IsEdit ? Id : J.Int(result.Data, "id");
                Nav.NavigateTo(newId is > 0 ? $"/payments/{newId}" : "/payments", replace: true);
            }
            catch (System.Text.Json.JsonException ex) { _saveError = "Some values are invalid: " + ex.Message; }
            catch (Exception ex) { _saveError = "Unexpected error: " + ex.Message; }
            finally { _saving = false; }
        }

        /// <summary>One open bill being settled in this payment.</summary>
        private sealed class OpenInvoice
        {
            /// <summary>
            /// Id of the sales or purchase invoice; SaveAsync sends it as invoiceId.
            /// </summary>
            public int Id;
            public string No = "";
            public DateOnly? Due;
            /// <summary>
            /// Open amount as loaded; it caps Pay for typed entries, for Full and for
            /// auto-allocation.
            /// </summary>
            public decimal Balance;
            /// <summary>
            /// Portion of this payment set against the invoice; zero means the invoice is not
            /// settled and is left out of the allocations.
            /// </summary>
            public decimal Pay;
        }
    }
}
