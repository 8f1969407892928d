/*
 * Lists goods receipts or sales dispatches, chosen by the route's Kind, with a debounced search
 * and page-by-page loading, and offers a sheet that creates a new receipt or dispatch from an
 * existing order. OnParametersSetAsync, OnSearch and LoadMore all go through LoadAsync, which uses
 * _loadVersion to drop responses that a later reset has made stale. The sheet has two steps:
 * OpenNewAsync clears the form and FindOrdersAsync fills the order picker. Picking an order sets
 * _order, which switches the sheet to the form. CreateAsync then reads the full order, asks for
 * the next document number, posts the create request and navigates to the new document.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Purchase;
using GalvoTro.Accounting.Model.DTOs.Sales;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Logistics;

/// <summary>
/// Goods received (/logistics/receipt) and goods sent (/logistics/dispatch): a list
/// that creates a receipt or a dispatch against an existing order. The screen works
/// from the order; nobody types a document number or quantities out.
/// </summary>
[Route("/logistics/{Kind}")]
public class LogisticsList : ComponentBase
{
    /// <summary>
    /// Route-bound, and only an exact "receipt" match, ignoring case, selects receipts through
    /// IsReceipt; any other value, such as "Dispatch" or "foo", gives the dispatch screen.
    /// </summary>
    [Parameter] public string Kind { get; set; } = "dispatch";

    /// <summary>
    /// Access is checked against "purchases" for receipts and "sales" for dispatches to decide
    /// whether the create button is rendered.
    /// </summary>
    [Inject] private AccessService Access { get; set; } = null!;
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IPurchaseHttpService Purchase { get; set; } = null!;
    [Inject] private ISalesHttpService Sales { get; set; } = null!;

    private bool IsReceipt => Kind.Equals("receipt", StringComparison.OrdinalIgnoreCase);
    private string Title => IsReceipt ? "Goods receipts" : "Dispatches";

    /// <summary>
    /// Rows from every page loaded so far; each new page is appended, and a reset clears the list.
    /// </summary>
    private readonly List<JsonElement> _items = new();

    /// <summary>
    /// 1-based page number sent on the next request; LoadMore raises it and rolls it back if that
    /// load fails.
    /// </summary>
    private int _page = 1;
    /// <summary>
    /// Last Kind that was loaded, so OnParametersSetAsync reloads only when the route actually
    /// switches kind.
    /// </summary>
    private string? _loadedKind;
    private bool _loading;
    private bool _hasMore;
    private string? _error;
    private string? _search;
    /// <summary>
    /// Debounce token for the list search; each keystroke cancels the previous one.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Raised on every reset; a load whose captured value no longer matches was overtaken and
    /// discards its result.
    /// </summary>
    private int _loadVersion;

    /// <summary>
    /// Picked order: null keeps the sheet on the order picker, and a value shows the save form.
    /// </summary>
    private JsonElement? _order;
    /// <summary>
    /// Orders offered in the picker, with cancelled ones filtered out by FindOrdersAsync.
    /// </summary>
    private List<JsonElement> _orders = new();
    private string? _orderSearch;
    /// <summary>
    /// Whether the create sheet is open; the Sheet writes it back through OpenChanged.
    /// </summary>
    private bool _new;
    private bool _finding;
    /// <summary>
    /// Set for the whole of CreateAsync; it disables both sheet buttons and makes a second click
    /// return at once.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Transport details, filled in only on the dispatch form and trimmed when saved; OpenNewAsync
    /// clears them, along with _notes.
    /// </summary>
    private string? _vehicle;
    private string? _transporter;
    private string? _lr;
    private string? _notes;

    /// <summary>
    /// Builds the markup by hand. Each sequence number is a fixed literal tied to its place in the
    /// code, so Blazor's diff can match elements between renders; keep them constant and increasing
    /// when editing. The Sheet is built after the page div closes, so it sits outside the list
    /// column.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page");

        builder.OpenComponent<PageHeader>(5);
        builder.AddComponentParameter(6, "Title", Title);
        builder.AddComponentParameter(7, "Subtitle", IsReceipt ? "Goods received from vendors" : "Goods sent to customers");
        builder.AddComponentParameter(8, "BackHref", IsReceipt ? "/purchases" : "/sales");
        builder.CloseComponent();

        // The create button is only rendered for users allowed to create in the matching area.
        if (Access.CanCreate(IsReceipt ? "purchases" : "sales"))
        {
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-primary btn-block mb");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenNewAsync));
            builder.OpenComponent<Icon>(12);
            builder.AddComponentParameter(13, "Name", "plus");
            builder.CloseComponent();
            builder.AddContent(14, " ");
            builder.AddContent(15, IsReceipt ? "Receive against a purchase order" : "Dispatch a sales order");
            builder.CloseElement();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "input-wrap mb");
        builder.OpenComponent<Icon>(18);
        builder.AddComponentParameter(19, "Name", "search");
        builder.CloseComponent();
        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "class", "input");
        builder.AddAttribute(22, "placeholder", "Search by number or party…");
        builder.AddAttribute(23, "value", _search);
        // Each keystroke stores the text and then awaits OnSearch, which waits out the debounce
        // before reloading.
        builder.AddAttribute(24, "oninput", EventCallback.Factory.CreateBinder(this, async (string? value) =>
        {
            _search = value;
            await OnSearch();
        }, _search));
        // Tells the renderer that this handler updates the value attribute, so the diff keeps the
        // input and _search in step.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // The placeholder states apply only while no rows are shown. Once rows exist, a later page
        // that is loading or has failed leaves the list visible and only changes the
        // InfiniteScroll parameters.
        if (_loading && _items.Count == 0)
        {
            builder.OpenComponent<States>(25);
            builder.AddComponentParameter(26, "Mode", "loading");
            builder.CloseComponent();
        }
        else if (_error is not null && _items.Count == 0)
        {
            builder.OpenComponent<States>(27);
            builder.AddComponentParameter(28, "Mode", "error");
            builder.AddComponentParameter(29, "Message", _error);
            // Retry starts over from page 1 instead of repeating the failed page.
            builder.AddComponentParameter(30, "OnRetry", EventCallback.Factory.Create(this, () => LoadAsync(reset: true)));
            builder.CloseComponent();
        }
        else if (_items.Count == 0)
        {
            builder.OpenComponent<States>(31);
            builder.AddComponentParameter(32, "Title", "No " + Title.ToLowerInvariant());
            builder.AddComponentParameter(33, "IconName", "truck");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "card list");
            foreach (var item in _items)
            {
                builder.OpenElement(36, "button");
                builder.AddAttribute(37, "class", "list-item");
                // Opens the detail route for the row; for example, Kind "receipt" and id 42 go to
                // /logistics/receipt/42.
                builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Nav.NavigateTo($"/logistics/{Kind}/{J.Int(item, "id")}")));

                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "class", "avatar");
                builder.OpenComponent<Icon>(41);
                builder.AddComponentParameter(42, "Name", "truck");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", "li-body");
                builder.OpenElement(45, "span");
                builder.AddAttribute(46, "class", "li-title");
                builder.AddAttribute(47, "style", "display:block");
                // Both kinds share this row markup, so the customer and vendor keys are passed
                // together, as are the two status keys further down.
                builder.AddContent(48, J.First(item, new[] { "customerName", "vendorName" }));
                builder.CloseElement();
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "li-sub");
                builder.AddAttribute(51, "style", "display:block");
                builder.AddContent(52, J.Str(item, "documentNo"));
                builder.AddMarkupContent(53, " · ");
                builder.AddContent(54, Fmt.Date(J.Date(item, "documentDate")));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(55, "span");
                builder.AddAttribute(56, "class", "badge");
                builder.AddContent(57, J.First(item, new[] { "dispatchStatus", "receiptStatus" }));
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<InfiniteScroll>(58);
            builder.AddComponentParameter(59, "HasMore", _hasMore);
            builder.AddComponentParameter(60, "Busy", _loading);
            // Auto is passed as false whenever the last load left an error.
            builder.AddComponentParameter(61, "Auto", _error is null);
            builder.AddComponentParameter(62, "OnMore", EventCallback.Factory.Create(this, LoadMore));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.OpenComponent<Sheet>(63);
        // While an order is picked, the title shows its document number; otherwise it asks the
        // user to pick one.
        builder.AddComponentParameter(64, "Title", _order is { } picked ? J.Str(picked, "documentNo", "Order") : "Pick the order");
        builder.AddComponentParameter(65, "Open", _new);
        builder.AddComponentParameter(66, "OpenChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _new = value));
        builder.AddAttribute(67, "ChildContent", (RenderFragment)(sheet =>
        {
            // First step: a search box and the candidate orders. The return ends the fragment, so
            // the form below is only built once an order is picked.
            if (_order is null)
            {
                sheet.OpenElement(68, "div");
                sheet.AddAttribute(69, "class", "input-wrap mb");
                sheet.OpenComponent<Icon>(70);
                sheet.AddComponentParameter(71, "Name", "search");
                sheet.CloseComponent();
                sheet.OpenElement(72, "input");
                sheet.AddAttribute(73, "class", "input");
                sheet.AddAttribute(74, "placeholder", "Order number or party…");
                sheet.AddAttribute(75, "value", _orderSearch);
                // Every keystroke starts a lookup; FindOrdersAsync ignores any answer whose term
                // no longer matches the box.
                sheet.AddAttribute(76, "oninput", EventCallback.Factory.CreateBinder(this, async (string? value) =>
                {
                    _orderSearch = value;
                    await FindOrdersAsync();
                }, _orderSearch));
                sheet.SetUpdatesAttributeName("value");
                sheet.CloseElement();
                sheet.CloseElement();

                // The message reads "Searching…" while a lookup is running and "No orders found."
                // once an empty result has arrived.
                if (_orders.Count == 0)
                {
                    sheet.OpenElement(77, "p");
                    sheet.AddAttribute(78, "class", "muted");
                    sheet.AddContent(79, _finding ? "Searching…" : "No orders found.");
                    sheet.CloseElement();
                }

                sheet.OpenElement(80, "div");
                sheet.AddAttribute(81, "class", "card list");
                foreach (var o in _orders)
                {
                    sheet.OpenElement(82, "button");
                    sheet.AddAttribute(83, "class", "list-item");
                    // Storing the order re-renders the sheet straight into the form step.
                    sheet.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _order = o));

                    sheet.OpenElement(85, "span");
                    sheet.AddAttribute(86, "class", "li-body");
                    sheet.OpenElement(87, "span");
                    sheet.AddAttribute(88, "class", "li-title");
                    sheet.AddAttribute(89, "style", "display:block");
                    sheet.AddContent(90, J.First(o, new[] { "customerName", "vendorName" }));
                    sheet.CloseElement();
                    sheet.OpenElement(91, "span");
                    sheet.AddAttribute(92, "class", "li-sub");
                    sheet.AddAttribute(93, "style", "display:block");
                    sheet.AddContent(94, J.Str(o, "documentNo"));
                    sheet.AddMarkupContent(95, " · ");
                    sheet.AddContent(96, Fmt.Date(J.Date(o, "documentDate")));
                    sheet.CloseElement();
                    sheet.CloseElement();

                    sheet.OpenElement(97, "span");
                    sheet.AddAttribute(98, "class", "li-amount");
                    sheet.AddContent(99, Fmt.Money(J.Dec(o, "grandTotal"), true));
                    sheet.CloseElement();

                    sheet.CloseElement();
                }
                sheet.CloseElement();
                return;
            }

            // Only dispatches ask for vehicle, transporter and LR number; receipts show a note
            // instead.
            if (!IsReceipt)
            {
                sheet.OpenElement(100, "div");
                sheet.AddAttribute(101, "class", "field");
                sheet.AddMarkupContent(102, "<label>Vehicle number</label>");
                sheet.OpenElement(103, "input");
                sheet.AddAttribute(104, "class", "input");
                sheet.AddAttribute(105, "maxlength", "20");
                sheet.AddAttribute(106, "autocapitalize", "characters");
                sheet.AddAttribute(107, "value", _vehicle);
                // Bound on change rather than on input, so the field is stored when the user
                // commits it, not on every keystroke.
                sheet.AddAttribute(108, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _vehicle = value, _vehicle));
                sheet.SetUpdatesAttributeName("value");
                sheet.CloseElement();
                sheet.CloseElement();

                sheet.OpenElement(109, "div");
                sheet.AddAttribute(110, "class", "field");
                sheet.AddMarkupContent(111, "<label>Transporter</label>");
                sheet.OpenElement(112, "input");
                sheet.AddAttribute(113, "class", "input");
                sheet.AddAttribute(114, "maxlength", "200");
                sheet.AddAttribute(115, "value", _transporter);
                sheet.AddAttribute(116, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _transporter = value, _transporter));
                sheet.SetUpdatesAttributeName("value");
                sheet.CloseElement();
                sheet.CloseElement();

                sheet.OpenElement(117, "div");
                sheet.AddAttribute(118, "class", "field");
                sheet.AddMarkupContent(119, "<label>LR number</label>");
                sheet.OpenElement(120, "input");
                sheet.AddAttribute(121, "class", "input");
                sheet.AddAttribute(122, "maxlength", "50");
                sheet.AddAttribute(123, "value", _lr);
                sheet.AddAttribute(124, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _lr = value, _lr));
                sheet.SetUpdatesAttributeName("value");
                sheet.CloseElement();
                sheet.CloseElement();
            }
            else
            {
                sheet.AddMarkupContent(125, "<p class=\"muted small mb\">The quantities still to come on this order are filled in for you.</p>");
            }

            sheet.OpenElement(126, "div");
            sheet.AddAttribute(127, "class", "field");
            sheet.AddMarkupContent(128, "<label>Notes</label>");
            sheet.OpenElement(129, "textarea");
            sheet.AddAttribute(130, "class", "input");
            sheet.AddAttribute(131, "rows", "2");
            sheet.AddAttribute(132, "maxlength", "2000");
            sheet.AddAttribute(133, "value", _notes);
            sheet.AddAttribute(134, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => _notes = value, _notes));
            sheet.SetUpdatesAttributeName("value");
            sheet.CloseElement();
            sheet.CloseElement();

            sheet.OpenElement(135, "div");
            sheet.AddAttribute(136, "class", "btn-row");
            sheet.OpenElement(137, "button");
            sheet.AddAttribute(138, "class", "btn");
            sheet.AddAttribute(139, "disabled", _saving);
            // Back only clears _order. _orders is kept, so the previous search results show again.
            sheet.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _order = null));
            sheet.AddContent(141, "Back");
            sheet.CloseElement();
            sheet.OpenElement(142, "button");
            sheet.AddAttribute(143, "class", "btn btn-primary");
            sheet.AddAttribute(144, "disabled", _saving);
            // Both buttons are disabled while _saving is set; CreateAsync also checks _saving
            // itself.
            sheet.AddAttribute(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
            sheet.AddContent(146, _saving ? "Saving…" : IsReceipt ? "Save receipt" : "Save dispatch");
            sheet.CloseElement();
            sheet.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The same instance is reused when navigation switches between /logistics/receipt and
    /// /logistics/dispatch, and only a changed Kind clears the search, closes the sheet and reloads
    /// from page 1. The comparison is exact, so "Receipt" after "receipt" still counts as a change.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_loadedKind == Kind)
            return;

        _loadedKind = Kind;
        _search = null;
        _new = false;
        await LoadAsync(reset: true);
    }

    /// <summary>
    /// Debounces the list search. Each call cancels the previous delay, and the load runs only
    /// after 350 ms without a further keystroke. For example, keys at 0, 100 and 200 ms cancel the
    /// first two waits and load once, at about 550 ms. A cancelled Task.Delay throws
    /// TaskCanceledException, which ends that call quietly.
    /// </summary>
    private async Task OnSearch()
    {
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        try { await Task.Delay(350, _cts.Token); }
        catch (TaskCanceledException) { return; }
        await LoadAsync(reset: true);
    }

    /// <summary>
    /// Ignored while a load is running. The page is raised before loading and lowered again on
    /// error, so the next try asks for the same page: a failure on page 3 leaves _page at 2, and
    /// the next call asks for 3 again.
    /// </summary>
    private async Task LoadMore()
    {
        if (_loading)
            return;

        _page++;
        await LoadAsync(reset: false);
        if (_error is not null)
            _page--;
    }

    /// <summary>
    /// A reset starts from page 1 with an empty list and a new version. The version captured before
    /// the request lets a response that arrives after a newer reset be dropped. In that case
    /// _loading is left to the newer load, which has already set it.
    /// </summary>
    private async Task LoadAsync(bool reset)
    {
        if (reset)
        {
            _page = 1;
            _items.Clear();
            _loadVersion++;
        }
        var version = _loadVersion;

        _loading = true;
        _error = null;
        // Renders at once, so the spinner or Busy state shows while the request is out.
        StateHasChanged();

        // A blank search is sent as null; any other search is sent trimmed, in pages of 20.
        var term = string.IsNullOrWhiteSpace(_search) ? null : _search.Trim();
        var page = IsReceipt
            ? J.Page<PurchaseReceiptResponse>(await Purchase.GetReceiptsAsync(term, _page, 20))
            : J.Page<SalesDispatchResponse>(await Sales.GetDispatchesAsync(term, _page, 20));

        // A reset started while this request was out makes its result stale.
        if (version != _loadVersion)
            return;

        _loading = false;

        if (!page.Success)
        {
            // Falls back to a generic message when the response carries no text.
            _error = string.IsNullOrWhiteSpace(page.Message) ? "Could not load data." : page.Message;
            return;
        }

        _items.AddRange(page.Items);
        // More pages remain while the returned page is below the total; page 2 of 3 gives true,
        // and 3 of 3 gives false.
        _hasMore = page.Page < page.TotalPages;
    }

    /// <summary>
    /// Clears the picked order, the order search and every form field, so nothing from an earlier
    /// entry carries over, then opens the sheet and loads orders with no search term.
    /// </summary>
    private async Task OpenNewAsync()
    {
        _order = null;
        _orderSearch = _vehicle = _transporter = _lr = _notes = null;
        _orders = new();
        _new = true;
        await FindOrdersAsync();
    }

    /// <summary>
    /// Loads only the first 20 matching orders. It drops the answer if the search box changed while
    /// the request was out, and then _finding stays set for the newer lookup. Cancellation is found
    /// by joining the three status fields with spaces and searching for "cancel" in any case, so
    /// both "Cancelled" and "CANCELED" are left out.
    /// </summary>
    private async Task FindOrdersAsync()
    {
        _finding = true;
        var term = string.IsNullOrWhiteSpace(_orderSearch) ? null : _orderSearch.Trim();

        var page = IsReceipt
            ? J.Page<PurchaseOrderResponse>(await Purchase.GetOrdersAsync(term, 1, 20))
            : J.Page<SalesOrderResponse>(await Sales.GetSalesOrdersAsync(term, 1, 20));

        // For example, a lookup sent for "SO" that returns after the box reads "SO-1" is
        // discarded.
        if (term != (string.IsNullOrWhiteSpace(_orderSearch) ? null : _orderSearch.Trim()))
            return;

        _finding = false;

        if (!page.Success)
        {
            // A failed lookup keeps the previous _orders and reports the failure through a toast.
            Toasts.Error("Could not load orders.");
            return;
        }

        // An order that is cancelled cannot take more goods, so it is not offered.
        _orders = page.Items
            .Where(o => !string.Join(' ', J.Str(o, "documentStatus"), J.Str(o, "workflowStatus"), J.Str(o, "status"))
                .Contains("cancel", StringComparison.OrdinalIgnoreCase))
            .ToList();
    }

    /// <summary>
    /// Returns at once if a save is already running, no order is picked, or the picked order has no
    /// id. Otherwise it goes in order: full order, party check, next number, create request, then
    /// it closes the sheet and navigates. The finally clears _saving on every exit, including each
    /// early return.
    /// </summary>
    private async Task CreateAsync()
    {
        if (_saving || _order is not { } order || J.Int(order, "id") is not { } orderId)
            return;

        _saving = true;
        try
        {
            // Work from the full order, so the new document carries its lines on
            // without anyone typing a quantity out.
            var full = IsReceipt
                ? J.One<PurchaseOrderResponse>(await Purchase.GetOrderAsync(orderId))
                : J.One<SalesOrderResponse>(await Sales.GetSalesOrderAsync(orderId));

            // The party is the vendor for receipts and the customer for dispatches, and it must be
            // a positive id.
            if (!full.Success || J.Int(full.Data, IsReceipt ? "vendorId" : "customerId") is not { } partyId || partyId <= 0)
            {
                Toasts.Error("Could not read that order.");
                return;
            }

            // A number is requested only after the order has passed its checks, using the "GRN"
            // series for receipts and "DS" for dispatches.
            var numbered = IsReceipt
                ? await Purchase.GetNextDocumentNoAsync("GRN")
                : await Sales.GetNextDocumentNoAsync("DS");

            // An empty number stops the save before anything is created.
            if (!numbered.Success || string.IsNullOrWhiteSpace(numbered.Data))
            {
                Toasts.Error("Could not get the next document number.");
                return;
            }

            // The document is dated with the device's local date.
            var date = DateOnly.FromDateTime(DateTime.Today);
            // The warehouse is taken from the order and passed on as read, even when it is absent.
            var warehouseId = J.Int(full.Data, "warehouseId");

            var created = IsReceipt
                ? J.One<PurchaseReceiptResponse>(await Purchase.CreateReceiptAsync(new CreatePurchaseReceiptRequest
                {
                    DocumentNo = numbered.Data!, DocumentDate = date,
                    PurchaseOrderId = orderId, VendorId = partyId,
                    WarehouseId = warehouseId, ReceiptStatus = "Pending",
                    Notes = _notes?.Trim(), IsActive = true
                }))
                : J.One<SalesDispatchResponse>(await Sales.CreateDispatchAsync(new CreateSalesDispatchRequest
                {
                    DocumentNo = numbered.Data!, DocumentDate = date,
                    SalesOrderId = orderId, CustomerId = partyId,
                    WarehouseId = warehouseId, DispatchStatus = "Pending",
                    VehicleNo = _vehicle?.Trim(), TransporterName = _transporter?.Trim(),
                    Lrnumber = _lr?.Trim(), Notes = _notes?.Trim(), IsActive = true
                }));

            // The new id is needed to open the created document, so a success without one is
            // treated as a failure.
            if (!created.Success || J.Int(created.Data, "id") is not { } newId)
            {
                Toasts.Error(J.Error(created, "Could not save."));
                return;
            }

            // Closes the sheet before leaving, then opens the new document's detail page under the
            // same Kind.
            _new = false;
            Toasts.Success(IsReceipt ? "Receipt saved" : "Dispatch saved");
            Nav.NavigateTo($"/logistics/{Kind}/{newId}");
        }
        finally
        {
            // Runs on every exit, so the buttons are enabled again even after an early return or a
            // thrown exception.
            _saving = false;
        }
    }
}
