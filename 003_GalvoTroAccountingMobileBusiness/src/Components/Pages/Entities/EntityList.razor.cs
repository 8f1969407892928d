/*
 * Lists records of an entity kind chosen by the route Key, with debounced search, paging and
 * navigation to detail and create pages. OnParametersSetAsync loads only when the key changes;
 * refresh, retry, search and key changes call LoadAsync with reset, while the pager's LoadMore
 * advances _page and appends. Each load takes a sequence number from _loadSeq so that only the
 * newest response updates _items, _total and _hasMore. Search typing goes through OnSearch, which
 * restarts a 350 ms delay on every keystroke via _cts before loading. BuildRenderTree shows
 * full-page loading or error states only while no items are held; otherwise it renders one button
 * per item using the definition's title, subtitle, trail and badge callbacks.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Entities;

[Route("/m/{Key}")]
public class EntityList : ComponentBase
{
    [Parameter] public string Key { get; set; } = "";
    [Inject] NavigationManager Nav { get; set; } = default!;
    [Inject] EntityRegistry Registry { get; set; } = default!;

    private EntityDef? _def;
    /// <summary>
    /// Holds all pages fetched so far; LoadMore appends to it and every reset clears it.
    /// </summary>
    private readonly List<JsonElement> _items = new();
    private string? _search, _error;
    /// <summary>
    /// _page is 1-based; _loadSeq increases once per LoadAsync call so stale responses can be
    /// recognised.
    /// </summary>
    private int _page = 1, _total, _loadSeq;
    /// <summary>
    /// Remembers which key was loaded so repeated parameter sets for the same key do not reload.
    /// </summary>
    private string? _loadedKey;
    private bool _loading, _hasMore;
    /// <summary>
    /// Cancels the pending search delay when the user types again.
    /// </summary>
    private CancellationTokenSource? _cts;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, _def?.Plural ?? "List");
        }));
        builder.CloseComponent();

        if (_def is null)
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
        // The subtitle is omitted when the total is 0, including before the first load completes.
        builder.AddComponentParameter(14, "Subtitle", _total > 0 ? $"{_total} total" : null);
        builder.AddComponentParameter(15, "BackHref", "/more");
        builder.AddAttribute(16, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(17, "button");
            actions.AddAttribute(18, "class", "icon-btn");
            actions.AddAttribute(19, "aria-label", "Refresh");
            actions.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadAsync(reset: true)));
            actions.OpenComponent<Icon>(21);
            actions.AddComponentParameter(22, "Name", "refresh");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "input-wrap mb");
        builder.OpenComponent<Icon>(25);
        builder.AddComponentParameter(26, "Name", "search");
        builder.CloseComponent();
        builder.OpenElement(27, "input");
        builder.AddAttribute(28, "class", "input");
        builder.AddAttribute(29, "placeholder", "Search " + _def.Plural.ToLowerInvariant() + "…");
        builder.AddAttribute(30, "value", BindConverter.FormatValue(_search));
        // Binding is wired by hand: each input event stores the text immediately, then OnSearch
        // decides whether to load.
        builder.AddAttribute(31, "oninput", EventCallback.Factory.CreateBinder(this, async (string? value) =>
        {
            _search = value;
            await OnSearch();
        }, _search));
        // Marks "value" as updated by the element itself, so re-renders do not overwrite text the
        // user is typing.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // These states apply only to an empty list; once items exist, loading shows in the pager
        // button and a load error does not replace them.
        if (_loading && _items.Count == 0)
        {
            builder.OpenComponent<States>(32);
            builder.AddComponentParameter(33, "Mode", "loading");
            builder.CloseComponent();
        }
        else if (_error is not null && _items.Count == 0)
        {
            builder.OpenComponent<States>(34);
            builder.AddComponentParameter(35, "Mode", "error");
            builder.AddComponentParameter(36, "Message", _error);
            builder.AddComponentParameter(37, "OnRetry", EventCallback.Factory.Create(this, () => LoadAsync(reset: true)));
            builder.CloseComponent();
        }
        else if (_items.Count == 0)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "card");
            builder.OpenComponent<States>(40);
            builder.AddComponentParameter(41, "Title", "No " + _def.Plural.ToLowerInvariant() + " found");
            // The hint depends on whether a search is active, matching the add link below, which
            // is shown only without a search.
            builder.AddComponentParameter(42, "Message", string.IsNullOrWhiteSpace(_search) ? "Add your first one to get started." : "Try a different search.");
            builder.AddComponentParameter(43, "IconName", _def.Icon);
            builder.AddAttribute(44, "ChildContent", (RenderFragment)(content =>
            {
                if (_def!.CanCreate && string.IsNullOrWhiteSpace(_search))
                {
                    content.OpenElement(45, "a");
                    content.AddAttribute(46, "class", "write btn btn-primary");
                    content.AddAttribute(47, "href", $"/m/{_def.Key}/new");
                    content.OpenComponent<Icon>(48);
                    content.AddComponentParameter(49, "Name", "plus");
                    content.CloseComponent();
                    content.AddContent(50, " Add ");
                    content.AddContent(51, _def.Title);
                    content.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "card list");
            foreach (var item in _items)
            {
                // The id is captured per item so each click handler navigates to its own record.
                var id = J.Int(item, "id");
                var badge = _def.ItemBadge?.Invoke(item);
                var trail = _def.ItemTrail?.Invoke(item);

                builder.OpenElement(54, "button");
                builder.AddAttribute(55, "class", "list-item");
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo($"/m/{_def!.Key}/{id}")));

                builder.OpenElement(57, "span");
                builder.AddAttribute(58, "class", "avatar " + AvatarClass(item));
                builder.AddContent(59, Fmt.Initials(_def.ItemTitle(item)));
                builder.CloseElement();

                builder.OpenElement(60, "span");
                builder.AddAttribute(61, "class", "li-body");
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, "class", "li-title");
                builder.AddAttribute(64, "style", "display:block");
                builder.AddContent(65, _def.ItemTitle(item));
                builder.CloseElement();
                builder.OpenElement(66, "span");
                builder.AddAttribute(67, "class", "li-sub");
                builder.AddAttribute(68, "style", "display:block");
                builder.AddContent(69, _def.ItemSub(item));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(70, "span");
                builder.AddAttribute(71, "class", "li-trail");
                if (!string.IsNullOrEmpty(trail))
                {
                    builder.OpenElement(72, "span");
                    builder.AddAttribute(73, "class", "li-amount");
                    builder.AddAttribute(74, "style", "display:block");
                    builder.AddContent(75, trail);
                    builder.CloseElement();
                }
                // An explicit badge takes precedence; the Inactive label appears only when the
                // item has isActive set to false and no badge is shown.
                if (!string.IsNullOrEmpty(badge))
                {
                    builder.OpenElement(76, "span");
                    builder.AddAttribute(77, "class", "badge " + Fmt.StatusClass(badge));
                    builder.AddContent(78, badge);
                    builder.CloseElement();
                }
                else if (J.Has(item, "isActive") && !J.Bool(item, "isActive"))
                {
                    builder.AddMarkupContent(79, "<span class=\"badge bad\">Inactive</span>");
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            // The pager shows whenever the last response reported more pages; the button is
            // disabled while a load runs.
            if (_hasMore)
            {
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "pager");
                builder.OpenElement(82, "button");
                builder.AddAttribute(83, "class", "btn btn-sm");
                builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadMore));
                builder.AddAttribute(85, "disabled", _loading);
                builder.AddContent(86, _loading ? "Loading…" : "Load more");
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // The floating create button appears whatever the list state, as long as the definition
        // allows creation.
        if (_def.CanCreate)
        {
            builder.OpenElement(87, "button");
            builder.AddAttribute(88, "class", "fab");
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo($"/m/{_def!.Key}/new")));
            builder.OpenComponent<Icon>(90);
            builder.AddComponentParameter(91, "Name", "plus");
            builder.CloseComponent();
            builder.AddContent(92, " New");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Same key means the page is already loaded, so returning to it keeps items, page and
        // search.
        if (_loadedKey == Key) return;
        _loadedKey = Key;
        _def = Registry.Find(Key);
        // Switching keys clears the search so the new list starts unfiltered.
        _search = null;
        if (_def is not null) await LoadAsync(reset: true);
    }

    private async Task OnSearch()
    {
        // Cancelling the previous delay restarts the wait: typing "a" then "b" 200 ms later
        // cancels the first wait and loads once, 350 ms after "b".
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        try
        {
            await Task.Delay(350, _cts.Token);
        }
        catch (TaskCanceledException)
        {
            // A superseded keystroke ends here without loading.
            return;
        }

        await LoadAsync(reset: true);
    }

    private Task LoadMore()
    {
        // The page is advanced before loading; LoadAsync steps it back if that request fails.
        _page++;
        return LoadAsync(reset: false);
    }

    private async Task LoadAsync(bool reset)
    {
        if (_def is null) return;
        // Clearing before the request makes the empty-list loading state show during refresh and
        // search.
        if (reset) { _page = 1; _items.Clear(); }
        var seq = ++_loadSeq;
        _loading = true;
        _error = null;
        // Forces a render so loading is visible before awaiting the request.
        StateHasChanged();

        // A blank search is sent as null, other text trimmed, with a page size of 20.
        var res = await _def.List(string.IsNullOrWhiteSpace(_search) ? null : _search.Trim(), _page, 20);
        // A newer load has started since this one, so its result is dropped; for example, if load
        // 3 returns after load 4 began, load 3 changes nothing and load 4 sets _loading.
        if (seq != _loadSeq) return;
        _loading = false;
        // A failed LoadMore rolls _page back so the next attempt asks for the same page; an empty
        // server message falls back to a generic one.
        if (!res.Success) { if (!reset) _page--; _error = string.IsNullOrWhiteSpace(res.Message) ? "Could not load data." : res.Message; return; }

        _items.AddRange(res.Items);
        _total = res.Total;
        // More pages exist while the returned page is below TotalPages, e.g. page 2 of 3 gives
        // true and page 3 of 3 false.
        _hasMore = res.Page < res.TotalPages;
    }

    /// <summary>
    /// Unlike the trail area, an inactive item is always marked "bad" here even when it has a
    /// badge; otherwise the badge's status class is used, and an empty class leaves the avatar
    /// plain.
    /// </summary>
    private string AvatarClass(JsonElement e)
    {
        var badge = _def?.ItemBadge?.Invoke(e);
        if (J.Has(e, "isActive") && !J.Bool(e, "isActive")) return "bad";
        if (badge is not null)
        {
            var c = Fmt.StatusClass(badge);
            if (c is { Length: > 0 }) return c;
        }
        return "";
    }
}
