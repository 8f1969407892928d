/*
 * Creates or edits one trade document as a three-step form (party, items, review), then posts the
 * header and all lines as a single JSON body. InitAsync finds the registry definition for the
 * route key and fills the header members and the line list from one of three sources: an existing
 * record, an order being converted, or fresh defaults. The line sheet works on a copy held in
 * _edit. Product picks, party pricing, line options and the GST slab lookup adjust that copy, and
 * CommitLine writes it back into _lines. SaveAsync validates, recalculates every line, writes
 * header fields and summed totals onto the loaded JSON, and navigates to the saved record.
 * BuildRenderTree draws the page by hand and picks the step view from _step.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Docs;

/// <summary>
/// The one document editor behind every Doc* page: a three-step form (party, items, review)
/// whose whole draft posts as ONE call — header plus lines together.
///
/// TOTALS ARE COMPUTED HERE, NOT TYPED. <see cref="DocLine"/> settles each line and the
/// header totals are the sum of those, sent alongside the lines, so the server's
/// amount-based checks (credit limit, GST split) see the real document.
/// </summary>
[Route("/doc/{Key}/new")]
[Route("/doc/{Key}/{Id:int}/edit")]
public class DocForm : ComponentBase
{
    /// <summary>The document type key, as registered in the document registry.</summary>
    [Parameter] public string Key { get; set; } = "";

    /// <summary>Editing an existing draft when present; new otherwise.</summary>
    [Parameter] public int? Id { get; set; }

    /// <summary>
    /// An order this document is being raised from: every line is carried
    /// across and it is linked back, so the chain stays connected.
    /// </summary>
    [SupplyParameterFromQuery(Name = "fromOrder")]
    public int? FromOrder { get; set; }

    /// <summary>
    /// Services supplied by Blazor injection. TradeApi serves agreed rates and line options,
    /// Commercial serves product defaults and discount resolution, ProductSvc serves price lists,
    /// Tax serves rate percentages, and Docs serves the per-type definition and the next document
    /// number.
    /// </summary>
    [Inject] private GalvoTro.Accounting.Trade.UI.ITradeApi TradeApi { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ITaxHttpService Tax { get; set; } = default!;
    [Inject] private IProductHttpService ProductSvc { get; set; } = default!;
    [Inject] private ICommercialHttpService Commercial { get; set; } = default!;
    [Inject] private DocRegistry Docs { get; set; } = default!;
    [Inject] private LookupService Lookups { get; set; } = default!;

    /// <summary>
    /// Edit mode depends only on the Id route segment being present. It switches the load path, the
    /// save call, the navigation targets and the Save button visibility, and it turns party
    /// repricing off.
    /// </summary>
    private bool IsEdit => Id is not null;

    /// <summary>Steps shown in the progress bar.</summary>
    private string[] StepNames => new[] { _def!.PartyLabel, "Items", "Review" };

    // ---------- state ----------
    private bool _loading = true;
    /// <summary>
    /// A load failure stored here replaces the whole form with an error state that offers a retry;
    /// it is cleared at the start of each InitAsync.
    /// </summary>
    private string? _error;
    /// <summary>
    /// Holds a validation or save failure shown as a banner above the actions; both GoStep and
    /// SaveAsync clear it before checking again.
    /// </summary>
    private string? _saveError;
    /// <summary>
    /// True while a create or update call is in flight; SaveAsync returns early when it is set, and
    /// the action buttons render disabled.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Index of the current step, 0 to 2, used to index StepNames; GoStep clamps every move into
    /// that range.
    /// </summary>
    private int _step;
    /// <summary>
    /// Controls whether the line sheet is open; the Sheet reports closing back through OpenChanged.
    /// </summary>
    private bool _lineOpen;
    /// <summary>
    /// Position in _lines of the line being edited, or -1 for a new line; CommitLine appends
    /// whenever the value is not a valid index.
    /// </summary>
    private int _editIdx = -1;

    /// <summary>
    /// Null when the route key is not registered, in which case the page renders an unknown-screen
    /// state. Most members use _def! and rely on rendering stopping at that check.
    /// </summary>
    private DocDef? _def;

    // Header fields, kept as plain editable members so the form binds predictably.
    private string? _docNo, _ref, _reason, _origInvoice, _notes;
    /// <summary>
    /// Used only for display in the party lookup and on the review step; SaveAsync never posts it.
    /// </summary>
    private string? _partyName;
    /// <summary>
    /// _warehouseId is the header default warehouse: new lines start with it, and lines still
    /// lacking one are back-filled on change and on save.
    /// </summary>
    private int? _partyId, _warehouseId;
    /// <summary>
    /// Defaults to today when the component is created; Fill keeps this value when the loaded
    /// record has no date.
    /// </summary>
    private DateOnly _date = DateOnly.FromDateTime(DateTime.Today);
    private DateOnly? _due;
    /// <summary>
    /// True means CGST plus SGST, false means IGST; it is passed to every Recalc and ToJson call,
    /// so flipping the switch re-splits tax on the next render.
    /// </summary>
    private bool _intra = true;

    /// <summary>
    /// The loaded record as a mutable tree when editing. SaveAsync writes onto it so that fields
    /// this form never shows go back to the server unchanged.
    /// </summary>
    private JsonObject? _base;
    /// <summary>
    /// _lines holds committed lines, _edit is the working copy shown in the sheet, and _invalid
    /// holds the keys "party", "wh" and "lines" that mark fields red.
    /// </summary>
    private readonly List<DocLine> _lines = new();
    private DocLine? _edit;
    private readonly HashSet<string> _invalid = new();

    /// <summary>
    /// Runs on every parameter change, including moving between document keys on the same component
    /// instance, so the whole form reloads each time.
    /// </summary>
    protected override async Task OnParametersSetAsync() => await InitAsync();

    private async Task InitAsync()
    {
        // The definition is resolved before anything loads. An unknown key returns with _loading
        // already false so the unknown-screen state renders instead of a spinner.
        _def = Docs.Find(Key);
        _error = null;
        if (_def is null) { _loading = false; return; }

        // Resets the step, lines and base record so state from the previously shown document does
        // not leak into this one.
        _loading = true; _step = 0; _lines.Clear(); _base = null;
        try
        {
            if (IsEdit)
            {
                // Get! asserts that the definition supplies a loader whenever an Id is present.
                var r = await _def.Get!(Id!.Value);
                // Returning inside the try still runs the finally block, so _loading clears and
                // the error state renders.
                if (!r.Success) { _error = J.Error(r, "Could not load this document."); return; }
                Fill(r.Data);
                // JsonElement is read-only, so the raw text is parsed again into a JsonObject that
                // SaveAsync can overwrite field by field.
                _base = JsonNode.Parse(r.Data.GetRawText()) as JsonObject;
            }
            else if (FromOrder is { } orderId && orderId > 0 && _def.FromOrder is not null)
            {
                // Converting an order: every line is carried across and the document
                // number resets, or two invoices would share the order's number.
                var r = await _def.FromOrder(orderId);
                // On failure the form shows the error with a retry; no partial order data is kept
                // past this point because Fill has not run.
                if (!r.Success) { _error = J.Error(r, "Could not pre-fill from the order."); return; }
                Fill(r.Data);
                // A sales order's invoice draft names its customer by id only; the review shows the name.
                _partyName ??= _partyId is { } party ? (await Lookups.ResolveAsync(_def.PartyLookup, party))?.Name : null;
                // Keeps the order's own number only if the registry cannot supply a fresh one and
                // returns null.
                _docNo = await Docs.NextNoAsync(_def) ?? _docNo;
                // The link field depends on side: sales documents point at a sales order, purchase
                // documents at a purchase order. SaveAsync writes it only when both the field and
                // the id are set.
                _sourceOrderField = _def.IsSales ? "salesOrderId" : "purchaseOrderId";
                _sourceOrderId = FromOrder;
                // The order's date is replaced with today, because the converted document is
                // raised now.
                _date = DateOnly.FromDateTime(DateTime.Today);
            }
            else
            {
                // If no next number comes back, a placeholder is built from the prefix; a prefix
                // of "INV" gives "INV-DRAFT".
                _docNo = await Docs.NextNoAsync(_def) ?? _def.NoPrefix + "-DRAFT";
                _partyId = null;   // never carry a selection from a previous document
            }
        }
        finally { _loading = false; }
    }

    /// <summary>
    /// Copies header fields from server JSON into the editable members and appends the record's
    /// lines. It does not clear _lines itself, so it relies on InitAsync clearing the list first.
    /// </summary>
    private void Fill(JsonElement d)
    {
        _docNo = J.Str(d, "documentNo");
        // A missing or unreadable date keeps the current _date rather than setting an empty one.
        _date = J.Date(d, "documentDate") ?? _date;
        _due = J.Date(d, "dueDate");
        _partyId = J.Int(d, _def!.PartyField);
        _partyName = J.Str(d, _def.PartyNameField);
        // A purchase invoice keeps the supplier's own number in a separate field. Both fields
        // share _ref and the same input, and SaveAsync writes back to the matching field.
        _ref = _def.Key == "purchase-invoice" ? J.Str(d, "vendorInvoiceNo") : J.Str(d, "referenceNo");
        _reason = J.Str(d, "reason"); _origInvoice = J.Str(d, "originalInvoiceNo"); _notes = J.Str(d, "notes");
        // An absent flag counts as intra-state (true); a present flag is read as given.
        _intra = !J.Has(d, "isIntraState") || J.Bool(d, "isIntraState");

        // The two apps name the collection differently; read both.
        foreach (var key in new[] { "lines", "lineItems" })
        {
            // The first key holding a non-empty array wins, and the break stops the second key
            // being read, so lines are never doubled. An empty "lines" array falls through to
            // "lineItems".
            if (J.TryProp(d, key, out var arr) && arr.ValueKind == JsonValueKind.Array && arr.GetArrayLength() > 0)
            {
                foreach (var x in arr.EnumerateArray())
                {
                    var line = DocLine.FromJson(x);
                    // The header default takes the warehouse of the first line that has one,
                    // unless a default is already set.
                    _warehouseId ??= line.WarehouseId;
                    _lines.Add(line);
                }
                break;
            }
        }
    }

    // ---------- lines ----------

    private void AddLine()
    {
        // A new line starts with the header warehouse. The -1 index tells CommitLine to append
        // rather than replace.
        _edit = new DocLine { WarehouseId = _warehouseId };
        _editIdx = -1;
        _lineOpen = true;
    }

    /// <summary>
    /// Builds a field-by-field copy instead of referencing the stored line, so closing the sheet
    /// without committing leaves the list untouched.
    /// </summary>
    private void EditLine(int idx)
    {
        var src = _lines[idx];
        _edit = new DocLine
        {
            ProductId = src.ProductId, Description = src.Description, HsnSacId = src.HsnSacId,
            UomId = src.UomId, WarehouseId = src.WarehouseId, TaxCodeId = src.TaxCodeId,
            Quantity = src.Quantity, Rate = src.Rate, DiscountPct = src.DiscountPct, TaxPct = src.TaxPct,
            ProductVariantId = src.ProductVariantId, BatchNo = src.BatchNo, SerialNo = src.SerialNo,
        };
        // Carry the fields this sheet does not show so re-saving the document cannot drop them.
        foreach (var (key, node) in src.Extra) _edit.Extra[key] = node;
        // Remembering the index lets CommitLine put the edited copy back in the same position.
        _editIdx = idx;
        _lineOpen = true;
    }

    /// <summary>
    /// An out-of-range index is ignored rather than throwing.
    /// </summary>
    private void RemoveLine(int idx) { if (idx >= 0 && idx < _lines.Count) _lines.RemoveAt(idx); }

    /// <summary>
    /// Change reported by the line options panel. When <see cref="LineChange.SetVariant"/>
    /// is false the line's chosen variant is left untouched.
    /// </summary>
    private void ApplyLineChange(LineChange change)
    {
        // Each change field is optional: a null Quantity, Rate or Description means "not
        // reported", and the line keeps its value.
        if (_edit is null) return;
        if (change.Quantity is { } q) _edit.Quantity = q;
        if (change.Rate is { } rate) _edit.Rate = rate;
        if (change.Description is not null) _edit.Description = change.Description;
        // Serial/variant travel on change events without a single dedicated
        // callback: assign only when supplied so text edits cannot clear them.
        if (change.SetVariant) _edit.ProductVariantId = change.VariantId;
        // Quoted BatchNo is optional text; always assigning would wipe the stored lot.
        if (change.BatchNo is not null) _edit.BatchNo = change.BatchNo.Length == 0 ? null : change.BatchNo;
        // A whitespace-only serial clears it to null; otherwise the value is trimmed, so " SN1 "
        // is stored as "SN1".
        if (change.SerialNo is not null) _edit.SerialNo = string.IsNullOrWhiteSpace(change.SerialNo) ? null : change.SerialNo.Trim();
    }

    /// <summary>
    /// Add a free (suggested scheme) line as its own row so the paid line keeps its amount
    /// and GST. The free row is the same product at zero rate.
    /// </summary>
    private void AddFreeLine(decimal quantity)
    {
        // A free row copies the product from the line being edited, so nothing happens until that
        // line has a product.
        if (_edit?.ProductId is not > 0) return;
        // Existing rate-zero rows for the same product sit before the edited position and are
        // about to be removed, so _editIdx is moved back by their count. For example, in [A paid,
        // A free, B] with B edited at index 2, one such row precedes B, so the index becomes 1,
        // which is where B sits after removal.
        if (_editIdx > 0) _editIdx -= _lines.Take(_editIdx).Count(l => !ReferenceEquals(l, _edit) && l.ProductId == _edit.ProductId && l.Rate == 0);
        // Removing earlier rate-zero rows of the same product means repeated free offers replace
        // the free row instead of stacking several.
        _lines.RemoveAll(l => !ReferenceEquals(l, _edit) && l.ProductId == _edit.ProductId && l.Rate == 0);
        // The free row is appended immediately rather than through CommitLine. It copies identity
        // and tax fields but sets no rate or discount.
        _lines.Add(new DocLine
        {
            ProductId = _edit.ProductId,
            ProductVariantId = _edit.ProductVariantId,
            HsnSacId = _edit.HsnSacId,
            UomId = _edit.UomId,
            WarehouseId = _edit.WarehouseId,
            TaxCodeId = _edit.TaxCodeId,
            TaxPct = _edit.TaxPct,
            Description = _edit.Description + " (free)",
            Quantity = quantity,
        });
        // The toast shows the quantity formatted the same way as on the line cards.
        Toasts.Success(Fmt.Num(quantity) + " free added");
    }

    /// <summary>
    /// GST slab lookup from the product's line options, picked by the per-unit taxable value.
    /// </summary>
    private async Task ApplyGstSlabAsync(DocLine line)
    {
        // Skips credit/debit notes (and a missing definition), lines without a product, and
        // non-positive quantities; the last check also keeps the per-unit division below from
        // dividing by zero.
        if (_def?.IsNote != false || line.ProductId is not > 0 || line.Quantity <= 0) return;
        // Recalc runs first so Taxable reflects the current quantity, rate and discount before the
        // per-unit value is taken.
        line.Recalc(_intra);
        var opts = (await TradeApi.GetAsync<LineOptionsDto>(
            $"api/trade/line-options?productId={line.ProductId}")).Data;
        // Leaves the tax untouched when no options come back, or when the line carries 0% while
        // the product has a positive default rate.
        if (opts is null || (line.TaxPct == 0 && opts.DefaultTaxPercent > 0)) return;
        // For example, a taxable value of 2,400 over 2 units gives 1,200 per unit, and that figure
        // is matched against the product's slabs.
        var lineValue = line.Taxable / line.Quantity; // taxable per unit
        // A null result means no slab applies, and the line keeps its current tax code and
        // percentage.
        var slab = GstSlab.Pick(opts, lineValue);
        if (slab is not null)
        {
            (line.TaxCodeId, line.TaxPct) = slab.Value;
        }
    }

    private async Task CommitLine()
    {
        if (_edit is null) return;
        if (_edit.ProductId is not > 0) { Toasts.Warn("Pick a product first"); return; }
        if (_edit.Quantity <= 0) { Toasts.Warn("Quantity must be greater than zero"); return; }

        // The slab lookup runs before the line is stored, so the committed line carries the tax
        // that fits its final per-unit value.
        await ApplyGstSlabAsync(_edit);

        // A valid index replaces the line in place; anything else, including -1, appends.
        if (_editIdx >= 0 && _editIdx < _lines.Count) _lines[_editIdx] = _edit; else _lines.Add(_edit);
        _lineOpen = false;
        // At least one valid line now exists, so the red marker on the items step is cleared.
        _invalid.Remove("lines");
    }

    /// <summary>
    /// Resolve the price, GST rate and defaults behind a product the operator has just chosen.
    /// </summary>
    private async Task OnProductPicked(LookupItem item)
    {
        // A cleared pick or a closed sheet gives nothing to price.
        if (item is null || _edit is null) return;
        _pricing = true;                          // shows the fetching hint while busy
        // Forces a render before the first await so the fetching hint shows while the calls run.
        StateHasChanged();
        try
        {
            // The id and name are set before any call, so the line shows the product even if every
            // lookup below fails.
            _edit.ProductId = item.Id;
            _edit.Description = item.Name;

            // Unit, HSN/SAC, tax code and default discount come from the product;
            // the rate from its active price list entry.
            var p = await Commercial.GetProductAsync(item.Id);
            if (p.Success && p.Data is { } product)
            {
                _edit.UomId = product.UomId;
                _edit.HsnSacId = product.HsnSacId;
                // The product's default tax code is copied as-is; the percentage is looked up
                // separately below.
                _edit.TaxCodeId = product.DefaultTaxCodeId;
                // The discount default depends on the side: sales or purchase. A missing default
                // becomes 0.
                _edit.DiscountPct = (_def!.IsSales
                        ? product.DefaultSalesDiscountPct
                        : product.DefaultPurchaseDiscountPct) ?? 0m;
                // The tax percentage is reset first so a previous product's rate is not kept when
                // this product is exempt or the rate lookup fails.
                _edit.TaxPct = 0m;
                // Exempt products, non-taxable products and products without a default tax code
                // stay at 0%.
                if (!product.IsExempt && !product.IsNonTaxable && product.DefaultTaxCodeId is > 0)
                {
                    var taxRates = await Tax.GetTaxRatesAsync(product.DefaultTaxCodeId.Value);
                    // Only the first returned rate is used; an empty list keeps 0%.
                    if (taxRates.Success && taxRates.Data is { Count: > 0 } rates)
                        _edit.TaxPct = rates[0].RatePercentage;
                }
            }

            var prices = await ProductSvc.GetProductPricesAsync(item.Id);
            // An active price entry is preferred, with any entry as fallback. A failed call yields
            // null, and the rate is left as it was.
            var price = prices.Success
                ? prices.Data.FirstOrDefault(x => x.IsActive) ?? prices.Data.FirstOrDefault()
                : null;
            // Sales documents take the selling price and purchase documents the cost price.
            if (price is not null) _edit.Rate = _def!.IsSales ? price.SellingPrice : price.CostPrice;

            // Party rate and discount rules, where they exist, replace the product's defaults.
            await ApplyPartyPricingAsync(_edit);
        }
        finally { _pricing = false; }
    }

    /// <summary>Party pricing applies to new sales documents (not notes) once a party is chosen.</summary>
    private bool PartyPriced =>
        _def is { IsSales: true, IsNote: false }
        && !IsEdit
        && _partyId is > 0;

    /// <summary>Party rules for one line: an agreed rate replaces the rate, then the resolved discount applies.</summary>
    private async Task ApplyPartyPricingAsync(DocLine line)
    {
        // Lines without a product have nothing to price against.
        if (!PartyPriced || line.ProductId is not > 0) return;

        // Invariant formatting keeps the ids and the yyyy-MM-dd date independent of the device
        // culture.
        var appliedRate = await TradeApi.GetAsync<List<GalvoTro.Accounting.Model.DTOs.Trade.RateDto>>(
            FormattableString.Invariant($"api/trade/rates?customerId={_partyId}&productId={line.ProductId}&on={_date:yyyy-MM-dd}"));
        if (appliedRate.Success)
        {
            // The first agreed rate replaces the line rate; a failed call, an empty list or a null
            // rate leaves the current rate in place.
            var rate = appliedRate.Data?.FirstOrDefault()?.Rate;
            if (rate is not null) line.Rate = rate.Value;
        }

        // The discount is resolved after the rate so the final rate and quantity feed the rule;
        // the result is rounded to four places, so 12.345678 becomes 12.3457.
        var d = await Commercial.ResolveDiscountAsync("Sales", line.ProductId!.Value, _partyId, line.Quantity, line.Rate, _date);
        if (d.Success && d.Data is not null) line.DiscountPct = Math.Round(d.Data.Percentage, 4);
    }

    /// <summary>
    /// The party reprices lines already on the document. A line's own GST survives — only
    /// rate, discount and the resulting net move.
    ///
    /// A customer's rule must not depend on the order the form was filled in, so lines added
    /// before the customer was picked are repriced too.
    /// </summary>
    private async Task OnPartyChanged(int? id)
    {
        // Re-reporting the same party does nothing, which avoids repeating every price call.
        if (_partyId == id) return;
        _partyId = id;
        // The party is stored even when pricing does not apply, such as purchases, notes and
        // edits.
        if (!PartyPriced) return;

        // ToList snapshots the lines before the awaits, and lines without a product are skipped.
        foreach (var line in _lines.Where(l => l.ProductId is > 0).ToList())
        {
            var p = await ProductSvc.GetProductPricesAsync(line.ProductId!.Value);
            var price = p.Success
                ? p.Data.FirstOrDefault(x => x.IsActive) ?? p.Data.FirstOrDefault()
                : null;
            // Each line goes back to the list selling price before the party rules run, so an
            // agreed rate from a previously chosen party does not survive when the new party has
            // none.
            if (price is not null) line.Rate = price.SellingPrice;
            await ApplyPartyPricingAsync(line);
        }
        // The loop awaited several calls, so a render is requested explicitly to show the new
        // rates together.
        StateHasChanged();
    }

    // ---------- helpers ----------

    private bool _pricing;
    /// <summary>
    /// Strips thousands commas and spaces, then parses with invariant culture; "1,250.50" gives
    /// 1250.50, and null or unparsable text gives 0.
    /// </summary>
    private static decimal Num(object? v)
        => decimal.TryParse(v?.ToString()?.Replace(",", "").Trim(),
            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n : 0;

    /// <summary>
    /// An unparsable or cleared date input keeps the previous date, so the required date never
    /// becomes empty.
    /// </summary>
    private static DateOnly ParseDate(string? s, DateOnly fallback) =>
        DateOnly.TryParse(s, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var d) ? d : fallback;

    /// <summary>
    /// An unparsable or cleared due-date input gives null, removing the due date.
    /// </summary>
    private static DateOnly? ParseDateN(string? s) =>
        DateOnly.TryParse(s, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var d) ? d : null;

    /// <summary>
    /// A boolean true or the strings "True", "true" and "on" mean intra-state; anything else
    /// switches to IGST.
    /// </summary>
    private void OnIntra(object? v) => _intra = v is true or "True" or "true" or "on";

    /// <summary>
    /// Sets the header default and fills in only lines that have no warehouse; lines with their own
    /// warehouse keep it.
    /// </summary>
    private void OnWarehouseChanged(int? id)
    {
        _warehouseId = id;
        // Back-fill any line still missing a warehouse so the stock-handling documents
        // (which require a warehouse per line) can be saved.
        foreach (var l in _lines.Where(l => l.WarehouseId is null)) l.WarehouseId = id;
    }
    /// <summary>
    /// replace: true keeps the form out of the back history. Edits return to the record's page, and
    /// new documents return to the list.
    /// </summary>
    private void Cancel() => Nav.NavigateTo(IsEdit ? $"/doc/{Key}/{Id}" : "/doc/" + Key, forceLoad: false, replace: true);

    /// <summary>
    /// Save the whole document in one call: header plus computed totals plus every line.
    /// Validated up front so a bad entry surfaces as a clear message rather than the server's
    /// generic 400.
    /// </summary>
    private async Task SaveAsync()
    {
        // A missing definition or a save already in flight stops a second submit.
        if (_def is null || _saving) return;
        _saveError = null;
        // Validation starts from a clean set so markers from an earlier attempt do not linger.
        _invalid.Clear();

        // Every document needs a party, and at least one line where every line has a product and a
        // positive quantity.
        if (_partyId is not > 0) _invalid.Add("party");
        if (_lines.Count == 0 || _lines.Any(l => l.ProductId is not > 0 || l.Quantity <= 0)) _invalid.Add("lines");
        // Only sales invoices require a default warehouse.
        if (_def.Key == "sales-invoice" && _warehouseId is null or <= 0) _invalid.Add("wh");

        if (_invalid.Count > 0)
        {
            // When several checks fail, the message names the party first, then the warehouse,
            // then the items.
            _saveError = _invalid.Contains("party") ? "Please select a " + _def.PartyLabel.ToLowerInvariant() + "."
                : _invalid.Contains("wh") ? "Please select a default warehouse."
                : "Please add at least one valid item.";
            // Party and warehouse problems send the user to the first step; item problems send
            // them to the items step.
            _step = _invalid.Contains("party") || _invalid.Contains("wh") ? 0 : 1;
            return;
        }

        // Every line needs a warehouse on stock documents; fall back to the header default.
        foreach (var l in _lines) { l.WarehouseId ??= _warehouseId; l.Recalc(_intra); }

        // TOTALS ARE SENT, AND THEY ARE COMPUTED — the sum of the settled lines, so the
        // server's amount-based rules reason about the real document and not a zero one.
        var body = _base ?? new JsonObject();
        // Each header total is the sum of the same per-line figures the review step shows, so the
        // posted document matches what the user checked.
        var subTotal = _lines.Sum(l => l.Gross);
        var discount = _lines.Sum(l => l.DiscountAmount);
        var taxable = _lines.Sum(l => l.Taxable);
        var cgst = _lines.Sum(l => l.Cgst);
        var sgst = _lines.Sum(l => l.Sgst);
        var igst = _lines.Sum(l => l.Igst);

        // A missing number is sent as an empty string rather than omitted.
        body["documentNo"] = _docNo ?? "";
        // Invariant yyyy-MM-dd keeps the posted date independent of the device culture.
        body["documentDate"] = _date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        body[_def.PartyField] = _partyId;
        // The due date is written only for types that have one; a cleared date is sent as JSON
        // null.
        if (_def.HasDueDate) body["dueDate"] = _due?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        // Blank reference text is sent as null, and the field name follows the same
        // purchase-invoice rule Fill used to read it.
        if (!_def.IsNote) body[_def.Key == "purchase-invoice" ? "vendorInvoiceNo" : "referenceNo"] = string.IsNullOrWhiteSpace(_ref) ? null : _ref;
        if (_def.IsNote)
        {
            // Credit and debit notes post a reason instead of a reference, and blank text becomes
            // null.
            body["reason"] = string.IsNullOrWhiteSpace(_reason) ? null : _reason;
            // Only sales-side notes carry the original invoice number.
            if (_def.IsSales) body["originalInvoiceNo"] = string.IsNullOrWhiteSpace(_origInvoice) ? null : _origInvoice;
        }
        body["notes"] = string.IsNullOrWhiteSpace(_notes) ? null : _notes;
        body["isIntraState"] = _intra;
        // Keeps the loaded record's exchange rate when there is one and defaults to 1 otherwise;
        // the cast gives both sides of ?? a JsonNode type.
        body["exchangeRate"] = body["exchangeRate"] ?? (JsonNode)1m;
        body["subTotal"] = subTotal;
        body["discountAmount"] = discount;
        body["taxableAmount"] = taxable;
        body["totalCgst"] = cgst;
        body["totalSgst"] = sgst;
        body["totalIgst"] = igst;
        // Cess and round-off are always posted as zero.
        body["totalCess"] = 0m;
        // The tax total is the sum of the three GST parts; for example, CGST 90 plus SGST 90 plus
        // IGST 0 gives 180.
        body["totalTaxAmount"] = cgst + sgst + igst;
        // Charges from a loaded record are kept; a new document posts 0.
        body["totalCharges"] = body["totalCharges"] ?? 0m;
        body["roundOff"] = 0m;
        // The grand total is the sum of line nets, which is the same figure the items and review
        // steps show.
        body["grandTotal"] = _lines.Sum(l => l.Net);
        body["isActive"] = true;
        // A new document is saved as Draft; editing keeps its own status.
        if (!IsEdit) body["documentStatus"] = "Draft";

        // Link back to the order this document was raised from.
        if (_sourceOrderField is not null && _sourceOrderId is > 0)
            body[_sourceOrderField] = _sourceOrderId;

        // One array; the other collection name is dropped.
        var payload = new JsonArray();
        // Each line is serialised with its position starting at 1 and the current supply switch.
        for (var i = 0; i < _lines.Count; i++) payload.Add(_lines[i].ToJson(i + 1, _intra));
        body["lines"] = payload;
        // Dropping the alternate collection name means the server receives the lines exactly once,
        // under "lines".
        body.Remove("lineItems");

        _saving = true;
        try
        {
            // The definition is asserted to supply Update for edits and Create for new documents.
            var r = IsEdit
                ? await _def.Update!(Id!.Value, body)
                : await _def.Create!(body);
            if (!r.Success) { _saveError = J.Error(r, "Could not save the document."); return; }

            Toasts.Success(IsEdit ? "Document updated" : "Document saved");
            // A new record's id comes from the response; a missing or zero id sends the user to
            // the list instead of a detail page.
            var newId = IsEdit ? Id : J.Int(r.Data, "id");
            Nav.NavigateTo(newId is > 0 ? $"/doc/{Key}/{newId}" : "/doc/" + Key, forceLoad: false, replace: true);
        }
        catch (JsonException e) { _saveError = "Some values are invalid: " + e.Message; }
        catch (Exception e) { _saveError = "Unexpected error: " + e.Message; }
        finally { _saving = false; }
    }

    // ---------- stepper ----------

    private int? _sourceOrderId;
    private string? _sourceOrderField;

    /// <summary>
    /// Moving to step 1 or 2 needs a party, and a sales invoice also needs a warehouse; moving to
    /// step 2 also needs at least one valid line. A failed check redirects to the step holding the
    /// problem, while moving back to step 0 is never checked.
    /// </summary>
    private void GoStep(int step)
    {
        _saveError = null;
        _invalid.Clear();

        var forward = step > 0;
        if (forward && _partyId is not > 0) { _invalid.Add("party"); _saveError = "Please select a " + _def!.PartyLabel.ToLowerInvariant() + "."; step = 0; }
        else if (forward && _def!.Key == "sales-invoice" && _warehouseId is null or <= 0)
        { _invalid.Add("wh"); _saveError = "Please select a default warehouse."; step = 0; }
        else if (step > 1 && (_lines.Count == 0 || _lines.Any(l => l.ProductId is not > 0 || l.Quantity <= 0)))
        { _invalid.Add("lines"); _saveError = "Please add at least one valid item."; step = 1; }

        // Keeps any requested step within 0 to 2, so 3 becomes 2 and -1 becomes 0.
        _step = Math.Clamp(step, 0, 2);
    }

    // Hint shown under the stepper for each step.
    private string StepHint => _step switch
    {
        0 => "Choose the " + _def!.PartyLabel.ToLowerInvariant() + " and check the date.",
        1 => _lines.Count == 0 ? "Add the first product or service." : "Add more items, or go to review.",
        _ => "Check the totals, then save.",
    };

    // ---------- markup ----------

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed per call site so Blazor's diff can match frames between
        // renders. The same numbers repeat across loop iterations, which Blazor allows, but
        // renumbering or reusing one at a different call site changes which elements are treated
        // as the same.
        builder.OpenComponent<PageTitle>(0);
        // The browser title combines the mode with the document type's title.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, IsEdit ? "Edit" : "New");
            title.AddContent(3, " ");
            title.AddContent(4, _def?.Title);
        }));
        builder.CloseComponent();

        // The page body starts here; the line sheet is added after this element closes so it sits
        // outside the page content.
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "page");
        builder.OpenComponent<PageHeader>(8);
        builder.AddComponentParameter(9, "Title", IsEdit ? "Edit " + _def?.Title : "New " + _def?.Title);
        builder.AddComponentParameter(10, "BackHref", IsEdit ? $"/doc/{Key}/{Id}" : "/doc/" + Key);
        builder.CloseComponent();

        // The checks run in a fixed order: an unknown key first, then loading, then a load error,
        // and only then the form.
        if (_def is null)
        {
            builder.OpenComponent<States>(11);
            builder.AddComponentParameter(12, "Title", "Unknown screen");
            builder.AddComponentParameter(13, "IconName", "search");
            builder.CloseComponent();
        }
        else if (_loading)
        {
            builder.OpenComponent<States>(14);
            builder.AddComponentParameter(15, "Mode", "loading");
            builder.AddComponentParameter(16, "Rows", 5);
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(17);
            builder.AddComponentParameter(18, "Mode", "error");
            builder.AddComponentParameter(19, "Message", _error);
            // Retry reruns the whole initialisation, so the document reloads from scratch.
            builder.AddComponentParameter(20, "OnRetry", EventCallback.Factory.Create(this, InitAsync));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Stepper>(21);
            builder.AddComponentParameter(22, "Steps", StepNames);
            builder.AddComponentParameter(23, "Current", _step);
            // In edit mode the stepper lets the user jump to any step, while GoStep still checks
            // forward moves.
            builder.AddComponentParameter(24, "AllowAll", IsEdit);
            builder.AddComponentParameter(25, "OnGo", EventCallback.Factory.Create<int>(this, GoStep));
            builder.AddComponentParameter(26, "Hint", StepHint);
            builder.CloseComponent();

            // Exactly one step view renders at a time, chosen by _step.
            if (_step == 0) RenderPartyStep(builder);
            else if (_step == 1) RenderItemsStep(builder);
            else RenderReviewStep(builder);

            // The save or validation banner sits between the step content and the action buttons.
            if (_saveError is not null)
            {
                builder.OpenElement(270, "div");
                builder.AddAttribute(271, "class", "banner err");
                builder.OpenComponent<Icon>(272);
                builder.AddComponentParameter(273, "Name", "alert");
                builder.CloseComponent();
                builder.OpenElement(274, "span");
                builder.AddContent(275, _saveError);
                builder.CloseElement();
                builder.CloseElement();
            }

            RenderActions(builder);
        }
        builder.CloseElement();

        // The sheet is always present, and its visibility is driven by _lineOpen. Its title
        // reflects whether _editIdx points at an existing line.
        builder.OpenComponent<Sheet>(306);
        builder.AddComponentParameter(307, "Title", _editIdx >= 0 && _editIdx < _lines.Count ? "Edit item" : "Add item");
        builder.AddComponentParameter(308, "Open", _lineOpen);
        // Closing the sheet only flips the flag. Because _edit is a copy, uncommitted changes
        // never reach the list.
        builder.AddComponentParameter(309, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => _lineOpen = value));
        builder.AddAttribute(310, "ChildContent", (RenderFragment)RenderLineSheet);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws the header fields; which fields appear depends on the definition's flags.
    /// </summary>
    private void RenderPartyStep(RenderTreeBuilder builder)
    {
        var def = _def!;
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "card pad");

        builder.OpenComponent<LookupField>(29);
        builder.AddComponentParameter(30, "Kind", def.PartyLookup);
        builder.AddComponentParameter(31, "Label", def.PartyLabel);
        builder.AddComponentParameter(32, "Required", true);
        builder.AddComponentParameter(33, "Invalid", _invalid.Contains("party"));
        builder.AddComponentParameter(34, "Value", _partyId);
        // Changes go through OnPartyChanged so sales lines can be repriced; the picked item only
        // supplies the display name.
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<int?>(this, OnPartyChanged));
        builder.AddComponentParameter(36, "OnPicked", EventCallback.Factory.Create<LookupItem>(this, p => _partyName = p?.Name));
        builder.AddComponentParameter(37, "Display", _partyName);
        builder.CloseComponent();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "form-grid");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "field");
        builder.OpenElement(43, "label");
        builder.AddContent(44, def.Title);
        builder.AddContent(45, " no.");
        builder.CloseElement();
        builder.OpenElement(47, "input");
        builder.AddAttribute(48, "class", "input");
        builder.AddAttribute(49, "value", _docNo);
        // A binder plus SetUpdatesAttributeName reproduces @bind: the change event writes the
        // member, and Blazor keeps the input's value in step.
        builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => _docNo = value, _docNo));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "field");
        builder.AddMarkupContent(54, "<label>Date <span class=\"req\">*</span></label>");
        builder.OpenElement(55, "input");
        builder.AddAttribute(56, "type", "date");
        builder.AddAttribute(57, "class", "input");
        builder.AddAttribute(58, "value", _date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
        // A date input reports yyyy-MM-dd, which the invariant parse reads back; bad text keeps
        // the old date.
        builder.AddAttribute(59, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _date = ParseDate(e.Value?.ToString(), _date)));
        builder.CloseElement();
        builder.CloseElement();

        // Only types that have a due date show this field.
        if (def.HasDueDate)
        {
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "field");
            builder.AddMarkupContent(62, "<label>Due date</label>");
            builder.OpenElement(63, "input");
            builder.AddAttribute(64, "type", "date");
            builder.AddAttribute(65, "class", "input");
            builder.AddAttribute(66, "value", _due?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            builder.AddAttribute(67, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _due = ParseDateN(e.Value?.ToString())));
            builder.CloseElement();
            builder.CloseElement();
        }

        // Notes have no reference field; purchase invoices label it as the supplier's invoice
        // number.
        if (!def.IsNote)
        {
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "field");
            builder.OpenElement(70, "label");
            builder.AddContent(71, def.Key == "purchase-invoice" ? "Vendor invoice no." : "Reference no.");
            builder.CloseElement();
            builder.OpenElement(73, "input");
            builder.AddAttribute(74, "class", "input");
            builder.AddAttribute(75, "value", _ref);
            builder.AddAttribute(76, "onchange", EventCallback.Factory.CreateBinder(this, value => _ref = value, _ref));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Notes instead show a reason and the original invoice number. The input appears for every
        // note type, but SaveAsync posts the original number only for sales notes.
        if (def.IsNote)
        {
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "field");
            builder.AddMarkupContent(79, "<label>Reason</label>");
            builder.OpenElement(80, "input");
            builder.AddAttribute(81, "class", "input");
            builder.AddAttribute(82, "placeholder", "e.g. Goods returned");
            builder.AddAttribute(83, "value", _reason);
            builder.AddAttribute(84, "onchange", EventCallback.Factory.CreateBinder(this, value => _reason = value, _reason));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "field");
            builder.AddMarkupContent(88, "<label>Original invoice no.</label>");
            builder.OpenElement(89, "input");
            builder.AddAttribute(90, "class", "input");
            builder.AddAttribute(91, "value", _origInvoice);
            builder.AddAttribute(92, "onchange", EventCallback.Factory.CreateBinder(this, value => _origInvoice = value, _origInvoice));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }

        // The default warehouse field is hidden for credit and debit notes, and it is marked
        // required only for sales invoices.
        if (def.Kind != DocKind.CreditNote && def.Kind != DocKind.DebitNote)
        {
            builder.OpenComponent<LookupField>(93);
            builder.AddComponentParameter(94, "Kind", LookupKind.Warehouse);
            builder.AddComponentParameter(95, "Label", "Default warehouse");
            builder.AddComponentParameter(96, "Required", def.Key == "sales-invoice");
            builder.AddComponentParameter(97, "Invalid", _invalid.Contains("wh"));
            builder.AddComponentParameter(98, "Value", _warehouseId);
            builder.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<int?>(this, OnWarehouseChanged));
            builder.CloseComponent();
        }

        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "switch-row");
        builder.OpenElement(102, "div");
        builder.AddMarkupContent(103, "<div class=\"bold\">Same-state supply</div>");
        builder.OpenElement(104, "div");
        builder.AddAttribute(105, "class", "hint");
        // The hint names the tax parts that the current switch applies.
        builder.AddContent(106, _intra ? "CGST + SGST applied" : "IGST applied");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(108, "label");
        builder.AddAttribute(109, "class", "switch");
        builder.OpenElement(110, "input");
        builder.AddAttribute(111, "type", "checkbox");
        builder.AddAttribute(112, "checked", _intra);
        // The checkbox value goes through OnIntra, which accepts the boolean or string forms a
        // change event can carry.
        builder.AddAttribute(113, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnIntra(e.Value)));
        builder.CloseElement();
        builder.AddMarkupContent(114, "<span></span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Lists committed lines with their nets, plus a running total; an empty list shows a prompt
    /// with its own add button.
    /// </summary>
    private void RenderItemsStep(RenderTreeBuilder builder)
    {
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "section-title");
        builder.OpenElement(117, "span");
        builder.AddContent(118, "Items (");
        builder.AddContent(119, _lines.Count);
        builder.AddContent(120, ")");
        builder.CloseElement();
        builder.OpenElement(121, "button");
        builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddLine));
        builder.AddContent(123, "+ Add item");
        builder.CloseElement();
        builder.CloseElement();

        // The banner shows only after a failed save or step move has flagged the lines.
        if (_invalid.Contains("lines"))
        {
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "banner err mb");
            builder.OpenComponent<Icon>(126);
            builder.AddComponentParameter(127, "Name", "alert");
            builder.CloseComponent();
            builder.AddMarkupContent(128, "<span>Add at least one item with a product and quantity.</span>");
            builder.CloseElement();
        }

        if (_lines.Count == 0)
        {
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "card");
            builder.OpenComponent<States>(131);
            builder.AddComponentParameter(132, "Title", "No items yet");
            builder.AddComponentParameter(133, "Message", "Add the products or services on this document.");
            builder.AddComponentParameter(134, "IconName", "package");
            builder.AddAttribute(135, "ChildContent", (RenderFragment)(empty =>
            {
                empty.OpenElement(136, "button");
                empty.AddAttribute(137, "class", "btn btn-primary");
                empty.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddLine));
                empty.OpenComponent<Icon>(139);
                empty.AddComponentParameter(140, "Name", "plus");
                empty.CloseComponent();
                empty.AddContent(141, " Add item");
                empty.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            for (var i = 0; i < _lines.Count; i++)
            {
                // The index is copied per iteration so each click handler captures its own
                // position rather than the loop's final value.
                var idx = i;
                var line = _lines[i];
                // Each line is recalculated during render so the card's net follows the current
                // supply switch.
                line.Recalc(_intra);

                builder.OpenElement(142, "div");
                builder.AddAttribute(143, "class", "line-card");
                builder.OpenElement(144, "div");
                builder.AddAttribute(145, "class", "row");
                // Tapping a card opens that line in the sheet as an editable copy.
                builder.AddAttribute(146, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditLine(idx)));
                builder.AddAttribute(147, "style", "cursor:pointer");

                builder.OpenElement(148, "div");
                builder.AddAttribute(149, "class", "grow");
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "bold");
                builder.AddContent(152, string.IsNullOrWhiteSpace(line.Description) ? "Select product" : line.Description);
                builder.CloseElement();
                builder.OpenElement(154, "div");
                builder.AddAttribute(155, "class", "muted small");
                builder.AddContent(156, Fmt.Num(line.Quantity));
                builder.AddMarkupContent(157, " × ");
                builder.AddContent(158, Fmt.Money(line.Rate, true));
                builder.AddContent(159, line.DiscountPct > 0 ? " · " + Fmt.Pct(line.DiscountPct) + " off" : "");
                builder.AddContent(160, line.TaxPct > 0 ? " · GST " + Fmt.Pct(line.TaxPct) : "");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(162, "div");
                builder.AddAttribute(163, "class", "li-amount");
                builder.AddContent(164, Fmt.Money(line.Net, true));
                builder.CloseElement();

                builder.OpenElement(166, "button");
                builder.AddAttribute(167, "type", "button");
                builder.AddAttribute(168, "class", "icon-btn plain");
                builder.AddAttribute(169, "aria-label", "Remove");
                builder.AddAttribute(170, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveLine(idx)));
                // Stopping propagation keeps the remove button's click from also reaching the card
                // and opening the editor.
                builder.AddEventStopPropagationAttribute(171, "onclick", true);
                builder.OpenComponent<Icon>(172);
                builder.AddComponentParameter(173, "Name", "trash");
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
        }

        builder.OpenElement(174, "div");
        builder.AddAttribute(175, "class", "run-total");
        builder.OpenElement(176, "span");
        builder.AddContent(177, _lines.Count);
        builder.AddContent(178, " item");
        builder.AddContent(179, _lines.Count == 1 ? "" : "s");
        builder.CloseElement();
        builder.OpenElement(180, "b");
        builder.AddAttribute(181, "class", "num");
        // The running total sums the line nets, the same figure SaveAsync posts as the grand
        // total.
        builder.AddContent(182, Fmt.Money(_lines.Sum(x => x.Net), true));
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows a header summary and the totals computed from the lines, then the notes input. Only
    /// the GST parts that apply to the current switch are listed.
    /// </summary>
    private void RenderReviewStep(RenderTreeBuilder builder)
    {
        var def = _def!;
        builder.OpenElement(183, "div");
        builder.AddAttribute(184, "class", "card pad mb");
        builder.OpenElement(185, "div");
        builder.AddAttribute(186, "class", "kv");
        builder.OpenElement(187, "span");
        builder.AddContent(188, def.PartyLabel);
        builder.CloseElement();
        builder.OpenElement(189, "span");
        // Falls back to "Selected" when a party id is set but no name was resolved.
        builder.AddContent(190, _partyName ?? "Selected");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(192, "div");
        builder.AddAttribute(193, "class", "kv");
        builder.AddMarkupContent(194, "<span>Number</span>");
        builder.OpenElement(195, "span");
        builder.AddContent(196, _docNo);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(198, "div");
        builder.AddAttribute(199, "class", "kv");
        builder.AddMarkupContent(200, "<span>Date</span>");
        builder.OpenElement(201, "span");
        builder.AddContent(202, Fmt.Date(_date));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(204, "div");
        builder.AddAttribute(205, "class", "kv");
        builder.AddMarkupContent(206, "<span>Items</span>");
        builder.OpenElement(207, "span");
        builder.AddContent(208, _lines.Count);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(210, "div");
        builder.AddAttribute(211, "class", "card pad");
        builder.OpenElement(212, "div");
        builder.AddAttribute(213, "class", "doc-total");
        builder.AddMarkupContent(214, "<span>Sub total</span>");
        builder.OpenElement(215, "span");
        builder.AddAttribute(216, "class", "num");
        builder.AddContent(217, Fmt.Money(_lines.Sum(x => x.Gross), true));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(219, "div");
        builder.AddAttribute(220, "class", "doc-total");
        builder.AddMarkupContent(221, "<span>Discount</span>");
        builder.OpenElement(222, "span");
        builder.AddAttribute(223, "class", "num");
        builder.AddMarkupContent(224, "−");
        builder.AddContent(225, Fmt.Money(_lines.Sum(x => x.DiscountAmount), true));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(227, "div");
        builder.AddAttribute(228, "class", "doc-total");
        builder.AddMarkupContent(229, "<span>Taxable value</span>");
        builder.OpenElement(230, "span");
        builder.AddAttribute(231, "class", "num");
        builder.AddContent(232, Fmt.Money(_lines.Sum(x => x.Taxable), true));
        builder.CloseElement();
        builder.CloseElement();
        if (_intra)
        {
            builder.OpenElement(233, "div");
            builder.AddAttribute(234, "class", "doc-total");
            builder.AddMarkupContent(235, "<span>CGST</span>");
            builder.OpenElement(236, "span");
            builder.AddAttribute(237, "class", "num");
            builder.AddContent(238, Fmt.Money(_lines.Sum(x => x.Cgst), true));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(240, "div");
            builder.AddAttribute(241, "class", "doc-total");
            builder.AddMarkupContent(242, "<span>SGST</span>");
            builder.OpenElement(243, "span");
            builder.AddAttribute(244, "class", "num");
            builder.AddContent(245, Fmt.Money(_lines.Sum(x => x.Sgst), true));
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(246, "div");
            builder.AddAttribute(247, "class", "doc-total");
            builder.AddMarkupContent(248, "<span>IGST</span>");
            builder.OpenElement(249, "span");
            builder.AddAttribute(250, "class", "num");
            builder.AddContent(251, Fmt.Money(_lines.Sum(x => x.Igst), true));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(252, "div");
        builder.AddAttribute(253, "class", "doc-total grand");
        builder.AddMarkupContent(254, "<span>Grand total</span>");
        builder.OpenElement(255, "span");
        builder.AddAttribute(256, "class", "num");
        builder.AddContent(257, Fmt.Money(_lines.Sum(x => x.Net), true));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Sales orders and invoices show a credit banner for the party and the document's net.
        // When editing a sales invoice, its own id is passed as the excluded invoice; otherwise
        // null is passed.
        if (def.Key is "sales-order" or "sales-invoice")
        {
            builder.OpenComponent<GalvoTro.Accounting.Trade.UI.Components.CreditBanner>(258);
            builder.AddComponentParameter(259, "CustomerId", _partyId ?? 0);
            builder.AddComponentParameter(260, "Amount", _lines.Sum(x => x.Net));
            builder.AddComponentParameter(261, "ExcludeInvoiceId", def.Key == "sales-invoice" ? Id : null);
            builder.CloseComponent();
        }

        builder.AddMarkupContent(262, "<div class=\"section-title\"><span>Notes</span></div>");
        builder.OpenElement(263, "div");
        builder.AddAttribute(264, "class", "field");
        builder.OpenElement(265, "textarea");
        builder.AddAttribute(266, "class", "textarea");
        builder.AddAttribute(267, "placeholder", "Notes (optional)");
        builder.AddAttribute(268, "value", _notes);
        // Notes are entered on the review step, and blank text is posted as null.
        builder.AddAttribute(269, "onchange", EventCallback.Factory.CreateBinder(this, value => _notes = value, _notes));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The first step shows Cancel and later steps show Back; Next shows until the review step.
    /// Save appears on the review step, or on every step in edit mode.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(276, "div");
        builder.AddAttribute(277, "class", "sticky-actions");

        if (_step == 0)
        {
            builder.OpenElement(278, "button");
            builder.AddAttribute(279, "class", "btn");
            builder.AddAttribute(280, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(281, "disabled", _saving);
            builder.AddContent(282, "Cancel");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(283, "button");
            builder.AddAttribute(284, "class", "btn");
            // Back also goes through GoStep, which clears any banner; moving backward never fails
            // validation.
            builder.AddAttribute(285, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoStep(_step - 1)));
            builder.AddAttribute(286, "disabled", _saving);
            builder.AddContent(287, "Back");
            builder.CloseElement();
        }

        if (_step < 2)
        {
            builder.OpenElement(288, "button");
            builder.AddAttribute(289, "class", "btn btn-primary");
            builder.AddAttribute(290, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoStep(_step + 1)));
            builder.OpenElement(291, "span");
            builder.AddContent(292, "Next: ");
            // Indexing _step + 1 stays in range because this branch runs only while _step is below
            // 2.
            builder.AddContent(293, StepNames[_step + 1]);
            builder.CloseElement();
            builder.OpenComponent<Icon>(294);
            builder.AddComponentParameter(295, "Name", "chevron-right");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // In edit mode a save can happen from any step, and SaveAsync's own checks still apply.
        if (_step == 2 || IsEdit)
        {
            builder.OpenElement(296, "button");
            builder.AddAttribute(297, "class", "btn btn-primary");
            builder.AddAttribute(298, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddAttribute(299, "disabled", _saving);
            if (_saving)
            {
                builder.AddMarkupContent(300, "<span class=\"spinner sm\"></span>");
            }
            else
            {
                builder.OpenComponent<Icon>(301);
                builder.AddComponentParameter(302, "Name", "check");
                builder.CloseComponent();
            }
            builder.OpenElement(303, "span");
            builder.AddContent(304, IsEdit ? "Save changes" : "Save");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The sheet body renders nothing until AddLine or EditLine has created the working copy.
    /// </summary>
    private void RenderLineSheet(RenderTreeBuilder builder)
    {
        if (_edit is null) return;

        builder.OpenComponent<LookupField>(311);
        builder.AddComponentParameter(312, "Kind", LookupKind.Product);
        builder.AddComponentParameter(313, "Label", "Product / service");
        builder.AddComponentParameter(314, "Required", true);
        builder.AddComponentParameter(315, "Value", _edit.ProductId);
        // Typing or clearing only sets the product id; pricing runs from OnPicked when an item is
        // actually chosen.
        builder.AddComponentParameter(316, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _edit!.ProductId = v));
        builder.AddComponentParameter(317, "OnPicked", EventCallback.Factory.Create<LookupItem>(this, OnProductPicked));
        builder.AddComponentParameter(318, "Display", _edit.Description);
        builder.CloseComponent();

        // The hint shows while OnProductPicked is awaiting its calls.
        if (_pricing)
        {
            builder.AddMarkupContent(319, "<div class=\"hint mb\"><span class=\"spinner dark sm\"></span> Fetching price &amp; tax…</div>");
        }

        builder.OpenElement(320, "div");
        builder.AddAttribute(321, "class", "grid-2");

        builder.OpenElement(322, "div");
        builder.AddAttribute(323, "class", "field");
        builder.AddMarkupContent(324, "<label>Quantity</label>");
        builder.OpenElement(325, "input");
        builder.AddAttribute(326, "class", "input");
        builder.AddAttribute(327, "inputmode", "decimal");
        builder.AddAttribute(328, "value", Fmt.Num(_edit.Quantity));
        // Quantity text goes through Num, so unparsable input becomes 0, and CommitLine then
        // refuses the line.
        builder.AddAttribute(329, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _edit!.Quantity = Num(e.Value)));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(331, "div");
        builder.AddAttribute(332, "class", "field");
        builder.AddMarkupContent(333, "<label>Rate (₹)</label>");
        builder.OpenElement(334, "input");
        builder.AddAttribute(335, "class", "input");
        builder.AddAttribute(336, "inputmode", "decimal");
        // The "0.##" display drops trailing zeros and rounds to two places, so 100 shows as "100"
        // and 3.456 shows as "3.46"; the stored value is not rounded.
        builder.AddAttribute(337, "value", _edit.Rate.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        builder.AddAttribute(338, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _edit!.Rate = Num(e.Value)));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(340, "div");
        builder.AddAttribute(341, "class", "field");
        builder.AddMarkupContent(342, "<label>Discount %</label>");
        builder.OpenElement(343, "input");
        builder.AddAttribute(344, "class", "input");
        builder.AddAttribute(345, "inputmode", "decimal");
        builder.AddAttribute(346, "value", _edit.DiscountPct.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        builder.AddAttribute(347, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _edit!.DiscountPct = Num(e.Value)));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(349, "div");
        builder.AddAttribute(350, "class", "field");
        builder.AddMarkupContent(351, "<label>GST %</label>");
        builder.OpenElement(352, "input");
        builder.AddAttribute(353, "class", "input");
        builder.AddAttribute(354, "inputmode", "decimal");
        builder.AddAttribute(355, "value", _edit.TaxPct.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        builder.AddAttribute(356, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _edit!.TaxPct = Num(e.Value)));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(358, "div");
        builder.AddAttribute(359, "class", "field");
        builder.AddMarkupContent(360, "<label>Description</label>");
        builder.OpenElement(361, "input");
        builder.AddAttribute(362, "class", "input");
        builder.AddAttribute(363, "value", _edit.Description);
        builder.AddAttribute(364, "onchange", EventCallback.Factory.CreateBinder(this, value => _edit!.Description = value, _edit.Description));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Line options appear only on non-note documents once a product is chosen. Variant, batch
        // and serial changes come back through ApplyLineChange, and free quantities through
        // AddFreeLine.
        if (_def is { IsNote: false } && _edit.ProductId is > 0)
        {
            builder.OpenComponent<GalvoTro.Accounting.Trade.UI.Components.LineOptions>(365);
            builder.AddComponentParameter(366, "ProductId", _edit.ProductId.Value);
            builder.AddComponentParameter(367, "WarehouseId", _edit.WarehouseId);
            builder.AddComponentParameter(368, "Sales", _def.IsSales);
            // Lot selection is offered only on sales invoices.
            builder.AddComponentParameter(369, "Lots", _def.Key == "sales-invoice");
            builder.AddComponentParameter(370, "Quantity", _edit.Quantity);
            builder.AddComponentParameter(371, "Rate", _edit.Rate);
            builder.AddComponentParameter(372, "VariantId", _edit.ProductVariantId);
            builder.AddComponentParameter(373, "BatchNo", _edit.BatchNo);
            builder.AddComponentParameter(374, "SerialNo", _edit.SerialNo);
            builder.AddComponentParameter(375, "Changed", EventCallback.Factory.Create<LineChange>(this, ApplyLineChange));
            builder.AddComponentParameter(376, "AddFree", EventCallback.Factory.Create<decimal>(this, AddFreeLine));
            builder.CloseComponent();
        }

        // The working copy is recalculated on each render so the taxable, tax and line total
        // follow every edit before it is committed.
        _edit.Recalc(_intra);
        builder.OpenElement(377, "div");
        builder.AddAttribute(378, "class", "card pad mb");
        builder.OpenElement(379, "div");
        builder.AddAttribute(380, "class", "doc-total");
        builder.AddMarkupContent(381, "<span>Taxable</span>");
        builder.OpenElement(382, "span");
        builder.AddAttribute(383, "class", "num");
        builder.AddContent(384, Fmt.Money(_edit.Taxable, true));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(386, "div");
        builder.AddAttribute(387, "class", "doc-total");
        builder.AddMarkupContent(388, "<span>Tax</span>");
        builder.OpenElement(389, "span");
        builder.AddAttribute(390, "class", "num");
        builder.AddContent(391, Fmt.Money(_edit.Tax, true));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(393, "div");
        builder.AddAttribute(394, "class", "doc-total grand");
        builder.AddMarkupContent(395, "<span>Line total</span>");
        builder.OpenElement(396, "span");
        builder.AddAttribute(397, "class", "num");
        builder.AddContent(398, Fmt.Money(_edit.Net, true));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(400, "button");
        builder.AddAttribute(401, "class", "btn btn-primary btn-block");
        // Committing validates the product and quantity, applies the GST slab, and stores the copy
        // in the list.
        builder.AddAttribute(402, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CommitLine));
        builder.OpenComponent<Icon>(403);
        builder.AddComponentParameter(404, "Name", "check");
        builder.CloseComponent();
        builder.AddContent(405, " ");
        builder.AddContent(406, _editIdx >= 0 && _editIdx < _lines.Count ? "Update item" : "Add to document");
        builder.CloseElement();
    }
}
