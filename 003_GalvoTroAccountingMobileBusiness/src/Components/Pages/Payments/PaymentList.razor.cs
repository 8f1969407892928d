/*
 * Shows a paged, searchable list of payments from IPaymentHttpService, with tabs that filter the
 * already-loaded rows by direction. LoadAsync fetches one page of 20 rows and either replaces the
 * list (reset) or appends to it. Initialization, the refresh button, error retry and the debounced
 * search box all reset the list, while the InfiniteScroll component calls LoadMore to append. A
 * generation counter, bumped on every reset, lets a reply that arrives after a newer reset be
 * dropped. Rows stay as JsonElement values and are read through J and formatted through Fmt while
 * rendering.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Payments;

[Route("/payments")]
public class PaymentList : ComponentBase
{
    /// <summary>
    /// Renders the title, header, tab bar and search box, then exactly one body state chosen in
    /// order: loading, error, empty, or the list with infinite scroll, followed by the floating New
    /// button.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) { __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => { __builder2.AddContent(2, "Payments"); }
));
__builder.CloseComponent();
__builder.AddMarkupContent(3, "\r\n\r\n");
__builder.OpenElement(4, "div");
__builder.AddAttribute(5, "class", "page");
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.PageHeader>(6);
__builder.AddComponentParameter(7, "Title", "Payments");
// _total is the server's TotalCount for the current search, not for the selected tab, e.g. 42
// gives "42 total" even when the Paid tab shows fewer rows.
__builder.AddComponentParameter(8, "Subtitle", (string)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_total > 0 ? $"{_total} total" : "Receipts & vendor payments")));
__builder.AddComponentParameter(9, "BackHref", "/transactions");
__builder.AddAttribute(10, "Actions", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => { __builder2.OpenElement(11, "button");
__builder2.AddAttribute(12, "class", "icon-btn");
__builder2.AddAttribute(13, "aria-label", "Refresh");
// Refresh goes through a reset, so a page request still in flight has its result discarded by the
// generation check.
__builder2.AddAttribute(14, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => LoadAsync(true)));
__builder2.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(15);
__builder2.AddComponentParameter(16, "Name", "refresh");
__builder2.CloseComponent();
__builder2.CloseElement(); }
));
__builder.CloseComponent();
__builder.AddMarkupContent(17, "\r\n\r\n    ");
__builder.OpenElement(18, "div");
__builder.AddAttribute(19, "class", "seg mb");
__builder.OpenElement(20, "button");
__builder.AddAttribute(21, "class", _tab == "" ? "active" : "");
// Changing tab does not fetch; the re-render after the click recomputes Filtered from the rows
// already loaded.
__builder.AddAttribute(22, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SetTab("")));
__builder.AddContent(23, "All");
__builder.CloseElement();
__builder.AddMarkupContent(24, "\r\n        ");
__builder.OpenElement(25, "button");
__builder.AddAttribute(26, "class", _tab == "Inward" ? "active" : "");
__builder.AddAttribute(27, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SetTab("Inward")));
__builder.AddContent(28, "Received");
__builder.CloseElement();
__builder.AddMarkupContent(29, "\r\n        ");
__builder.OpenElement(30, "button");
__builder.AddAttribute(31, "class", _tab == "Outward" ? "active" : "");
__builder.AddAttribute(32, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SetTab("Outward")));
__builder.AddContent(33, "Paid");
__builder.CloseElement();
__builder.CloseElement();
__builder.AddMarkupContent(34, "\r\n\r\n    ");
__builder.OpenElement(35, "div");
__builder.AddAttribute(36, "class", "input-wrap mb");
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(37);
__builder.AddComponentParameter(38, "Name", "search");
__builder.CloseComponent();
__builder.AddMarkupContent(39, "\r\n        ");
__builder.OpenElement(40, "input");
__builder.AddAttribute(41, "class", "input");
__builder.AddAttribute(42, "placeholder", "Search payments…");
__builder.AddAttribute(43, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(_search));
// Each keystroke stores the text in _search and then runs OnSearch, which debounces before
// reloading.
__builder.AddAttribute(44, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter(callback: __value => { _search = __value; return Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.InvokeAsynchronousDelegate(callback: OnSearch); }, value: _search), existingValue: _search, culture: null));
__builder.SetUpdatesAttributeName("value");
__builder.CloseElement();
__builder.CloseElement();
// The spinner and error states appear only while nothing is loaded, so a later page that is
// loading or failing leaves the existing rows on screen.
if (_loading && _items.Count == 0)
{
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.States>(45);
__builder.AddComponentParameter(46, "Mode", "loading");
__builder.CloseComponent();
}
else if (_error != null && _items.Count == 0)
{
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.States>(47);
__builder.AddComponentParameter(48, "Mode", "error");
__builder.AddComponentParameter(49, "Message", (string)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_error)));
__builder.AddComponentParameter(50, "OnRetry", (Microsoft.AspNetCore.Components.EventCallback)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => LoadAsync(true)))));
__builder.CloseComponent();
}
else if (Filtered.Count == 0 && !_hasMore)
{
__builder.OpenElement(51, "div");
__builder.AddAttribute(52, "class", "card");
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.States>(53);
__builder.AddComponentParameter(54, "Title", "No payments");
__builder.AddComponentParameter(55, "Message", "Record a receipt or a vendor payment.");
__builder.AddComponentParameter(56, "IconName", "card");
__builder.AddAttribute(57, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => { __builder2.OpenElement(58, "a");
__builder2.AddAttribute(59, "class", "write btn btn-primary");
__builder2.AddAttribute(60, "href", "/payments/new?dir=Inward");
__builder2.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(61);
__builder2.AddComponentParameter(62, "Name", "plus");
__builder2.CloseComponent();
__builder2.AddContent(63, " Receive payment");
__builder2.CloseElement(); }
));
__builder.CloseComponent();
__builder.CloseElement();
}
else
{
__builder.OpenElement(64, "div");
__builder.AddAttribute(65, "class", "card list");
// Only the exact value "Inward" counts as received; anything else, including a missing direction,
// is shown as paid with the vendor name, warn colour and a minus sign.
foreach (var r in Filtered) {Boolean inward = J.Str(r, "paymentDirection") == "Inward";
String party = inward ? J.Str(r, "customerName") : J.Str(r, "vendorName");
__builder.OpenElement(66, "button");
__builder.AddAttribute(67, "class", "list-item");
// The id is read when the row is clicked, and the app navigates to that payment's detail page.
__builder.AddAttribute(68, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Nav.NavigateTo($"/payments/{J.Int(r, "id")}")));
__builder.OpenElement(69, "span");
__builder.AddAttribute(70, "class", "avatar " + (inward ? "ok" : "warn"));
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(71);
__builder.AddComponentParameter(72, "Name", (string)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(inward ? "trending-down" : "trending-up")));
__builder.CloseComponent();
__builder.CloseElement();
__builder.AddMarkupContent(73, "\r\n                    ");
__builder.OpenElement(74, "span");
__builder.AddAttribute(75, "class", "li-body");
__builder.OpenElement(76, "span");
__builder.AddAttribute(77, "class", "li-title");
__builder.AddAttribute(78, "style", "display:block");
__builder.AddContent(79, string.IsNullOrEmpty(party) ? "—" : party);
__builder.CloseElement();
__builder.AddMarkupContent(80, "\r\n                        ");
__builder.OpenElement(81, "span");
__builder.AddAttribute(82, "class", "li-sub");
__builder.AddAttribute(83, "style", "display:block");
__builder.AddContent(84, J.Str(r, "documentNo"));
__builder.AddMarkupContent(85, " · ");
__builder.AddContent(86, Fmt.Date(J.Date(r, "documentDate")));
__builder.CloseElement();
__builder.CloseElement();
__builder.AddMarkupContent(87, "\r\n                    ");
__builder.OpenElement(88, "span");
__builder.AddAttribute(89, "class", "li-trail");
__builder.OpenElement(90, "span");
__builder.AddAttribute(91, "class", "li-amount " + (inward ? "pos" : ""));
__builder.AddAttribute(92, "style", "display:block");
// The sign is written as its own character, separately from the formatted amount.
__builder.AddContent(93, inward ? "+" : "−");
__builder.AddContent(94, Fmt.Money(J.Dec(r, "amount"), true));
__builder.CloseElement();
__builder.AddMarkupContent(95, "\r\n                        ");
__builder.OpenElement(96, "span");
// The same J.First result supplies both the badge's CSS class and its text.
__builder.AddAttribute(97, "class", "badge " + Fmt.StatusClass(J.First(r, "postingStatus", "documentStatus")));
__builder.AddContent(98, J.First(r, "postingStatus", "documentStatus"));
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement(); }
__builder.CloseElement();
__builder.AddMarkupContent(99, "\r\n        ");
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.InfiniteScroll>(100);
__builder.AddComponentParameter(101, "HasMore", (bool)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_hasMore)));
__builder.AddComponentParameter(102, "Busy", (bool)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_loading)));
// With an error set, Auto is off, so the scroll component does not keep re-requesting a page that
// just failed.
__builder.AddComponentParameter(103, "Auto", (bool)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(_error == null)));
__builder.AddComponentParameter(104, "OnMore", (Microsoft.AspNetCore.Components.EventCallback)(Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LoadMore))));
__builder.CloseComponent();
}
__builder.OpenElement(105, "button");
__builder.AddAttribute(106, "class", "fab");
// Like the empty-state link, the New button always opens the form for an inward payment.
__builder.AddAttribute(107, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Nav.NavigateTo("/payments/new?dir=Inward")));
__builder.OpenComponent<GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(108);
__builder.AddComponentParameter(109, "Name", "plus");
__builder.CloseComponent();
__builder.AddContent(110, " New");
__builder.CloseElement();
__builder.CloseElement(); }
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IPaymentHttpService Payments { get; set; } = default!;

    /// <summary>
    /// Holds every page fetched since the last reset, in arrival order; only LoadAsync clears it.
    /// </summary>
    private readonly List<JsonElement> _items = [];
    private string? _search;
    private string? _error;
    private bool _loading, _hasMore;
    /// <summary>
    /// _page is 1-based and is the page last requested; _total is the last TotalCount received.
    /// </summary>
    private int _page = 1, _total;
    /// <summary>
    /// Incremented on each reset; a load compares its captured value against it after awaiting to
    /// tell whether its result is still wanted.
    /// </summary>
    private int _gen;
    private string _tab = "";          // "" = All
    /// <summary>
    /// Token for the pending search delay; each keystroke cancels the previous one.
    /// </summary>
    private CancellationTokenSource? _cts;

    /// <summary>
    /// With a tab set, every access builds a new list, and the render reads this property more than
    /// once.
    /// </summary>
    private List<JsonElement> Filtered => string.IsNullOrEmpty(_tab)
        ? _items
        : _items.Where(i => J.Str(i, "paymentDirection") == _tab).ToList();

    /// <summary>
    /// The first page loads when the component initializes.
    /// </summary>
    protected override Task OnInitializedAsync() => LoadAsync(true);

    private void SetTab(string t) { _tab = t; }

    private async Task OnSearch()
    {
        // Typing "ab" quickly: "a" starts a 350 ms wait, "b" cancels it before it ends, so only
        // one reload runs, with "ab".
        _cts?.Cancel(); _cts = new();
        // A cancelled wait ends silently because a newer keystroke owns the reload.
        try { await Task.Delay(350, _cts.Token); } catch (TaskCanceledException) { return; }
        await LoadAsync(true);
    }

    private async Task LoadMore()
    {
        // Stops a second scroll trigger from requesting the next page while one is still loading.
        if (_loading) return;
        _page++;
        // If a reset happens during the await, the reset has already set _page to 1, so the
        // captured generation stops the rollback below from changing it.
        var gen = _gen;
        await LoadAsync(false);
        // On failure the page number is rolled back, e.g. 2 goes to 3, fails, and returns to 2, so
        // the next LoadMore retries page 3.
        if (_error != null && gen == _gen) _page--;
    }

    private async Task LoadAsync(bool reset)
    {
        // A reset starts again from page 1 with an empty list and a new generation, which makes
        // any older in-flight request stale.
        if (reset) { _page = 1; _items.Clear(); _gen++; }
        var gen = _gen;
        // Rendering before the await shows the loading state while the request is pending.
        _loading = true; _error = null; StateHasChanged();
        // A blank search is sent as null and other text is trimmed; the page size is 20.
        var r = await Payments.GetPaymentsAsync(string.IsNullOrWhiteSpace(_search) ? null : _search.Trim(), _page, 20);
        // A stale reply returns without touching _loading or _error, because the newer load that
        // replaced it manages them.
        if (gen != _gen) return;
        _loading = false;
        // On failure the rows already loaded stay, and _hasMore keeps its previous value.
        if (!r.Success)
        {
            _error = string.IsNullOrWhiteSpace(r.Message) ? "Could not load payments." : r.Message;
            return;
        }
        // Rows from the new page are added after the existing ones, and _hasMore follows the
        // server's HasNext flag.
        _items.AddRange(J.ToEls(r.Data));
        _total = r.TotalCount;
        _hasMore = r.HasNext;
    }
}
