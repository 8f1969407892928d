/*
 * Renders a paged, searchable list of one document type, chosen by the route key through
 * DocRegistry, with the render tree built by hand. OnParametersSetAsync resolves the definition
 * when the key changes, clears search and filter, and starts the first load. LoadAsync asks the
 * definition's List delegate for pages of 20 and appends the returned JsonElement items. A
 * sequence counter drops any response that a newer load has replaced. Typing is debounced by
 * OnSearch before a reload from page one, the scroll component calls LoadMore for later pages, and
 * status chips filter only the loaded items through Matches, with rows grouped by the month of
 * documentDate.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Docs
{
    /// <summary>The shared collection viewer behind /doc/{Key}.</summary>
    [Route("/doc/{Key}")]
    public class DocList : ComponentBase
    {
        [Inject] private NavigationManager Nav { get; set; } = default!;
        [Inject] private DocRegistry Docs { get; set; } = default!;
        [Parameter] public string Key { get; set; } = "";

        /// <summary>
        /// Holds every page loaded so far; only a reset load clears it, and later pages are
        /// appended.
        /// </summary>
        private readonly List<JsonElement> _items    = new();
        /// <summary>
        /// Stays null when the registry has no entry for Key, and the render then shows only the
        /// not-found state.
        /// </summary>
        private DocDef? _def;
        private string? _search;
        private string  _filter = "All";
        private string? _error;
        private bool    _loading;
        private bool    _hasMore;
        private int     _page = 1;
        private int     _total;
        /// <summary>
        /// The key the current state was built for, so a repeated parameter set with the same Key
        /// does not reload.
        /// </summary>
        private string? _loadedKey;
        /// <summary>
        /// Cancels the pending debounce delay when another keystroke arrives.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Raised by each load; a load applies its response only if its captured value is still the
        /// latest.
        /// </summary>
        private int _loadSeq;

        /// <summary>
        /// Invoice kinds get payment chips and all other kinds get workflow chips; each label must
        /// match a case in Matches exactly, or it falls to the default and matches everything.
        /// </summary>
        private string[] Filters => _def?.Kind == DocKind.Invoice
            ? new[] { "All", "To be paid", "Paid", "Draft", "Cancelled" }
            : new[] { "All", "Draft", "Confirmed", "Cancelled" };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, _def?.Plural ?? "Documents")));
            builder.CloseComponent();

            // For an unknown key, only a header and state are drawn and the method returns, so the
            // code below that dereferences _def never runs with null.
            if (_def == null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "page");
                builder.OpenComponent<PageHeader>(5);
                builder.AddComponentParameter(6, "Title", "Not found");
                builder.CloseComponent();
                builder.OpenComponent<States>(7);
                builder.AddComponentParameter(8, "Title", "Unknown screen");
                builder.AddComponentParameter(9, "IconName", "search");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "page");

            builder.OpenComponent<PageHeader>(12);
            builder.AddComponentParameter(13, "Title", _def.Plural);
            // A null subtitle is passed when the server total is zero, so no "0 total" line
            // appears.
            builder.AddComponentParameter(14, "Subtitle", _total > 0 ? $"{_total} total" : null);
            builder.AddComponentParameter(15, "BackHref", _def.IsSales ? "/sales" : "/purchases");
            builder.AddAttribute(16, "Actions", (RenderFragment)(actions =>
            {
                actions.OpenElement(17, "button");
                actions.AddAttribute(18, "class", "icon-btn");
                actions.AddAttribute(19, "aria-label", "Refresh");
                // Refresh reloads from page one and keeps the current search text.
                actions.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadAsync(true)));
                actions.OpenComponent<Icon>(21);
                actions.AddComponentParameter(22, "Name", "refresh");
                actions.CloseComponent();
                actions.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(23, "\n");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "input-wrap mb");
            builder.OpenComponent<Icon>(26);
            builder.AddComponentParameter(27, "Name", "search");
            builder.CloseComponent();
            builder.AddMarkupContent(28, "\n");
            builder.OpenElement(29, "input");
            builder.AddAttribute(30, "class", "input");
            builder.AddAttribute(31, "placeholder", "Search by number or party…");
            builder.AddAttribute(32, "value", BindConverter.FormatValue(_search));
            // Stores the typed text first so that OnSearch, and the load it starts, read the new
            // value.
            builder.AddAttribute(33, "oninput", EventCallback.Factory.CreateBinder(this, async value =>
            {
                _search = value;
                await OnSearch();
            }, _search));
            // Marks value as the attribute this input event updates, so the renderer keeps the DOM
            // value in step with _search.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "chips mb");
            foreach (var f in Filters)
            {
                builder.OpenElement(37, "button");
                builder.AddAttribute(38, "class", "chip " + (f == _filter ? "active" : ""));
                // A chip only changes _filter; the event re-renders the list through Matches on
                // the loaded items without any server request.
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _filter = f; }));
                builder.AddContent(40, f);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Full-page loading and error states appear only when nothing is loaded; once rows
            // exist, an error becomes a banner below them and a further load keeps the rows
            // visible.
            if (_loading && _items.Count == 0)
            {
                builder.OpenComponent<States>(41);
                builder.AddComponentParameter(42, "Mode", "loading");
                builder.CloseComponent();
            }
            else if (_error != null && _items.Count == 0)
            {
                builder.OpenComponent<States>(43);
                builder.AddComponentParameter(44, "Mode", "error");
                builder.AddComponentParameter(45, "Message", _error);
                builder.AddComponentParameter(46, "OnRetry", EventCallback.Factory.Create(this, () => LoadAsync(true)));
                builder.CloseComponent();
            }
            else if (_items.Count == 0)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "card");
                builder.OpenComponent<States>(49);
                builder.AddComponentParameter(50, "Title", "No " + _def.Plural.ToLowerInvariant());
                builder.AddComponentParameter(51, "Message", string.IsNullOrWhiteSpace(_search) ? "Create your first one." : "Nothing matches your search.");
                builder.AddComponentParameter(52, "IconName", _def.Icon);
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(content =>
                {
                    // While a search is active, the empty state gives no create link, because the
                    // empty list comes from the search.
                    if (!string.IsNullOrWhiteSpace(_search)) return;
                    content.OpenElement(54, "a");
                    content.AddAttribute(55, "class", "write btn btn-primary");
                    content.AddAttribute(56, "href", "/doc/" + _def.Key + "/new");
                    content.OpenComponent<Icon>(57);
                    content.AddComponentParameter(58, "Name", "plus");
                    content.CloseComponent();
                    content.AddContent(59, " New ");
                    content.AddContent(60, _def.Title);
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                var shown = _items.Where(Matches).ToList();

                // With a filter set, this note makes clear it covers only loaded rows, e.g. "3
                // found in the latest 40 of 125."
                if (_filter != "All")
                {
                    builder.OpenElement(61, "p");
                    builder.AddAttribute(62, "class", "muted small mb");
                    builder.AddContent(63, shown.Count);
                    builder.AddContent(64, " found in the latest ");
                    builder.AddContent(65, _items.Count);
                    builder.AddContent(66, " of ");
                    builder.AddContent(67, _total);
                    builder.AddContent(68, ".");
                    builder.CloseElement();
                }

                // GroupBy keeps groups in order of first appearance, so months follow the server's
                // order; rows without a documentDate go under "No date".
                var months = shown.GroupBy(e => J.Date(e, "documentDate") is DateOnly date ? date.ToString("MMMM yyyy") : "No date");
                foreach (var month in months)
                {
                    builder.OpenElement(69, "div");
                    builder.AddAttribute(70, "class", "month-head");
                    builder.OpenElement(71, "span");
                    builder.AddContent(72, month.Key);
                    builder.CloseElement();
                    // Month totals appear only once every page is loaded, because a sum over some
                    // of the pages would understate the month.
                    if (!_hasMore)
                    {
                        builder.OpenElement(73, "span");
                        builder.AddContent(74, Fmt.Money(month.Sum(e => J.Dec(e, "grandTotal")), true));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(75, "\n");

                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "card list");
                    foreach (var e in month)
                    {
                        // The status used for the avatar class and badge comes from J.First over
                        // these three field names in this order.
                        var status = J.First(e, new[] { "settlementStatus", "workflowStatus", "documentStatus" });

                        builder.OpenElement(78, "button");
                        builder.AddAttribute(79, "class", "list-item");
                        builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            // Opens the detail route built from the definition key and the row's
                            // id.
                            Nav.NavigateTo($"/doc/{_def.Key}/{J.Int(e, "id")}");
                        }));

                        builder.OpenElement(81, "span");
                        builder.AddAttribute(82, "class", "avatar " + Fmt.StatusClass(status));
                        builder.OpenComponent<Icon>(83);
                        builder.AddComponentParameter(84, "Name", _def.Icon);
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.AddMarkupContent(85, "\n");

                        builder.OpenElement(86, "span");
                        builder.AddAttribute(87, "class", "li-body");
                        builder.OpenElement(88, "span");
                        builder.AddAttribute(89, "class", "li-title");
                        builder.AddAttribute(90, "style", "display:block");
                        builder.AddContent(91, J.Str(e, _def.PartyNameField, "—"));
                        builder.CloseElement();
                        builder.AddMarkupContent(92, "\n");
                        builder.OpenElement(93, "span");
                        builder.AddAttribute(94, "class", "li-sub");
                        builder.AddAttribute(95, "style", "display:block");
                        builder.AddContent(96, J.Str(e, "documentNo"));
                        builder.AddMarkupContent(97, " · ");
                        builder.AddContent(98, Fmt.Date(J.Date(e, "documentDate")));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(99, "\n");

                        builder.OpenElement(100, "span");
                        builder.AddAttribute(101, "class", "li-trail");
                        builder.OpenElement(102, "span");
                        builder.AddAttribute(103, "class", "li-amount");
                        builder.AddAttribute(104, "style", "display:block");
                        builder.AddContent(105, Fmt.Money(J.Dec(e, "grandTotal"), true));
                        builder.CloseElement();
                        // No badge is drawn when no status was found.
                        if (!string.IsNullOrEmpty(status))
                        {
                            builder.OpenElement(106, "span");
                            builder.AddAttribute(107, "class", "badge " + Fmt.StatusClass(status));
                            builder.AddContent(108, status);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }

                // Reached only when rows exist, so a failed later page shows a banner and the
                // loaded rows stay.
                if (_error != null)
                {
                    builder.OpenElement(109, "div");
                    builder.AddAttribute(110, "class", "banner err mt");
                    builder.OpenComponent<Icon>(111);
                    builder.AddComponentParameter(112, "Name", "alert");
                    builder.CloseComponent();
                    builder.OpenElement(113, "span");
                    builder.AddContent(114, _error);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenComponent<InfiniteScroll>(115);
                builder.AddComponentParameter(116, "HasMore", _hasMore);
                builder.AddComponentParameter(117, "Busy", _loading);
                // Auto is false while an error is set; OnMore goes to LoadMore, which guards
                // against a load already in progress.
                builder.AddComponentParameter(118, "Auto", _error == null);
                builder.AddComponentParameter(119, "OnMore", EventCallback.Factory.Create(this, LoadMore));
                builder.CloseComponent();
            }

            builder.OpenElement(120, "button");
            builder.AddAttribute(121, "class", "fab");
            builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // The new-document button is drawn in every state once the definition is known.
                Nav.NavigateTo("/doc/" + _def.Key + "/new");
            }));
            builder.OpenComponent<Icon>(123);
            builder.AddComponentParameter(124, "Name", "plus");
            builder.CloseComponent();
            builder.AddContent(125, " New");
            builder.CloseElement();

            builder.CloseElement();
        }

        private bool Matches(JsonElement e)
        {
            // "All" skips reading status fields altogether.
            if (_filter == "All") return true;

            // Joins every status-like field, lowercased and separated by spaces, so one substring
            // test covers whichever field a document type fills; e.g. "Posted" and "Unpaid" give a
            // string containing "posted" and "unpaid".
            var status = string.Join(' ', new[] { "documentStatus", "workflowStatus", "postingStatus", "settlementStatus", "status" }
                .Select(p => J.Str(e, p))).ToLowerInvariant();
            // A cancelled document matches only the Cancelled chip, since every other case below
            // requires !cancelled.
            var cancelled = status.Contains("cancel");
            // Null when the field is absent, which moves the payment cases to status words.
            decimal? balance = J.Has(e, "balanceAmount") ? J.Dec(e, "balanceAmount") : null;

            // "posted" and "paid" are tested as whole words after Split, so "unposted" is not
            // Confirmed and "unpaid" is not Paid. With a balance of 12.5 the row is To be paid;
            // with 0 or less it is Paid. When balance is null, "balance > 0" is false, and the
            // status words decide.
            return _filter switch
            {
                "Cancelled"  => cancelled,
                "Draft"      => !cancelled && status.Contains("draft"),
                "Confirmed"  => !cancelled && (status.Contains("confirm") || status.Contains("approv") || status.Split(' ').Contains("posted")),
                "To be paid" => !cancelled && (balance > 0 || (!balance.HasValue && (status.Contains("unpaid") || status.Contains("partial")))),
                "Paid"       => !cancelled && (balance.HasValue ? balance.Value <= 0 : status.Split(' ').Contains("paid")),
                _            => true
            };
        }

        protected override async Task OnParametersSetAsync()
        {
            // Blazor reuses this component when navigating between /doc/{Key} routes, so state is
            // reset only when the key really changes.
            if (_loadedKey == Key) return;

            _loadedKey = Key;
            _def = Docs.Find(Key);
            // A new key starts with no search and the All filter, since the previous type's chips
            // may not exist for the new one.
            _search = null;
            _filter = "All";
            // An unknown key loads nothing; the render shows not found.
            if (_def != null) await LoadAsync(true);
        }

        private async Task OnSearch()
        {
            // Each keystroke cancels the previous wait, so only text left unchanged for 350 ms
            // triggers a load.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            try
            {
                await Task.Delay(350, _cts.Token);
            }
            catch (TaskCanceledException)
            {
                // A replaced wait ends here without loading.
                return;
            }
            await LoadAsync(true);
        }

        private async Task LoadMore()
        {
            // Ignores scroll requests while any load is running, so a page is not requested twice.
            if (_loading) return;

            // The page is raised before loading so LoadAsync asks for the next one.
            _page++;
            await LoadAsync(false);
            // On failure the page is stepped back; e.g. if page 2 fails, _page returns to 1 and
            // the next LoadMore asks for page 2 again.
            if (_error != null) _page--;
        }

        private async Task LoadAsync(bool reset)
        {
            if (_def == null) return;

            // A reset empties the list before the request, so the full-page loading state shows
            // instead of stale rows.
            if (reset)
            {
                _page = 1;
                _items.Clear();
            }
            // Captured before the await so a later search or refresh can make this response stale.
            var seq = ++_loadSeq;
            _loading = true;
            _error = null;
            // Renders the loading state at once, before the await.
            StateHasChanged();

            // Blank search is sent as null and other text is trimmed; the page size is fixed at
            // 20.
            var result = await _def.List(string.IsNullOrWhiteSpace(_search) ? null : _search.Trim(), _page, 20);
            // A response from a load that a newer one has replaced is dropped.
            if (seq != _loadSeq) return;
            _loading = false;
            if (!result.Success)
            {
                // Falls back to a generic message when the service gives none.
                _error = string.IsNullOrWhiteSpace(result.Message) ? "Could not load data." : result.Message;
                return;
            }

            // Appends rather than replaces, since a reset already cleared the list; e.g. Page 2 of
            // TotalPages 3 leaves _hasMore true.
            _items.AddRange(result.Items);
            _total = result.Total;
            _hasMore = result.Page < result.TotalPages;
        }
    }
}
