/*
 * Runs a one-screen billing counter: the item box searches products and adds lines to an in-memory
 * OrderDraft, and the side panel sets the customer or guest, the payment mode and the bill
 * discount. F9 and F10, or the save buttons, store the bill through OrderService and may print it.
 * Each change to the draft goes through Changed, which recalculates totals and writes the draft as
 * JSON under the "draft" setting, so OnInitializedAsync can resume an unfinished bill. Function
 * keys arrive through a JavaScript helper that calls OnShortcut. Handlers never move focus
 * themselves: they set _focusNext, and OnAfterRenderAsync applies it once the target element has
 * been rendered.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using GalvoTro.Accounting.Model.Billing;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Globalization;
using System.Text.Json;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

/// <summary>
/// Quick billing. The cursor is always in the item box and the customer
/// never has to be touched.
///
/// Keyboard invariant:
///     Escape: close the open inner surface, else, if the search box has
///             text, clear it and return focus to it, else remove the
///             last line. Never a dialog, never leaves the keyboard with
///             no focus.
/// </summary>
[Route("/")]
public class QuickOrder : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Services resolved by Blazor's injector; the page reads settings and the draft through
    /// SettingsService, products and customers through their services, and saves and prints through
    /// OrderService and BillOutput.
    /// </summary>
    [Inject] private ProductService Products { get; set; } = null!;
    [Inject] private CustomerService Customers { get; set; } = null!;
    [Inject] private OrderService Orders { get; set; } = null!;
    [Inject] private SettingsService SettingsService { get; set; } = null!;
    [Inject] private BillOutput Output { get; set; } = null!;
    [Inject] private InsightsService Insights { get; set; } = null!;
    [Inject] private LicenceService Licence { get; set; } = null!;
    [Inject] private FileLog Log { get; set; } = null!;
    [Inject] private UiState Ui { get; set; } = null!;
    [Inject] private IJSRuntime Js { get; set; } = null!;

    /// <summary>
    /// Hides the frequent-item chips and disables both save buttons when the licence does not allow
    /// writing.
    /// </summary>
    private bool CanWrite => Licence.CanWrite;

    /// <summary>
    /// Holds defaults until OnInitializedAsync loads the stored settings, so flags such as
    /// DiscountEnabled read false before then.
    /// </summary>
    private ShopSettings _settings = new();
    /// <summary>
    /// Stays null until loading finishes. While it is null, BuildRenderTree draws nothing,
    /// OnAfterRenderAsync does nothing and Recalculate gives no total.
    /// </summary>
    private Company? _company;
    /// <summary>
    /// The bill being built. Changed serialises it after every edit, and a successful Save replaces
    /// it with an empty draft.
    /// </summary>
    private OrderDraft _draft = new();
    /// <summary>
    /// Null when there is no company, no line, or when OrderService.Calculate threw. The totals
    /// panel then shows a grand total of 0.
    /// </summary>
    private BillResult? _total;
    /// <summary>
    /// Either the message of an ArgumentException from OrderService.Calculate or the
    /// thermal-printer warning, never both, because the warning only appears when no other problem
    /// is set.
    /// </summary>
    private string? _problem;
    /// <summary>
    /// Text of the item box. Pick overwrites it with the chosen product's name, and AddNewItem uses
    /// its trimmed value as the new product's name.
    /// </summary>
    private string _search = "";

    /// <summary>
    /// _highlight indexes into _results. OnSearchKey clamps it to the range 0 to Count - 1, and any
    /// new search resets it to 0.
    /// </summary>
    private List<ProductListItem> _results = [];
    /// <summary>
    /// A product chosen from the dropdown but not yet added. While it is set, the dropdown is
    /// hidden and the quantity box is enabled.
    /// </summary>
    private Product? _picked;
    private decimal? _qty;
    private int _highlight;

    /// <summary>
    /// True while the customer picker is open. Escape closes it before it touches the search text
    /// or the lines.
    /// </summary>
    private bool _chooseCustomer;
    private string _customerSearch = "";
    private List<Customer> _customers = [];

    /// <summary>
    /// Frequent items shown as one-tap chips. They are loaded at start and reloaded after each
    /// save.
    /// </summary>
    private List<Product> _frequent = [];
    /// <summary>
    /// The previous-rate notice that AddLine writes for a registered customer. Each later AddLine
    /// and each save clears it.
    /// </summary>
    private string? _hint;
    /// <summary>
    /// Fixed at start from the company's BillType. It decides whether new lines carry the product's
    /// GST percent or 0, and whether the GST columns, GST rows and new-item GST box appear.
    /// </summary>
    private bool _taxed;

    /// <summary>
    /// Set before the first await in Save, so a second F9, F10 or click during a save returns at
    /// once instead of creating a second bill.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Identify the most recently saved bill for the panel drawn by BuildLastSaved. AddLine clears
    /// _lastId, so the panel disappears as soon as the next bill gets its first line.
    /// </summary>
    private int? _lastId;
    private string? _lastNo;

    /// <summary>
    /// Rate and GST typed for a product that search did not find. They are cleared only after the
    /// product has been saved.
    /// </summary>
    private decimal? _newRate;
    private decimal? _newGst;

    // ------------------------------------------------------------------ focus
    // Every focus move goes through here. `_focusNext` runs after the next
    // render, once the element exists.
    private ElementReference _searchBox;
    private ElementReference _qtyBox;
    private ElementReference _customerBox;
    private ElementReference _discountBox;
    private ElementReference _newRateBox;
    /// <summary>
    /// A function instead of a stored reference, because the element it names may only be captured
    /// during the render that follows the handler. Calling it after that render reads the fresh
    /// reference.
    /// </summary>
    private Func<ElementReference>? _focusNext;
    /// <summary>
    /// Non-null once the keyboard helper has been attached. DisposeAsync uses it to decide whether
    /// a detach is needed.
    /// </summary>
    private DotNetObjectReference<QuickOrder>? _self;

    protected override async Task OnInitializedAsync()
    {
        // Settings and company load before the draft is restored, because Recalculate at the end
        // needs both.
        _settings = await SettingsService.GetAsync();
        _company = await SettingsService.GetCompanyAsync();
        _taxed = _company?.BillType == "TaxInvoice";

        // Resume a bill the app was closed in the middle of.
        var saved = await SettingsService.GetValueAsync("draft");
        if (saved is not null)
        {
            // A stored "null" deserialises to null and unreadable JSON throws, and both cases
            // start an empty bill instead of failing the page.
            try { _draft = JsonSerializer.Deserialize<OrderDraft>(saved) ?? new OrderDraft(); }
            catch (JsonException) { _draft = new OrderDraft(); }
            // A resumed draft whose payment mode is not among OrderService.PaymentModes falls back
            // to Cash, so one mode button is always highlighted.
            if (!OrderService.PaymentModes.Contains(_draft.PaymentMode))
            {
                _draft.PaymentMode = "Cash";
            }
        }
        _frequent = await Insights.FrequentItemsAsync();
        Recalculate();
    }

    /// <summary>One tap on a frequent item always adds one.</summary>
    private Task AddFrequent(Product p) => AddLine(p, 1);

    /// <summary>
    /// Nothing is rendered while _company is null, so the element references would still be empty
    /// and attaching the key helper or focusing would have no target.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_company is null)
        {
            return;
        }
        // Runs once per component instance: it hands the helper a reference so the helper can call
        // OnShortcut, then queues the first focus on the item box.
        if (_self is null)
        {
            _self = DotNetObjectReference.Create(this);
            await Js.InvokeVoidAsync("miniKeys.attach", _self);
            _focusNext = () => _searchBox;
        }
        if (_focusNext is not null)
        {
            // The request is taken and cleared before the await, so a request set by a handler
            // during FocusAsync is kept for the next render instead of being overwritten.
            var move = _focusNext;
            _focusNext = null;
            var target = move();
            // A reference whose element was never rendered, such as the new-rate box when search
            // found something, has no Context and is skipped.
            if (target.Context is not null)
            {
                // Focus can fail if the element left the page between render and call, and a
                // missed focus is ignored rather than breaking the render.
                try { await target.FocusAsync(); }
                catch (JSException) { }
            }
        }
    }

    // --------------------------------------------------------------- search

    private async Task OnSearch(ChangeEventArgs e)
    {
        // Each keystroke drops the picked product and its quantity, so the dropdown reappears and
        // the quantity box disables until something is chosen again.
        _search = e.Value?.ToString() ?? "";
        _picked = null;
        _qty = null;
        _highlight = 0;
        var term = _search;
        // Blank or whitespace-only text clears the results without a query.
        var results = term.Trim().Length == 0
            ? []
            : await Products.SearchAsync(term);
        // The term is captured before the await. If more typing changed _search meanwhile, this
        // reply belongs to an older term and is dropped. For example, the reply for "su" arrives
        // after "sug" was typed and is ignored.
        if (term == _search)
        {
            // Ignore an out-of-order reply from an earlier keystroke.
            _results = results;
        }
    }

    private async Task OnSearchKey(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "ArrowDown":
                // Moves down but stops at the last result. With 3 results and the highlight on 2,
                // it stays at 2. With no results the upper bound is Math.Max(0, -1) = 0, so the
                // highlight stays 0.
                _highlight = Math.Min(_highlight + 1, Math.Max(0, _results.Count - 1));
                break;
            case "ArrowUp":
                _highlight = Math.Max(0, _highlight - 1);
                break;
            // Enter on an empty or blank box falls through the switch and does nothing.
            case "Enter" when _search.Trim().Length > 0:
            {
                // An exact barcode match adds at once, then the box clears.
                var term = _search.Trim();
                // Searches again with the trimmed text instead of trusting _results, which may
                // still be empty or old while a reply from OnSearch is pending, so a fast scan
                // followed by Enter still finds the item.
                _results = await Products.SearchAsync(term);
                if (_results.Count == 0)
                {
                    // Nothing matched, so focus goes to the rate box of the new-item row.
                    // BuildEntry draws that row because _results is empty, nothing is picked and
                    // the text is not blank.
                    _focusNext = () => _newRateBox;
                    break;
                }
                // Only an exact barcode match adds straight away with quantity 1. A name or
                // partial match waits for a quantity instead.
                var exact = _results.FirstOrDefault(r => r.Product.Barcode == term);
                if (exact is not null)
                {
                    await AddLine(exact.Product, 1);
                }
                else
                {
                    // The index is clamped again because the fresh results may be fewer than the
                    // list the highlight was set on. With a highlight of 4 and 2 results, it picks
                    // index 1.
                    Pick(_results[Math.Min(_highlight, _results.Count - 1)].Product);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Showing the product name in the box while _picked is set hides the dropdown. Quantity starts
    /// at 1 so Enter in the quantity box adds a single unit.
    /// </summary>
    private void Pick(Product p)
    {
        _picked = p;
        _search = p.ProductName;
        _qty = 1;
        _focusNext = () => _qtyBox;
    }

    private async Task OnQtyKey(KeyboardEventArgs e)
    {
        // The quantity box only acts on Enter and only while a product is picked. Other keys are
        // left to the input.
        if (e.Key != "Enter" || _picked is null)
        {
            return;
        }
        // An empty or unreadable box binds as null. Null, zero and negative quantities are
        // rejected with a message, and the picked product and box stay as they were.
        if (_qty is null or <= 0)
        {
            Ui.Error("Quantity must be greater than zero.");
            return;
        }
        await AddLine(_picked, _qty.Value);
    }

    /// <summary>
    /// The single path by which lines enter the bill, whether by barcode, pick and quantity,
    /// frequent chip or new item. It then resets the entry area and saves the draft.
    /// </summary>
    private async Task AddLine(Product p, decimal qty)
    {
        // A second scan of the same item steps up the quantity.
        var existing = _draft.Lines.FirstOrDefault(l =>
            l.ProductId == p.Id && l.Rate == p.SalesPrice && l.DiscountPercent == 0);
        if (existing is not null)
        {
            existing.Quantity += qty;
        }
        else
        {
            // TaxPercent is copied from the product when the line is created and is never updated
            // afterwards. Untaxed bills store 0.
            _draft.Lines.Add(new OrderLine
            {
                ProductId = p.Id,
                Name = p.ProductName,
                Quantity = qty,
                Rate = p.SalesPrice,
                TaxPercent = _taxed ? p.GstPercent : 0,
            });
        }

        // Clears the entry so the next scan starts in an empty box, and hides the previous bill's
        // saved panel now that a new bill has begun.
        _search = "";
        _picked = null;
        _qty = null;
        _results = [];
        _lastId = null;
        _focusNext = () => _searchBox;

        _hint = null;
        // The previous-rate hint only exists for a customer from the register, never for cash or
        // guest bills.
        if (_draft.CustomerId is int cid)
        {
            var last = await Insights.LastRateAsync(cid, p.Id);
            // No hint when there is no earlier rate or when it equals today's price. For example,
            // a customer who last paid 48 for an item now priced 50 gets "paid ₹ 48 … (now ₹ 50)".
            if (last is decimal rate && rate != p.SalesPrice)
            {
                _hint = $"{_draft.CustomerName} paid ₹ {rate:0.##} for {p.ProductName} last time (now ₹ {p.SalesPrice:0.##}).";
            }
        }

        await Changed();
    }

    // ------------------------------------------------------------- new item

    private async Task OnNewKey(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            await AddNewItem();
        }
    }

    /// <summary>
    /// Creates a product from the search text and the typed rate and GST, and adds one unit of it
    /// through AddLine. Any failure, including from the product service, only shows its message.
    /// </summary>
    private async Task AddNewItem()
    {
        // Rate is required while GST may be left empty and is then stored as 0. A rate of 0 is
        // accepted.
        if (_newRate is null)
        {
            Ui.Error("Enter the rate.");
            return;
        }
        try
        {
            var product = await Products.SaveAsync(new Product
            {
                ProductName = _search.Trim(),
                SalesPrice = _newRate.Value,
                GstPercent = _newGst ?? 0,
            });
            // Cleared only after a successful save, so a failed save keeps what was typed for
            // another try.
            _newRate = null;
            _newGst = null;
            await AddLine(product, 1);
        }
        catch (Exception ex)
        {
            Ui.Error(ex.Message);
        }
    }

    // ----------------------------------------------------------- the cart

    private decimal Amount(OrderLine l) => Math.Round(
        l.Quantity * l.Rate * (1 - (_settings.DiscountEnabled ? l.DiscountPercent : 0) / 100m),
        2, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Parses with the invariant culture and NumberStyles.Float, which accepts a sign, a point as
    /// decimal separator, an exponent and surrounding spaces but no thousands separators. A null
    /// value fails.
    /// </summary>
    private static bool TryNumber(ChangeEventArgs e, out decimal value) =>
        decimal.TryParse(e.Value?.ToString(),
            System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out value);

    /// <summary>
    /// An invalid quantity leaves the stored value as it was, and Changed still runs so totals and
    /// the saved draft match what is stored.
    /// </summary>
    private async Task SetQty(OrderLine line, ChangeEventArgs e)
    {
        if (TryNumber(e, out var v) && v > 0)
        {
            line.Quantity = v;
        }
        else
        {
            Ui.Error("Quantity must be greater than zero.");
        }
        await Changed();
    }

    /// <summary>
    /// Zero is an allowed rate, and only negative or unreadable input is refused.
    /// </summary>
    private async Task SetRate(OrderLine line, ChangeEventArgs e)
    {
        if (TryNumber(e, out var v) && v >= 0)
        {
            line.Rate = v;
        }
        else
        {
            Ui.Error("Rate cannot be negative.");
        }
        await Changed();
    }

    /// <summary>
    /// Accepts 0 to 100 inclusive, so a line can be fully discounted.
    /// </summary>
    private async Task SetDiscount(OrderLine line, ChangeEventArgs e)
    {
        if (TryNumber(e, out var v) && v is >= 0 and <= 100)
        {
            line.DiscountPercent = v;
        }
        else
        {
            Ui.Error("Discount percent must be between 0 and 100.");
        }
        await Changed();
    }

    /// <summary>
    /// Removes by reference, so only this exact line goes even if another line has the same product
    /// and values.
    /// </summary>
    private Task RemoveLine(OrderLine line)
    {
        _draft.Lines.Remove(line);
        return Changed();
    }

    // ---------------------------------------------------------- customer

    private async Task ToggleCustomer()
    {
        _chooseCustomer = !_chooseCustomer;
        if (!_chooseCustomer)
        {
            // Done: back to the item box.
            _focusNext = () => _searchBox;
            return;
        }
        // Each opening starts with an empty filter and the unfiltered list from the customer
        // service.
        _customerSearch = "";
        _customers = await Customers.SearchAsync();
        _focusNext = () => _customerBox;
    }

    /// <summary>
    /// Re-queries the customer list on every keystroke with the text as typed.
    /// </summary>
    private async Task OnCustomerSearch(ChangeEventArgs e)
    {
        _customerSearch = e.Value?.ToString() ?? "";
        _customers = await Customers.SearchAsync(_customerSearch);
    }

    private async Task ChooseCustomer(Customer c)
    {
        // The customer coded "CASH" means a walk-in, so the register fields are cleared while any
        // typed guest name and phone are kept. Choosing anyone else clears the guest fields.
        var cash = c.CustomerCode == "CASH";
        _draft.CustomerId = cash ? null : c.Id;
        _draft.CustomerName = cash ? null : c.LegalName;
        _draft.CustomerStateId = cash ? null : c.StateId;
        if (!cash)
        {
            _draft.GuestName = null;
            _draft.GuestPhone = null;
        }
        _chooseCustomer = false;
        _focusNext = () => _searchBox;
        await Changed();
    }

    /// <summary>
    /// Called after either guest field changes. The registered customer fields are cleared so one
    /// bill never carries both a register customer and a guest.
    /// </summary>
    private Task GuestChanged()
    {
        // Typing a guest name overrides a customer chosen from the register.
        _draft.CustomerId = null;
        _draft.CustomerName = null;
        _draft.CustomerStateId = null;
        return Changed();
    }

    /// <summary>
    /// Modes come from the buttons drawn from OrderService.PaymentModes. Choosing UPI makes the
    /// totals panel show the UpiPay component.
    /// </summary>
    private Task SetMode(string mode)
    {
        _draft.PaymentMode = mode;
        return Changed();
    }

    // ------------------------------------------------------------ totals

    private void Recalculate()
    {
        _problem = null;
        _total = null;
        if (_company is null || _draft.Lines.Count == 0)
        {
            return;
        }
        try
        {
            // The calculator signals an invalid draft with ArgumentException, whose message is
            // shown under the total. Other exception types are not caught here.
            _total = OrderService.Calculate(_draft, _company, _settings);
        }
        catch (ArgumentException ex)
        {
            _problem = ex.Message;
        }

        // Warn before saving when an item name holds characters outside
        // plain ASCII and a thermal printer is set up.
        if (_problem is null
            && !string.IsNullOrWhiteSpace(_settings.ThermalPrinter)
            && _draft.Lines.Any(l => l.Name.Any(c => c > 127)))
        {
            _problem = "Some item names will not print fully on the thermal printer. The PDF prints them.";
        }
    }

    /// <summary>
    /// The single after-edit step: recalculate, then persist. An empty cart is written as null
    /// instead of JSON.
    /// </summary>
    private async Task Changed()
    {
        Recalculate();
        try
        {
            await SettingsService.SetValueAsync("draft",
                _draft.Lines.Count == 0 ? null : JsonSerializer.Serialize(_draft));
        }
        catch (Exception ex)
        {
            // A failed draft write must not stop the bill.
            Log.Error("Draft", ex);
        }
    }

    private async Task Save(bool print)
    {
        // Ignores a repeat while saving and refuses an empty cart, whichever route called it,
        // buttons or function keys.
        if (_saving || _draft.Lines.Count == 0)
        {
            return;
        }
        _saving = true;
        try
        {
            // The bill is read back after creation to get the number and grand total assigned on
            // save.
            var id = await Orders.CreateAsync(_draft);
            var bill = await Orders.GetBillAsync(id);
            _lastId = id;
            // Text for the saved panel, for example "INV-12 · ₹ 118.00" when the bill number is
            // "INV-12" and the total is 118.
            _lastNo = $"{bill.BillNo} · ₹ {bill.GrandTotal:0.00}";

            // Resets the page for the next bill. Recalculate on the empty draft clears the total
            // and any problem.
            _draft = new OrderDraft();
            _chooseCustomer = false;
            _hint = null;
            _frequent = await Insights.FrequentItemsAsync();
            Recalculate();
            _focusNext = () => _searchBox;

            Ui.Show($"{bill.BillNo} saved.");
            // F10 and the primary button always print, and F9 and the plain Save also print when
            // PrintOnSave is set.
            if (print || _settings.PrintOnSave)
            {
                await Output.PrintAsync(id, Js);
            }
        }
        catch (Exception ex)
        {
            Ui.Error(ex.Message);
        }
        finally
        {
            // Runs on success and failure alike, so the save buttons and shortcuts are usable
            // again afterwards.
            _saving = false;
        }
    }

    // ---------------------------------------------------------- keyboard

    [JSInvokable]
    public async Task OnShortcut(string key)
    {
        switch (key)
        {
            case "F2":
                await ToggleCustomer();
                break;
            // F4 only moves focus to the bill-discount box, and only when discounts are enabled,
            // because the box is not drawn otherwise.
            case "F4" when _settings.DiscountEnabled:
                _focusNext = () => _discountBox;
                break;
            case "F9":
                await Save(false);
                break;
            case "F10":
                await Save(true);
                break;
            case "Escape":
                // Precedence: an open popup, else search text, else last line.
                if (_chooseCustomer)
                {
                    _chooseCustomer = false;
                    _focusNext = () => _searchBox;
                }
                else if (_search.Length > 0)
                {
                    _search = "";
                    _picked = null;
                    _qty = null;
                    _results = [];
                    _focusNext = () => _searchBox;
                }
                else if (_draft.Lines.Count > 0)
                {
                    // Goes through RemoveLine, so the draft is recalculated and saved as with a
                    // click on ✕.
                    await RemoveLine(_draft.Lines[^1]);
                }
                break;
        }
        // A call from JavaScript is not a Blazor UI event, so the component does not re-render on
        // its own. This render also lets OnAfterRenderAsync apply the queued focus.
        StateHasChanged();
    }

    /// <summary>
    /// Only a component that attached the key helper detaches it. A disconnected circuit makes the
    /// detach call throw JSDisconnectedException, which is ignored so the object reference is still
    /// released.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_self is null)
        {
            return;
        }
        try { await Js.InvokeVoidAsync("miniKeys.detach"); }
        catch (JSDisconnectedException) { }
        _self.Dispose();
    }

    // ------------------------------------------------------------ markup

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_company is null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "order");

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "order-main");
        BuildEntry(builder);
        BuildChipsAndHint(builder);
        BuildLines(builder);
        builder.CloseElement();

        builder.OpenElement(200, "aside");
        builder.AddAttribute(201, "class", "order-side");
        BuildCustomer(builder);
        BuildTotals(builder);
        BuildLastSaved(builder);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws the item box with its dropdown or new-item row, plus the quantity box.
    /// </summary>
    private void BuildEntry(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "entry card");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "entry-item");

        builder.OpenElement(14, "input");
        builder.AddAttribute(15, "class", "search big");
        builder.AddAttribute(16, "placeholder", "Item name, code or barcode, then Enter");
        builder.AddAttribute(17, "autocomplete", "off");
        builder.AddAttribute(18, "value", _search);
        builder.AddAttribute(19, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearch));
        builder.AddAttribute(20, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchKey));
        // The captured reference is what _focusNext returns for the item box after each render.
        builder.AddElementReferenceCapture(21, r => _searchBox = r);
        builder.CloseElement();

        // The dropdown shows only while nothing is picked and the box holds text. It lists results
        // or, with none, the new-item row.
        if (_picked is null && _search.Trim().Length > 0)
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "drop");
            for (var i = 0; i < _results.Count; i++)
            {
                var item = _results[i];
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "type", "button");
                builder.AddAttribute(26, "class", i == _highlight ? "on" : "");
                // item is declared inside the loop, so each button's handler picks its own
                // product.
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Pick(item.Product)));
                builder.OpenElement(28, "span");
                builder.AddContent(29, item.Product.ProductName);
                builder.CloseElement();
                builder.AddContent(30, " ");
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", "muted");
                builder.AddContent(33, "₹ ");
                builder.AddContent(34, item.Product.SalesPrice.ToString("0.00"));
                // Stock is shown with up to three decimals and only when stock tracking is on.
                builder.AddContent(35, _settings.StockEnabled ? $" · stock {item.Stock:0.###}" : "");
                builder.CloseElement();
                builder.CloseElement();
            }
            // Both the rate box and the GST box send Enter to OnNewKey, so the item can be added
            // from either without the mouse.
            if (_results.Count == 0)
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "quick-new");
                builder.OpenElement(38, "span");
                builder.AddContent(39, "New item “");
                builder.AddContent(40, _search.Trim());
                builder.AddContent(41, "”");
                builder.CloseElement();
                builder.AddContent(42, " ");

                builder.OpenElement(43, "input");
                builder.AddAttribute(44, "type", "number");
                builder.AddAttribute(45, "step", "any");
                builder.AddAttribute(46, "min", "0");
                builder.AddAttribute(47, "placeholder", "Rate");
                builder.AddAttribute(48, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnNewKey));
                // Two-way binding written out by hand: the value is formatted with the invariant
                // culture, oninput parses it back into a nullable decimal, and
                // SetUpdatesAttributeName tells the renderer this event updates "value".
                // Unparsable text binds as null.
                builder.AddAttribute(49, "value", BindConverter.FormatValue(_newRate, CultureInfo.InvariantCulture));
                builder.AddAttribute(50, "oninput", EventCallback.Factory.CreateBinder(this, (decimal? v) => _newRate = v, _newRate, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.AddElementReferenceCapture(51, r => _newRateBox = r);
                builder.CloseElement();

                if (_taxed)
                {
                    builder.OpenElement(52, "input");
                    builder.AddAttribute(53, "type", "number");
                    builder.AddAttribute(54, "step", "any");
                    builder.AddAttribute(55, "min", "0");
                    builder.AddAttribute(56, "placeholder", "GST %");
                    builder.AddAttribute(57, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnNewKey));
                    builder.AddAttribute(58, "value", BindConverter.FormatValue(_newGst, CultureInfo.InvariantCulture));
                    builder.AddAttribute(59, "oninput", EventCallback.Factory.CreateBinder(this, (decimal? v) => _newGst = v, _newGst, CultureInfo.InvariantCulture));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                }

                builder.OpenElement(60, "button");
                builder.AddAttribute(61, "type", "button");
                builder.AddAttribute(62, "class", "btn primary");
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewItem));
                builder.AddContent(64, "Add");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddContent(65, " ");
        builder.OpenElement(66, "input");
        builder.AddAttribute(67, "class", "qty big");
        builder.AddAttribute(68, "type", "number");
        builder.AddAttribute(69, "step", "any");
        builder.AddAttribute(70, "min", "0");
        builder.AddAttribute(71, "placeholder", "Qty");
        // The quantity box is disabled until a product is picked, which keeps OnQtyKey from firing
        // with nothing to add.
        builder.AddAttribute(72, "disabled", _picked is null);
        builder.AddAttribute(73, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnQtyKey));
        builder.AddAttribute(74, "value", BindConverter.FormatValue(_qty, CultureInfo.InvariantCulture));
        builder.AddAttribute(75, "oninput", EventCallback.Factory.CreateBinder(this, (decimal? v) => _qty = v, _qty, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddElementReferenceCapture(76, r => _qtyBox = r);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The chips show only when there are frequent items and the licence allows writing. The hint
    /// banner appears whenever AddLine has set one.
    /// </summary>
    private void BuildChipsAndHint(RenderTreeBuilder builder)
    {
        if (_frequent.Count > 0 && CanWrite)
        {
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "chips");
            foreach (var product in _frequent)
            {
                builder.OpenElement(82, "button");
                builder.AddAttribute(83, "type", "button");
                builder.AddAttribute(84, "class", "chip");
                builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddFrequent(product)));
                builder.AddContent(86, product.ProductName);
                builder.AddContent(87, " · ₹ ");
                builder.AddContent(88, product.SalesPrice.ToString("0.##"));
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        if (_hint is not null)
        {
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "banner");
            builder.AddAttribute(91, "style", "margin:0");
            builder.OpenComponent<Icon>(92);
            builder.AddComponentParameter(93, "Name", "info");
            builder.CloseComponent();
            builder.OpenElement(94, "span");
            builder.AddContent(95, _hint);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Draws the line table. The header cells and the row cells follow the same DiscountEnabled and
    /// _taxed checks, so the columns stay aligned.
    /// </summary>
    private void BuildLines(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "card table-card lines");

        builder.OpenElement(102, "table");
        builder.OpenElement(103, "thead");
        builder.OpenElement(104, "tr");
        builder.AddMarkupContent(105, "<th>#</th><th>Item</th><th class=\"num\">Qty</th><th class=\"num\">Rate</th>");
        if (_settings.DiscountEnabled)
        {
            builder.AddMarkupContent(106, "<th class=\"num\">Disc %</th>");
        }
        if (_taxed)
        {
            builder.AddMarkupContent(107, "<th class=\"num\">GST %</th>");
        }
        builder.AddMarkupContent(108, "<th class=\"num\">Amount</th><th></th>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(109, "tbody");
        for (var n = 0; n < _draft.Lines.Count; n++)
        {
            var line = _draft.Lines[n];
            builder.OpenElement(110, "tr");
            // Keys each row by its line object, so removing a middle line drops that row instead
            // of shifting input values onto its neighbours.
            builder.SetKey(line);

            builder.OpenElement(111, "td");
            builder.AddContent(112, n + 1);
            builder.CloseElement();

            builder.OpenElement(113, "td");
            builder.AddContent(114, line.Name);
            builder.CloseElement();

            builder.OpenElement(115, "td");
            builder.AddAttribute(116, "class", "num");
            builder.OpenElement(117, "input");
            builder.AddAttribute(118, "class", "cell");
            builder.AddAttribute(119, "type", "number");
            builder.AddAttribute(120, "step", "any");
            builder.AddAttribute(121, "value", line.Quantity);
            // Cell edits use onchange and apply when the value is committed, not on each
            // keystroke, and each edit goes through its Set method and then Changed.
            builder.AddAttribute(122, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetQty(line, e)));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(123, "td");
            builder.AddAttribute(124, "class", "num");
            builder.OpenElement(125, "input");
            builder.AddAttribute(126, "class", "cell");
            builder.AddAttribute(127, "type", "number");
            builder.AddAttribute(128, "step", "any");
            builder.AddAttribute(129, "value", line.Rate);
            builder.AddAttribute(130, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetRate(line, e)));
            builder.CloseElement();
            builder.CloseElement();

            if (_settings.DiscountEnabled)
            {
                builder.OpenElement(131, "td");
                builder.AddAttribute(132, "class", "num");
                builder.OpenElement(133, "input");
                builder.AddAttribute(134, "class", "cell");
                builder.AddAttribute(135, "type", "number");
                builder.AddAttribute(136, "step", "any");
                builder.AddAttribute(137, "value", line.DiscountPercent);
                builder.AddAttribute(138, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetDiscount(line, e)));
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_taxed)
            {
                builder.OpenElement(139, "td");
                builder.AddAttribute(140, "class", "num");
                // GST percent is read-only here because it was fixed when the line was added.
                builder.AddContent(141, line.TaxPercent.ToString("0.##"));
                builder.CloseElement();
            }

            builder.OpenElement(142, "td");
            builder.AddAttribute(143, "class", "num");
            builder.AddContent(144, Amount(line).ToString("0.00"));
            builder.CloseElement();

            builder.OpenElement(145, "td");
            builder.AddAttribute(146, "class", "num");
            builder.OpenElement(147, "button");
            builder.AddAttribute(148, "type", "button");
            builder.AddAttribute(149, "class", "link");
            builder.AddAttribute(150, "title", "Remove");
            builder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveLine(line)));
            builder.AddContent(152, "✕");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // With no lines, a prompt appears under the empty table header.
        if (_draft.Lines.Count == 0)
        {
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "empty");
            builder.OpenComponent<Icon>(155);
            builder.AddComponentParameter(156, "Name", "cart");
            builder.CloseComponent();
            builder.AddMarkupContent(157, "<div>Type an item and press <kbd>Enter</kbd>. A scanned barcode is added at once.</div>");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Shows the name in order of register customer, guest name, then "Cash Customer". When the
    /// picker is open it also shows the register search and the guest fields.
    /// </summary>
    private void BuildCustomer(RenderTreeBuilder builder)
    {
        builder.OpenElement(210, "div");
        builder.AddAttribute(211, "class", "card");

        builder.OpenElement(212, "div");
        builder.AddAttribute(213, "class", "row between");
        builder.OpenElement(214, "div");
        builder.AddMarkupContent(215, "<div class=\"muted\">Customer <kbd>F2</kbd></div>");
        builder.OpenElement(216, "b");
        builder.AddContent(217, _draft.CustomerName ?? _draft.GuestName ?? "Cash Customer");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(218, " ");
        builder.OpenElement(219, "button");
        builder.AddAttribute(220, "type", "button");
        builder.AddAttribute(221, "class", "btn");
        builder.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCustomer));
        builder.AddContent(223, _chooseCustomer ? "Done" : "Change");
        builder.CloseElement();
        builder.CloseElement();

        if (_chooseCustomer)
        {
            builder.OpenElement(224, "input");
            builder.AddAttribute(225, "class", "search");
            builder.AddAttribute(226, "placeholder", "Search name or mobile");
            builder.AddAttribute(227, "value", _customerSearch);
            builder.AddAttribute(228, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCustomerSearch));
            builder.AddElementReferenceCapture(229, r => _customerBox = r);
            builder.CloseElement();

            builder.OpenElement(230, "div");
            builder.AddAttribute(231, "class", "pick-list");
            foreach (var customer in _customers)
            {
                builder.OpenElement(232, "button");
                builder.AddAttribute(233, "type", "button");
                // customer is the foreach variable, so each button's handler captures its own
                // customer.
                builder.AddAttribute(234, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseCustomer(customer)));
                builder.AddContent(235, customer.LegalName);
                builder.AddContent(236, " ");
                builder.OpenElement(237, "span");
                builder.AddAttribute(238, "class", "muted");
                builder.AddContent(239, customer.Phone);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(240, "<div class=\"muted\">Or write a name / mobile only on this bill</div>");

            builder.OpenElement(241, "input");
            builder.AddAttribute(242, "placeholder", "Name");
            builder.AddAttribute(243, "value", BindConverter.FormatValue(_draft.GuestName));
            // Guest fields commit on change. GuestChanged then clears any register customer and
            // saves the draft.
            builder.AddAttribute(244, "onchange", EventCallback.Factory.CreateBinder(this, async (string? v) =>
            {
                _draft.GuestName = v;
                await GuestChanged();
            }, _draft.GuestName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.OpenElement(245, "input");
            builder.AddAttribute(246, "placeholder", "Mobile");
            builder.AddAttribute(247, "value", BindConverter.FormatValue(_draft.GuestPhone));
            builder.AddAttribute(248, "onchange", EventCallback.Factory.CreateBinder(this, async (string? v) =>
            {
                _draft.GuestPhone = v;
                await GuestChanged();
            }, _draft.GuestPhone));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Taxable and GST rows appear only for tax bills and a round-off row only when it is non-zero.
    /// Then come the discount box, grand total, problem text, payment modes, UPI panel and save
    /// buttons.
    /// </summary>
    private void BuildTotals(RenderTreeBuilder builder)
    {
        builder.OpenElement(300, "div");
        builder.AddAttribute(301, "class", "card totals-card");

        if (_total is { } total)
        {
            if (_taxed)
            {
                builder.OpenElement(302, "div");
                builder.AddAttribute(303, "class", "row between");
                builder.AddMarkupContent(304, "<span>Taxable</span>");
                builder.OpenElement(305, "span");
                builder.AddContent(306, total.Taxable.ToString("0.00"));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(307, "div");
                builder.AddAttribute(308, "class", "row between");
                builder.AddMarkupContent(309, "<span>GST</span>");
                builder.OpenElement(310, "span");
                builder.AddContent(311, total.Tax.ToString("0.00"));
                builder.CloseElement();
                builder.CloseElement();
            }
            if (total.RoundOff != 0)
            {
                builder.OpenElement(312, "div");
                builder.AddAttribute(313, "class", "row between");
                builder.AddMarkupContent(314, "<span>Round off</span>");
                builder.OpenElement(315, "span");
                builder.AddContent(316, total.RoundOff.ToString("0.00"));
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        if (_settings.DiscountEnabled)
        {
            builder.OpenElement(317, "label");
            builder.AddMarkupContent(318, "<span>Discount ₹ <kbd>F4</kbd></span>");
            builder.OpenElement(319, "input");
            builder.AddAttribute(320, "type", "number");
            builder.AddAttribute(321, "step", "any");
            builder.AddAttribute(322, "min", "0");
            builder.AddAttribute(323, "value", BindConverter.FormatValue(_draft.BillDiscountAmount, CultureInfo.InvariantCulture));
            // The discount binds as a non-nullable decimal, and each committed value is stored on
            // the draft and goes through Changed.
            builder.AddAttribute(324, "onchange", EventCallback.Factory.CreateBinder(this, async (decimal v) =>
            {
                _draft.BillDiscountAmount = v;
                await Changed();
            }, _draft.BillDiscountAmount, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.AddElementReferenceCapture(325, r => _discountBox = r);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(326, "div");
        builder.AddAttribute(327, "class", "total-box");
        builder.OpenElement(328, "span");
        builder.AddContent(329, "Total · ");
        builder.AddContent(330, _draft.Lines.Count);
        builder.AddContent(331, " item(s)");
        builder.CloseElement();
        builder.OpenElement(332, "b");
        builder.AddContent(333, "₹ ");
        // The grand total uses the N2 format, which follows the current culture's separators, and
        // shows 0 when no total could be calculated.
        builder.AddContent(334, (_total?.GrandTotal ?? 0).ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();

        if (_problem is not null)
        {
            builder.OpenElement(335, "div");
            builder.AddAttribute(336, "class", "warn-text");
            builder.AddContent(337, _problem);
            builder.CloseElement();
        }

        builder.OpenElement(338, "div");
        builder.AddAttribute(339, "class", "modes");
        foreach (var mode in OrderService.PaymentModes)
        {
            builder.OpenElement(340, "button");
            builder.AddAttribute(341, "type", "button");
            builder.AddAttribute(342, "class", _draft.PaymentMode == mode ? "on" : "");
            builder.AddAttribute(343, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMode(mode)));
            builder.AddContent(344, mode);
            builder.CloseElement();
        }
        builder.CloseElement();

        // The UPI panel needs a calculated total, so it is hidden for an empty or invalid bill
        // even when UPI is selected.
        if (_draft.PaymentMode == "UPI" && _total is { } upiTotal)
        {
            builder.OpenComponent<UpiPay>(345);
            builder.AddComponentParameter(346, "Amount", upiTotal.GrandTotal);
            builder.CloseComponent();
        }

        // Both buttons share one rule: disabled while saving, without write permission, or with no
        // lines.
        var cannotSave = _saving || !CanWrite || _draft.Lines.Count == 0;
        builder.OpenElement(347, "div");
        builder.AddAttribute(348, "class", "save-row");

        builder.OpenElement(349, "button");
        builder.AddAttribute(350, "type", "button");
        builder.AddAttribute(351, "class", "btn primary big");
        builder.AddAttribute(352, "disabled", cannotSave);
        // The primary button saves and prints, the same as F10. The plain button below saves like
        // F9.
        builder.AddAttribute(353, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save(true)));
        builder.AddContent(354, _draft.PaymentMode == "UPI" ? "Received · save and print" : "Save and print");
        builder.AddContent(355, " ");
        builder.AddMarkupContent(356, "<kbd>F10</kbd>");
        builder.CloseElement();

        builder.AddContent(357, " ");

        builder.OpenElement(358, "button");
        builder.AddAttribute(359, "type", "button");
        builder.AddAttribute(360, "class", "btn big");
        builder.AddAttribute(361, "disabled", cannotSave);
        builder.AddAttribute(362, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save(false)));
        builder.AddContent(363, _draft.PaymentMode == "UPI" ? "Received · save" : "Save");
        builder.AddContent(364, " ");
        builder.AddMarkupContent(365, "<kbd>F9</kbd>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Appears only between a save and the next added line, showing the bill number and total with
    /// BillActions for the saved bill.
    /// </summary>
    private void BuildLastSaved(RenderTreeBuilder builder)
    {
        if (_lastId is not int billId)
        {
            return;
        }
        builder.OpenElement(400, "div");
        builder.AddAttribute(401, "class", "card saved");
        builder.OpenElement(402, "div");
        builder.OpenElement(403, "b");
        builder.AddContent(404, _lastNo);
        builder.CloseElement();
        builder.AddContent(405, " saved");
        builder.CloseElement();
        builder.OpenComponent<BillActions>(406);
        builder.AddComponentParameter(407, "BillId", billId);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
