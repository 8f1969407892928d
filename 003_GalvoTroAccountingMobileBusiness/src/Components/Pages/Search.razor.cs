/*
 * Renders a live search page. Each keystroke updates the query and calls SearchAsync, which
 * debounces, fetches hits for the trimmed text, filters them and stores them in fields that the
 * next render reads. BuildRenderTree shows exactly one state, checking _loading, _error, query
 * length and hit count in that order. If none applies, it groups the hits by type under headings
 * from Kinds. Kinds is read by rendering, Route and the filter, so every hit kept in _hits must
 * have a type that Kinds contains. _cts links overlapping searches so that only the newest one may
 * write results.
 */
using System.Linq;
using GalvoTro.Accounting.Model.DTOs.Search;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages
{
    // Asks the server for hits of every kind and keeps the ones this page
    // knows how to open and the user is allowed to open.
    [Route("/search")]
    public class Search : ComponentBase
    {
        [Inject] private NavigationManager Nav { get; set; } = null!;
        [Inject] private AccessService Access { get; set; } = null!;
        [Inject] private IApiClient Api { get; set; } = null!;

        /// <summary>
        /// Raw text as typed. Both the render and SearchAsync trim it before checking the
        /// two-character minimum, so "  a " counts as one character.
        /// </summary>
        private string _query = "";
        private List<GlobalSearchHit> _hits = new();
        private string? _error;
        private bool _loading;
        /// <summary>
        /// Token source of the newest search. Each call cancels the previous source and replaces
        /// it, and a call whose own source is no longer this one drops its result.
        /// </summary>
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Set by the capture on the input during render, so it can only be used from
        /// OnAfterRenderAsync onward.
        /// </summary>
        private ElementReference _input;

        // type -> (group heading, icon, route) - the route is where a tap takes you
        private static readonly Dictionary<string, (string Heading, string Icon, string Path)> Kinds = new()
        {
            ["customer"] = ("Customers", "users", "/m/customer"),
            ["vendor"] = ("Vendors", "truck", "/m/vendor"),
            ["product"] = ("Items", "package", "/m/product"),
            ["sales-invoice"] = ("Sales invoices", "file-text", "/doc/sales-invoice"),
            ["sales-order"] = ("Sales orders", "clipboard", "/doc/sales-order"),
            ["purchase-invoice"] = ("Purchase bills", "cart", "/doc/purchase-invoice"),
            ["purchase-order"] = ("Purchase orders", "clipboard", "/doc/purchase-order"),
            ["payment"] = ("Payments", "card", "/payments"),
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Search")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page");

            builder.OpenComponent<PageHeader>(5);
            builder.AddComponentParameter(6, "Title", "Find anything");
            builder.AddComponentParameter(7, "Subtitle", "Bills, orders, payments, parties and items");
            builder.CloseComponent();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "input-wrap mb");
            builder.OpenComponent<Icon>(10);
            builder.AddComponentParameter(11, "Name", "search");
            builder.CloseComponent();
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "class", "input");
            builder.AddAttribute(14, "type", "search");
            builder.AddAttribute(15, "placeholder", "Number, name or phone…");
            builder.AddAttribute(16, "value", BindConverter.FormatValue(_query));
            // The binder assigns the new text before SearchAsync runs, so the search always reads
            // the latest keystroke. SetUpdatesAttributeName below tells the renderer that this
            // handler changes the input's value attribute.
            builder.AddAttribute(17, "oninput", EventCallback.Factory.CreateBinder(this, async (string value) =>
            {
                _query = value;
                await SearchAsync();
            }, _query));
            builder.SetUpdatesAttributeName("value");
            builder.AddElementReferenceCapture(18, element => _input = element);
            builder.CloseElement();
            builder.CloseElement();

            // Loading outranks every other state, so an older hit list stays hidden while a
            // request is in flight. The error branch's retry runs SearchAsync again with the
            // current query.
            if (_loading)
            {
                builder.OpenComponent<States>(19);
                builder.AddComponentParameter(20, "Mode", "loading");
                builder.CloseComponent();
            }
            else if (_error != null)
            {
                builder.OpenComponent<States>(21);
                builder.AddComponentParameter(22, "Mode", "error");
                builder.AddComponentParameter(23, "Message", _error);
                builder.AddComponentParameter(24, "OnRetry", EventCallback.Factory.Create(this, (Func<Task>)SearchAsync));
                builder.CloseComponent();
            }
            else if (_query.Trim().Length < 2)
            {
                builder.OpenComponent<States>(25);
                builder.AddComponentParameter(26, "Title", "Start typing");
                builder.AddComponentParameter(27, "Message", "At least two letters or digits.");
                builder.AddComponentParameter(28, "IconName", "search");
                builder.CloseComponent();
            }
            else if (_hits.Count == 0)
            {
                builder.OpenComponent<States>(29);
                builder.AddComponentParameter(30, "Title", "Nothing found");
                builder.AddComponentParameter(31, "Message", "Try a bill number or a part of the name.");
                builder.AddComponentParameter(32, "IconName", "search");
                builder.CloseComponent();
            }
            else
            {
                // GroupBy keeps groups in the order each type first appears in the server's list,
                // not the order of Kinds. Kinds[group.Key] relies on the filter having removed
                // unknown types, and would throw otherwise.
                foreach (var group in _hits.GroupBy(h => h.Type))
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "section-title");
                    builder.OpenElement(35, "span");
                    builder.AddContent(36, Kinds[group.Key].Heading);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "card list");
                    foreach (var hit in group)
                    {
                        builder.OpenElement(39, "button");
                        builder.AddAttribute(40, "class", "list-item");
                        // Each iteration's lambda captures its own hit, so each button opens its
                        // own record, e.g. type "customer" with Id 42 goes to "/m/customer/42".
                        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(Route(hit))));

                        builder.OpenElement(42, "span");
                        builder.AddAttribute(43, "class", "avatar");
                        builder.OpenComponent<Icon>(44);
                        builder.AddComponentParameter(45, "Name", Kinds[hit.Type].Icon);
                        builder.CloseComponent();
                        builder.CloseElement();

                        builder.OpenElement(46, "span");
                        builder.AddAttribute(47, "class", "li-body");
                        builder.OpenElement(48, "span");
                        builder.AddAttribute(49, "class", "li-title");
                        builder.AddAttribute(50, "style", "display:block");
                        builder.AddContent(51, hit.Title);
                        builder.CloseElement();
                        builder.OpenElement(52, "span");
                        builder.AddAttribute(53, "class", "li-sub");
                        builder.AddAttribute(54, "style", "display:block");
                        builder.AddContent(55, hit.Subtitle);
                        builder.CloseElement();
                        builder.CloseElement();

                        if (!string.IsNullOrEmpty(hit.Badge))
                        {
                            builder.OpenElement(56, "span");
                            builder.AddAttribute(57, "class", "badge");
                            builder.AddContent(58, hit.Badge);
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        // where a hit opens: the page of its kind, with the hit's id
        private static string Route(GlobalSearchHit h) => $"{Kinds[h.Type].Path}/{h.Id}";

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Focus is set only after the first render, once the capture has filled _input. Later
            // renders leave focus wherever the user put it.
            if (firstRender) await _input.FocusAsync();
        }

        // debounce: wait a beat after the last keystroke, cancel the call in
        // the air if fresh text beat it - a slower earlier call must not land
        // over a later one.
        private async Task SearchAsync()
        {
            // Cancelling the previous source ends its pending delay, which is how fast typing
            // collapses into one request. Typing "ab" then "abc" within 350 ms stops the first
            // call at the delay, and only the "abc" call reaches the server.
            _cts?.Cancel();
            var cts = _cts = new CancellationTokenSource();
            var q = _query.Trim();
            _error = null;

            // Short text clears the list at once, with no wait and no server call. It also resets
            // _loading in case an earlier call set it and was then overtaken.
            if (q.Length < 2)
            {
                _hits.Clear();
                _loading = false;
                return;
            }

            try { await Task.Delay(350, cts.Token); }
            catch (TaskCanceledException) { return; }

            _loading = true;
            // The handler's automatic re-render happened at its first await, before the delay.
            // Without this call, the loading state would not appear until the whole handler had
            // finished and reset _loading.
            StateHasChanged();
            var res = await Api.GetAsync<GlobalSearchResponse>(
                $"api/search?q={Uri.EscapeDataString(q)}&perType=8", cts.Token);
            // If a newer call replaced _cts during the request, this result is stale and is
            // dropped. From here on, that newer call owns _loading and the list.
            if (cts != _cts) return;

            _loading = false;
            // _loading is already false, so a failure renders the error state. The previous hits
            // are kept but hidden behind it.
            if (!res.Success || res.Data == null)
            {
                _error = J.Error(res, "Search failed.");
                return;
            }

            // show only the kinds this phone can act on - the server gathers
            // them all, the phone does not pretend about the ones it cannot do
            _hits = res.Data.Hits
                .Where(h => Kinds.ContainsKey(h.Type)
                    && (AccessService.FeatureForPath(Route(h)) is not { } f || Access.Can(f)))
                .ToList();
        }
    }
}
