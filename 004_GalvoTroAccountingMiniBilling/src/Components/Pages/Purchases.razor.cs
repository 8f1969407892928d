/*
 * A Blazor page at /purchases that lists purchases between two dates and lets the user enter a new
 * one or cancel an existing one. On start it loads the shop settings and then the list. Toggle
 * opens a fresh draft and loads vendors and products for the pickers. The entry-row fields become
 * order lines through AddLine, and each change to the lines calls Recalculate for the total. Save
 * sends the draft to PurchaseService and reloads the list; cancelling takes two clicks, AskCancel
 * to open a reason row and Cancel to call the service, and the user sees results and errors
 * through UiState.
 */
using System.Globalization;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

/// <summary>
/// Recording what vendors sell to this shop, with cancelling of saved purchases.
/// </summary>
[Route("/purchases")]
public class Purchases : ComponentBase
{
    /// <summary>
    /// Services supplied by dependency injection; the page only reads and writes through them and
    /// keeps no data source of its own.
    /// </summary>
    [Inject] private PurchaseService Service { get; set; } = default!;
    [Inject] private VendorService VendorService { get; set; } = default!;
    [Inject] private ProductService ProductService { get; set; } = default!;
    [Inject] private SettingsService SettingsService { get; set; } = default!;
    /// <summary>
    /// Shows the success and error messages raised by the handlers below.
    /// </summary>
    [Inject] private UiState Ui { get; set; } = default!;

    /// <summary>
    /// Rows for the current period, replaced as a whole by every Load call.
    /// </summary>
    private List<PurchaseListItem> _items = new();
    private List<Vendor> _vendors = new();
    private List<Product> _products = new();
    private ShopSettings _settings = new();
    /// <summary>
    /// The period starts on the first day of the current month and ends today, both taken from the
    /// clock when the page is created.
    /// </summary>
    private DateOnly _from = new(DateTime.Today.Year, DateTime.Today.Month, 1);
    private DateOnly _to = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// Null means the entry form is closed; BuildRenderTree renders the form only while a draft
    /// exists.
    /// </summary>
    private PurchaseDraft? _draft;
    /// <summary>
    /// Entry-row values are held here, outside the draft, until AddLine turns them into an
    /// OrderLine; a _productId of 0 matches the "Choose item" option.
    /// </summary>
    private int _productId;
    /// <summary>
    /// _total stays null until a calculation succeeds, and the footer then shows 0.00.
    /// </summary>
    private decimal? _qty, _rate, _gst, _total;
    /// <summary>
    /// Set by CheckDuplicate; it only shows a warning and does not block Save.
    /// </summary>
    private bool _duplicate;
    private string _reason = "";
    /// <summary>
    /// True while Save is running, which disables the Save button.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Id of the purchase whose reason row is open, or null when none is open; only one row can be
    /// open at a time.
    /// </summary>
    private int? _cancelling;

    protected override async Task OnInitializedAsync()
    {
        // Settings are read once before the first Load, because Recalculate and the Save message
        // both depend on them.
        _settings = await SettingsService.GetAsync();
        await Load();
    }

    private async Task Load()
    {
        // Asks the service for the inclusive-looking range _from to _to; the page does not check
        // that _from is on or before _to.
        _items = await Service.ListAsync(_from, _to);
    }

    private async Task Toggle()
    {
        // A second click closes the form and throws the draft away without asking.
        if (_draft != null) { _draft = null; return; }

        // Vendors (up to 1000) and products (up to 5000) are reloaded each time the form opens, so
        // records added on other screens appear without a page reload.
        _vendors = await VendorService.SearchAsync(null, 1000);
        // The product search returns wrapper items; only their Product part is kept for the
        // picker.
        _products = (await ProductService.SearchAsync(null, 5000)).Select(p => p.Product).ToList();
        _draft = new PurchaseDraft();
        // The previous draft's total and duplicate warning are cleared so they do not show against
        // the new draft.
        _total = null;
        _duplicate = false;
    }

    private async Task PickVendor(ChangeEventArgs e)
    {
        // The "Choose vendor" option has an empty value that fails int.TryParse, so picking it
        // sets VendorId back to null.
        _draft!.VendorId = int.TryParse(e.Value?.ToString(), out var id) ? id : null;
        await CheckDuplicate();
    }

    private async Task CheckDuplicate()
    {
        // The property pattern matches only when VendorId has a value and the bill number is
        // non-null and non-empty, and && short-circuits, so the service is asked only for a
        // complete vendor and bill pair; otherwise the warning is cleared.
        _duplicate = _draft is { VendorId: { } vendorId, VendorInvoiceNo.Length: > 0 }
                     && await Service.VendorBillExistsAsync(vendorId, _draft.VendorInvoiceNo);
    }

    private void ProductPicked()
    {
        // When no product has this Id, for example after choosing "Choose item", rate and GST
        // become null.
        var product = _products.FirstOrDefault(x => x.Id == _productId);
        // The product's cost price and GST percent prefill the rate and GST boxes, and the user
        // may still edit them before adding the line.
        _rate = product?.CostPrice;
        _gst = product?.GstPercent;
        // ??= keeps a quantity the user already typed and defaults to 1 only when the box is
        // empty.
        _qty ??= 1;
    }

    private void AddLine()
    {
        var product = _products.FirstOrDefault(x => x.Id == _productId);
        // `is not > 0` rejects a null, zero or negative quantity, while `is not >= 0` rejects only
        // a null or negative rate, so a rate of 0 is accepted, for example 3 units at 0.00.
        if (product == null || _qty is not > 0 || _rate is not >= 0)
        {
            Ui.Error("Choose an item and give its quantity and rate.");
            return;
        }

        // The product name is copied onto the line so the lines table can show it without looking
        // the product up again.
        _draft!.Lines.Add(new OrderLine
        {
            ProductId = product.Id,
            Name = product.ProductName,
            Quantity = _qty!.Value,
            Rate = _rate!.Value,
            TaxPercent = _gst ?? 0
        });

        // The entry row is cleared for the next line before the total is recomputed.
        _productId = 0;
        _qty = null;
        _rate = null;
        _gst = null;
        Recalculate();
    }

    private void RemoveLine(OrderLine line)
    {
        // The handler passes the same object that was rendered in the row, and that object is
        // removed from the draft's line list.
        _draft!.Lines.Remove(line);
        Recalculate();
    }

    private void Recalculate()
    {
        try
        {
            // Calculate is a static method of PurchaseService that takes the draft and settings,
            // and only its GrandTotal is kept; with no lines the total goes back to null instead
            // of calling it.
            _total = _draft is { Lines.Count: > 0 }
                ? PurchaseService.Calculate(_draft, _settings).GrandTotal
                : null;
        }
        catch (ArgumentException ex)
        {
            // Only ArgumentException is handled here: the total is blanked and the message shown,
            // and any other exception leaves this method.
            _total = null;
            Ui.Error(ex.Message);
        }
    }

    private async Task Save()
    {
        _busy = true;
        try
        {
            // The same draft object is sent; on success the form closes by dropping it, and on
            // failure it stays open with its lines so the user can retry.
            await Service.CreateAsync(_draft!);
            // The wording depends on the StockEnabled setting loaded at start.
            Ui.Show(_settings.StockEnabled ? "Purchase saved and stock added." : "Purchase saved.");
            _draft = null;
        }
        catch (Exception ex) { Ui.Error(ex.Message); }
        finally { _busy = false; }

        // The list is reloaded whether or not the save succeeded, after _busy has been reset in
        // finally.
        await Load();
    }

    private void AskCancel(int id)
    {
        // Clicking Cancel on the open row closes it, and clicking another row moves the reason box
        // there; either way any reason typed before is cleared.
        _cancelling = _cancelling == id ? null : id;
        _reason = "";
    }

    private async Task Cancel(int id)
    {
        try
        {
            // The reason is passed exactly as typed, even when empty, and the service decides
            // whether to accept it.
            await Service.CancelAsync(id, _reason);
            // The reason row closes only on success; after a failure it stays open with its text
            // so the user can try again.
            _cancelling = null;
            Ui.Show("Purchase cancelled.");
        }
        catch (Exception ex) { Ui.Error(ex.Message); }

        // Reloaded in both cases so the row's cancelled state and balance come from the service.
        await Load();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Toolbar: period and the button that opens or closes the entry form.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toolbar");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "date");
        // HTML date inputs exchange values as yyyy-MM-dd, so formatting and parsing both use that
        // pattern with the invariant culture, whatever the server culture is.
        builder.AddAttribute(4, "value", BindConverter.FormatValue(_from, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Changing either date reloads the list at once; there is no separate search button.
        builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this,
            async (DateOnly value) => { _from = value; await Load(); },
            _from, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Tells the renderer that this onchange updates the value attribute, so the diff keeps the
        // element and the field in step.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n    ");
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "type", "date");
        builder.AddAttribute(9, "value", BindConverter.FormatValue(_to, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this,
            async (DateOnly value) => { _to = value; await Load(); },
            _to, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n    ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "right");
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "type", "button");
        builder.AddAttribute(16, "class", "btn primary");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
        builder.OpenComponent<Icon>(18);
        builder.AddComponentParameter(19, "Name", "plus");
        builder.CloseComponent();
        // The label follows the draft state, the same check that decides whether the form is
        // rendered below.
        builder.AddContent(20, _draft == null ? "New purchase" : "Close entry");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (_draft != null)
        {
            builder.OpenElement(21, "section");
            builder.AddAttribute(22, "class", "card");
            builder.AddAttribute(23, "style", "margin-bottom:14px");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "grid2");

            builder.OpenElement(26, "label");
            builder.AddMarkupContent(27, "Vendor\n                ");
            builder.OpenElement(28, "select");
            // The select's value is the nullable VendorId, so a new draft shows the empty "Choose
            // vendor" option.
            builder.AddAttribute(29, "value", _draft.VendorId);
            builder.AddAttribute(30, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, PickVendor));
            builder.OpenElement(31, "option");
            // Added with no value, so this option submits an empty string, which PickVendor turns
            // into a null VendorId.
            builder.AddAttribute(32, "value");
            builder.AddContent(33, "Choose vendor");
            builder.CloseElement();
            foreach (var vendor in _vendors)
            {
                builder.OpenElement(34, "option");
                builder.AddAttribute(35, "value", vendor.Id);
                builder.AddContent(36, vendor.LegalName);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\n            ");

            builder.OpenElement(38, "label");
            builder.AddContent(39, "Vendor's bill number");
            builder.OpenElement(40, "input");
            builder.AddAttribute(41, "value", BindConverter.FormatValue(_draft.VendorInvoiceNo));
            // onchange fires when the input loses focus, and the binder stores the text and then
            // re-runs the duplicate check against the chosen vendor.
            builder.AddAttribute(42, "onchange", EventCallback.Factory.CreateBinder(this,
                async (string value) => { _draft!.VendorInvoiceNo = value; await CheckDuplicate(); },
                _draft.VendorInvoiceNo));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(43, "\n            ");

            builder.OpenElement(44, "label");
            builder.AddContent(45, "Date");
            builder.OpenElement(46, "input");
            builder.AddAttribute(47, "type", "date");
            builder.AddAttribute(48, "value", BindConverter.FormatValue(_draft.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // A new date is only stored; the total is not recalculated.
            builder.AddAttribute(49, "onchange", EventCallback.Factory.CreateBinder(this,
                (DateOnly value) => { _draft!.Date = value; },
                _draft.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(50, "\n            ");

            builder.OpenElement(51, "label");
            builder.AddMarkupContent(52, "Paid by\n                ");
            builder.OpenElement(53, "select");
            builder.AddAttribute(54, "value", BindConverter.FormatValue(_draft.PaymentMode));
            builder.AddAttribute(55, "onchange", EventCallback.Factory.CreateBinder(this,
                (string value) => { _draft!.PaymentMode = value; },
                _draft.PaymentMode));
            builder.SetUpdatesAttributeName("value");
            // The payment-mode options come from OrderService's list.
            foreach (var mode in OrderService.PaymentModes)
            {
                builder.OpenElement(56, "option");
                builder.AddAttribute(57, "value", mode);
                builder.AddContent(58, mode);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Shown when the vendor search returned nothing, since a purchase needs a vendor
            // chosen from this list.
            if (_vendors.Count == 0)
                builder.AddMarkupContent(59, "<p class=\"small muted\">Add a vendor first on the <a href=\"/vendors\">Vendors</a> screen.</p>");

            // A warning only; the Save button's disabled state does not look at _duplicate.
            if (_duplicate)
                builder.AddMarkupContent(60, "<p class=\"warn-text\">This vendor bill number is already entered. Check before saving it again.</p>");

            builder.OpenElement(61, "label");
            builder.AddAttribute(62, "class", "check");
            builder.OpenElement(63, "input");
            builder.AddAttribute(64, "type", "checkbox");
            builder.AddAttribute(65, "checked", BindConverter.FormatValue(_draft.RatesIncludeTax));
            // Switching whether rates include GST recalculates right away so the total reflects
            // the new setting.
            builder.AddAttribute(66, "onchange", EventCallback.Factory.CreateBinder(this,
                (bool value) => { _draft!.RatesIncludeTax = value; Recalculate(); },
                _draft.RatesIncludeTax));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddContent(67, " Rates include GST");
            builder.CloseElement();
            builder.AddMarkupContent(68, "\n\n        ");

            // Line entry row.
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "row");
            builder.AddAttribute(71, "style", "margin-top:12px");
            builder.OpenElement(72, "select");
            builder.AddAttribute(73, "class", "grow");
            // The select is bound to an int, so the "0" option maps to _productId 0 and real
            // options to product Ids; ProductPicked then fills rate and GST.
            builder.AddAttribute(74, "value", BindConverter.FormatValue(_productId));
            builder.AddAttribute(75, "onchange", EventCallback.Factory.CreateBinder(this,
                (int value) => { _productId = value; ProductPicked(); },
                _productId));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(76, "option");
            builder.AddAttribute(77, "value", "0");
            builder.AddContent(78, "Choose item");
            builder.CloseElement();
            foreach (var product in _products)
            {
                builder.OpenElement(79, "option");
                builder.AddAttribute(80, "value", product.Id);
                builder.AddContent(81, product.ProductName);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(82, "\n            ");

            builder.OpenElement(83, "input");
            builder.AddAttribute(84, "type", "number");
            builder.AddAttribute(85, "step", "any");
            builder.AddAttribute(86, "min", "0");
            builder.AddAttribute(87, "placeholder", "Qty");
            builder.AddAttribute(88, "style", "width:100px");
            // Invariant culture keeps '.' as the decimal point in number inputs, and an emptied
            // box binds back as null.
            builder.AddAttribute(89, "value", BindConverter.FormatValue(_qty, CultureInfo.InvariantCulture));
            builder.AddAttribute(90, "onchange", EventCallback.Factory.CreateBinder(this,
                (decimal? value) => { _qty = value; },
                _qty, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(91, "\n            ");

            builder.OpenElement(92, "input");
            builder.AddAttribute(93, "type", "number");
            builder.AddAttribute(94, "step", "any");
            builder.AddAttribute(95, "min", "0");
            builder.AddAttribute(96, "placeholder", "Rate");
            builder.AddAttribute(97, "style", "width:110px");
            builder.AddAttribute(98, "value", BindConverter.FormatValue(_rate, CultureInfo.InvariantCulture));
            builder.AddAttribute(99, "onchange", EventCallback.Factory.CreateBinder(this,
                (decimal? value) => { _rate = value; },
                _rate, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(100, "\n            ");

            builder.OpenElement(101, "input");
            builder.AddAttribute(102, "type", "number");
            builder.AddAttribute(103, "step", "any");
            builder.AddAttribute(104, "min", "0");
            builder.AddAttribute(105, "placeholder", "GST %");
            builder.AddAttribute(106, "style", "width:90px");
            builder.AddAttribute(107, "value", BindConverter.FormatValue(_gst, CultureInfo.InvariantCulture));
            builder.AddAttribute(108, "onchange", EventCallback.Factory.CreateBinder(this,
                (decimal? value) => { _gst = value; },
                _gst, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(109, "\n            ");

            builder.OpenElement(110, "button");
            builder.AddAttribute(111, "type", "button");
            builder.AddAttribute(112, "class", "btn");
            // AddLine validates and reads the three boxes and the selected product at click time,
            // not as they change.
            builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddLine));
            builder.AddContent(114, "Add line");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(115, "\n\n        ");

            // Lines entered so far.
            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "table-card");
            builder.AddAttribute(118, "style", "margin-top:10px");
            builder.OpenElement(119, "table");
            builder.AddMarkupContent(120, "<thead><tr><th>Item</th><th class=\"num\">Qty</th><th class=\"num\">Rate</th><th class=\"num\">GST %</th><th></th></tr></thead>\n                ");
            builder.OpenElement(121, "tbody");
            // Each row reuses the same sequence numbers; Blazor diffs loop content by position for
            // these unkeyed rows.
            foreach (var line in _draft.Lines)
            {
                builder.OpenElement(122, "tr");
                builder.OpenElement(123, "td");
                builder.AddContent(124, line.Name);
                builder.CloseElement();
                builder.OpenElement(125, "td");
                builder.AddAttribute(126, "class", "num");
                // Quantity shows up to three decimals and drops trailing zeros (2.5 gives "2.5"),
                // rate always shows two (12 gives "12.00"), and GST up to two.
                builder.AddContent(127, line.Quantity.ToString("0.###"));
                builder.CloseElement();
                builder.OpenElement(128, "td");
                builder.AddAttribute(129, "class", "num");
                builder.AddContent(130, line.Rate.ToString("0.00"));
                builder.CloseElement();
                builder.OpenElement(131, "td");
                builder.AddAttribute(132, "class", "num");
                builder.AddContent(133, line.TaxPercent.ToString("0.##"));
                builder.CloseElement();
                builder.AddMarkupContent(134, "\n                            ");
                builder.OpenElement(135, "td");
                builder.AddAttribute(136, "class", "num");
                builder.OpenElement(137, "button");
                builder.AddAttribute(138, "type", "button");
                builder.AddAttribute(139, "class", "link");
                // The lambda captures this row's line object, which RemoveLine then removes.
                builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveLine(line)));
                builder.AddContent(141, "Remove");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(142, "\n        ");

            // Total and save.
            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "row between");
            builder.AddAttribute(145, "style", "margin-top:12px");
            builder.OpenElement(146, "b");
            builder.AddMarkupContent(147, "Total ₹ ");
            // A null total shows as 0.00, and N2 adds the current culture's group separators, so
            // 12345.5 becomes "12,345.50" where commas group thousands.
            builder.AddContent(148, (_total ?? 0).ToString("N2"));
            builder.CloseElement();
            builder.AddMarkupContent(149, "\n            ");
            builder.OpenElement(150, "button");
            builder.AddAttribute(151, "type", "button");
            builder.AddAttribute(152, "class", "btn primary");
            // Saving is blocked while a save is running or when the draft has no lines; other
            // checks are left to the service.
            builder.AddAttribute(153, "disabled", _busy || _draft.Lines.Count == 0);
            builder.AddAttribute(154, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddContent(155, "Save purchase");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        // Purchases in the chosen period.
        builder.OpenElement(156, "section");
        builder.AddAttribute(157, "class", "card table-card");
        builder.OpenElement(158, "table");
        builder.AddMarkupContent(159, "<thead><tr><th>Date</th><th>Number</th><th>Vendor</th><th>Their bill</th><th class=\"num\">Total</th><th class=\"num\">Due</th><th></th></tr></thead>\n        ");
        builder.OpenElement(160, "tbody");
        foreach (var item in _items)
        {
            builder.OpenElement(161, "tr");
            // Cancelled purchases stay in the list with their own class, and their Cancel button
            // is left out below.
            builder.AddAttribute(162, "class", item.Cancelled ? "cancelled" : "");
            // Keying rows by purchase Id lets the renderer match rows to purchases after Load
            // replaces the list.
            builder.SetKey(item.Id);
            builder.OpenElement(163, "td");
            builder.AddContent(164, item.Date.ToString("dd-MM-yyyy"));
            builder.CloseElement();
            builder.OpenElement(165, "td");
            builder.AddContent(166, item.DocumentNo);
            builder.CloseElement();
            builder.OpenElement(167, "td");
            builder.AddContent(168, item.Vendor);
            builder.CloseElement();
            builder.OpenElement(169, "td");
            builder.AddContent(170, item.VendorInvoiceNo);
            builder.CloseElement();
            builder.AddMarkupContent(171, "\n                    ");
            builder.OpenElement(172, "td");
            builder.AddAttribute(173, "class", "num");
            builder.AddContent(174, item.GrandTotal.ToString("0.00"));
            builder.CloseElement();
            builder.OpenElement(175, "td");
            builder.AddAttribute(176, "class", "num");
            builder.AddContent(177, item.Balance.ToString("0.00"));
            builder.CloseElement();
            builder.AddMarkupContent(178, "\n                    ");
            builder.OpenElement(179, "td");
            builder.AddAttribute(180, "class", "num");
            if (!item.Cancelled)
            {
                builder.OpenElement(181, "button");
                builder.AddAttribute(182, "type", "button");
                builder.AddAttribute(183, "class", "link");
                builder.AddAttribute(184, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AskCancel(item.Id)));
                builder.AddContent(185, "Cancel");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The reason row is inserted directly under the purchase being cancelled; colspan 7
            // spans the seven header columns.
            if (_cancelling == item.Id)
            {
                builder.OpenElement(186, "tr");
                builder.AddAttribute(187, "class", "detail");
                builder.OpenElement(188, "td");
                builder.AddAttribute(189, "colspan", "7");
                builder.OpenElement(190, "div");
                builder.AddAttribute(191, "class", "row end");
                builder.AddAttribute(192, "style", "margin:0");
                builder.OpenElement(193, "input");
                builder.AddAttribute(194, "placeholder", "Reason for cancelling");
                builder.AddAttribute(195, "value", BindConverter.FormatValue(_reason));
                // The reason is read from this field only when "Cancel purchase" is clicked.
                builder.AddAttribute(196, "onchange", EventCallback.Factory.CreateBinder(this,
                    (string value) => { _reason = value; },
                    _reason));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.AddMarkupContent(197, "\n                        ");
                builder.OpenElement(198, "button");
                builder.AddAttribute(199, "type", "button");
                builder.AddAttribute(200, "class", "btn danger");
                builder.AddAttribute(201, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Cancel(item.Id)));
                builder.AddContent(202, "Cancel purchase");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        // The header row still renders when the list is empty, and this notice appears below it
        // inside the same section.
        if (_items.Count == 0)
        {
            builder.OpenElement(203, "div");
            builder.AddAttribute(204, "class", "empty");
            builder.OpenComponent<Icon>(205);
            builder.AddComponentParameter(206, "Name", "cart");
            builder.CloseComponent();
            builder.AddMarkupContent(207, "<div>No purchases in this period. Purchases are optional.</div>");
            builder.CloseElement();
        }

        // Closes the section opened for the purchase list, which also contains the empty notice.
        builder.CloseElement();
    }
}
