/*
 * A Blazor page at /vouchers shows a searchable, paged list of vouchers from IVoucherHttpService,
 * with links to create contra or journal vouchers. Initialization, retry and each debounced search
 * edit call LoadAsync with reset, which clears the rows, restarts at page 1 and bumps a generation
 * counter; the InfiniteScroll component calls LoadMore to append the next page of 20. LoadAsync
 * drops any response whose captured generation is no longer current, and LoadMore uses the same
 * counter to decide whether to undo its page increment after a failure. The render tree picks a
 * loading, error, empty or list view from _loading, _error and the row count.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Vouchers;

[Route("/vouchers")]
public class VoucherList : ComponentBase
{
    /// <summary>
    /// Rows from every fetched page, in fetch order; cleared only by a reset load.
    /// </summary>
    private readonly List<System.Text.Json.JsonElement> _items = [];
    private string? _search;
    private string? _error;
    private bool _loading;
    private bool _hasMore;
    /// <summary>
    /// One-based page number sent to the service; LoadMore raises it before fetching and lowers it
    /// again when that same-generation fetch fails.
    /// </summary>
    private int _page = 1;
    private int _total;
    /// <summary>
    /// Holds the pending search delay, so a newer keystroke can cancel the older one.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Raised on every reset; each load keeps a copy and compares it after awaiting to tell whether
    /// a newer reset has replaced it.
    /// </summary>
    private int _gen;

    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IVoucherHttpService Vouchers { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenComponent<PageTitle>(0);
        b.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, "Vouchers")));
        b.CloseComponent();
        b.AddMarkupContent(3, "\r\n\r\n");

        b.OpenElement(4, "div");
        b.AddAttribute(5, "class", "page");

        b.OpenComponent<PageHeader>(6);
        b.AddComponentParameter(7, "Title", "Vouchers");
        b.AddComponentParameter(8, "Subtitle", _total > 0 ? $"{_total} total" : "Journal and contra entries");
        b.AddComponentParameter(9, "BackHref", "/transactions");
        b.CloseComponent();
        b.AddMarkupContent(10, "\r\n\r\n    ");

        b.OpenElement(11, "div");
        b.AddAttribute(12, "class", "btn-row mb");
        b.OpenElement(13, "a");
        b.AddAttribute(14, "class", "write btn btn-primary");
        b.AddAttribute(15, "href", "/vouchers/new/contra");
        b.OpenComponent<Icon>(16);
        b.AddComponentParameter(17, "Name", "repeat");
        b.CloseComponent();
        b.AddContent(18, " Cash / bank transfer");
        b.CloseElement();
        b.AddMarkupContent(19, "\r\n        ");
        b.OpenElement(20, "a");
        b.AddAttribute(21, "class", "write btn");
        b.AddAttribute(22, "href", "/vouchers/new/journal");
        b.OpenComponent<Icon>(23);
        b.AddComponentParameter(24, "Name", "plus");
        b.CloseComponent();
        b.AddContent(25, " Journal");
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(26, "\r\n\r\n    ");

        b.OpenElement(27, "div");
        b.AddAttribute(28, "class", "input-wrap mb");
        b.OpenComponent<Icon>(29);
        b.AddComponentParameter(30, "Name", "search");
        b.CloseComponent();
        b.AddMarkupContent(31, "\r\n        ");
        b.OpenElement(32, "input");
        b.AddAttribute(33, "class", "input");
        b.AddAttribute(34, "placeholder", "Search vouchers…");
        b.AddAttribute(35, "value", BindConverter.FormatValue(_search));
        // Each input event stores the text and starts a debounced search; SetUpdatesAttributeName
        // ties the bound value to the input's value attribute.
        b.AddAttribute(36, "oninput", EventCallback.Factory.CreateBinder(this, async value =>
        {
            _search = value;
            await OnSearch();
        }, _search));
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();

        // The full-page states apply only while no rows are loaded; once rows exist, a running or
        // failed page load leaves the list shown.
        if (_loading && _items.Count == 0)
        {
            b.OpenComponent<States>(37);
            b.AddComponentParameter(38, "Mode", "loading");
            b.CloseComponent();
        }
        else if (_error != null && _items.Count == 0)
        {
            b.OpenComponent<States>(39);
            b.AddComponentParameter(40, "Mode", "error");
            b.AddComponentParameter(41, "Message", _error);
            // Retry reloads from page 1 instead of resuming the failed page.
            b.AddComponentParameter(42, "OnRetry", EventCallback.Factory.Create(this, () => LoadAsync(reset: true)));
            b.CloseComponent();
        }
        else if (_items.Count == 0)
        {
            b.OpenComponent<States>(43);
            b.AddComponentParameter(44, "Title", "No vouchers");
            b.AddComponentParameter(45, "IconName", "book");
            b.CloseComponent();
        }
        else
        {
            b.OpenElement(46, "div");
            b.AddAttribute(47, "class", "card list");
            foreach (var v in _items)
            {
                b.OpenElement(48, "button");
                b.AddAttribute(49, "class", "list-item");
                b.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Nav.NavigateTo($"/vouchers/{J.Int(v, "id")}")));
                b.OpenElement(51, "span");
                b.AddAttribute(52, "class", "avatar");
                b.OpenComponent<Icon>(53);
                b.AddComponentParameter(54, "Name", "book");
                b.CloseComponent();
                b.CloseElement();
                b.AddMarkupContent(55, "\r\n                    ");
                b.OpenElement(56, "span");
                b.AddAttribute(57, "class", "li-body");
                b.OpenElement(58, "span");
                b.AddAttribute(59, "class", "li-title");
                b.AddAttribute(60, "style", "display:block");
                b.AddContent(61, J.Str(v, "voucherNo", "-"));
                b.CloseElement();
                b.AddMarkupContent(62, "\r\n                        ");
                b.OpenElement(63, "span");
                b.AddAttribute(64, "class", "li-sub");
                b.AddAttribute(65, "style", "display:block");
                b.AddContent(66, Fmt.Date(J.Date(v, "voucherDate")));
                b.AddMarkupContent(67, " · ");
                b.AddContent(68, J.First(v, new[] { "voucherTypeName", "typeName", "narration" }));
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(69, "\r\n                    ");
                b.OpenElement(70, "span");
                b.AddAttribute(71, "class", "li-amount");
                b.AddContent(72, Fmt.Money(J.Dec(v, "totalDebit"), true));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(73, "\r\n        ");
            b.OpenComponent<InfiniteScroll>(74);
            b.AddComponentParameter(75, "HasMore", _hasMore);
            b.AddComponentParameter(76, "Busy", _loading);
            // Auto is passed as false whenever an error is set.
            b.AddComponentParameter(77, "Auto", _error == null);
            b.AddComponentParameter(78, "OnMore", EventCallback.Factory.Create(this, LoadMore));
            b.CloseComponent();
        }
        b.CloseElement();
    }

    protected override Task OnInitializedAsync() => LoadAsync(reset: true);

    private async Task OnSearch()
    {
        // Cancelling the earlier delay ends that earlier OnSearch, so typing "a" then "ab" within
        // 350 ms loads only for "ab".
        _cts?.Cancel(); _cts = new();
        try { await Task.Delay(350, _cts.Token); } catch (TaskCanceledException) { return; }
        await LoadAsync(reset: true);
    }

    private async Task LoadMore()
    {
        // Stops a second page request while one is running, which would otherwise increment _page
        // twice.
        if (_loading) return;
        // Captured so the rollback below is skipped if a reset happened during the fetch.
        var gen = _gen;
        _page++; await LoadAsync(reset: false);
        if (_error != null && gen == _gen) _page--; // roll back so a retry refetches the page that failed
    }

    private async Task LoadAsync(bool reset)
    {
        // Raising the generation here invalidates any fetch still in flight.
        if (reset) { _page = 1; _items.Clear(); _gen++; }
        var gen = _gen;
        // Renders once before the await so the loading state appears while the request runs.
        _loading = true; _error = null; StateHasChanged();

        // A blank or whitespace-only search is sent as null, any other is trimmed; pages hold 20
        // items.
        var r = await Vouchers.GetVouchersAsync(
            string.IsNullOrWhiteSpace(_search) ? null : _search.Trim(), _page, 20);
        // A response from a request superseded by a newer reset is dropped.
        if (gen != _gen) return;
        // Only the current generation clears the flag, so a stale response cannot end a newer
        // load's loading state.
        _loading = false;

        if (!r.Success)
        {
            // Falls back to a fixed message when the service gives none.
            _error = string.IsNullOrWhiteSpace(r.Message) ? "Could not load vouchers." : r.Message;
            return;
        }
        // Appended rather than replaced, so pages accumulate until the next reset.
        _items.AddRange(J.ToEls(r.Data));
        _total   = r.TotalCount;
        // Passed to InfiniteScroll as HasMore.
        _hasMore = r.HasNext;
    }
}
