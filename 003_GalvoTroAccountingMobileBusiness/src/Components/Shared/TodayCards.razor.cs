/*
 * Shows a "Needs you today" section of tiles for overdue and open sales and purchase documents,
 * each with up to three records that link to their mobile document screens. On initialization it
 * keeps only the tile keys whose feature the user can access, asks the quotation service for
 * today's cards with those keys, and keeps the returned cards that have a positive count.
 * BuildRenderTree reads _keys, _loading and _cards to render nothing, a loading skeleton or the
 * cards. MobilePath turns each row's web route into a mobile route, or null, which disables that
 * row.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class TodayCards : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AccessService Access { get; set; } = default!;
    [Inject] private IQuotationHttpService Api { get; set; } = default!;

    /// <summary>
    /// Filled once in OnInitializedAsync, and holds only cards whose Count is above zero, in the
    /// order of _keys.
    /// </summary>
    private List<TodayCard> _cards = new();
    /// <summary>
    /// Starts true so that renders before the data call returns show the skeleton.
    /// </summary>
    private bool _loading = true;

    /// <summary>The mobile feature each tile needs.</summary>
    private static readonly Dictionary<string, string> NeedsFeature = new()
    {
        ["overdue"] = "sales",
        ["quotes"] = "sales",
        ["orders-open"] = "sales",
        ["bills-due"] = "purchases",
        ["po-open"] = "purchases"
    };

    /// <summary>
    /// Tile keys the user may see; while empty the component renders nothing at all.
    /// </summary>
    private List<string> _keys = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The section is hidden when the user has no allowed feature, and also once loading ends
        // with no cards left.
        if (_keys.Count == 0) return;
        if (!_loading && _cards.Count == 0) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "section-title");
        builder.AddMarkupContent(2, "<span>Needs you today</span>");
        builder.OpenElement(3, "a");
        builder.AddAttribute(4, "href", "/work-center");
        // Stops the browser following the link itself, so the click goes through NavigationManager
        // instead.
        builder.AddEventPreventDefaultAttribute(5, "onclick", true);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/work-center")));
        builder.AddMarkupContent(7, "Work Center ›");
        builder.CloseElement();
        builder.CloseElement();

        if (_loading)
        {
            builder.AddMarkupContent(8, "<div class=\"skeleton\" style=\"height:110px;border-radius:16px\"></div>");
            return;
        }
        if (_cards.Count == 0)
        {
            builder.AddMarkupContent(9, "<div class=\"card pad muted small\">Nothing is waiting for you right now.</div>");
            return;
        }

        foreach (var card in _cards)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card");
            builder.AddAttribute(12, "style", "margin-bottom:12px;overflow:hidden");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "list-item");
            builder.AddAttribute(15, "style", "cursor:default");

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "avatar " + Tone(card));
            builder.OpenComponent<Icon>(18);
            builder.AddComponentParameter(19, "Name", Icon(card.Key));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(20, " ");

            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "li-body");
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "li-title");
            builder.AddAttribute(25, "style", "display:block");
            builder.AddContent(26, card.Title);
            builder.CloseElement();
            builder.AddMarkupContent(27, " ");
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "li-sub");
            builder.AddAttribute(30, "style", "display:block");
            // With a count, a positive amount becomes rupees with group separators and no decimals
            // (125000 gives "₹125,000" under en-US). A null or zero amount gives an empty line.
            var sub = card.Count == 0
                ? card.EmptyText
                : card.Amount > 0 ? "₹" + card.Amount.Value.ToString("N0") : "";
            builder.AddContent(31, sub);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, " ");

            builder.OpenElement(33, "span");
            builder.AddAttribute(34, "class", "li-trail");
            builder.OpenElement(35, "span");
            // The badge uses the card's tone unless the count is zero, which uses "ok".
            builder.AddAttribute(36, "class", "badge " + (card.Count == 0 ? "ok" : Tone(card)));
            builder.AddContent(37, card.Count);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Only the first three rows of each card are rendered.
            foreach (var row in card.Rows.Take(3))
            {
                // The path is computed for each row and captured by the click lambda, so each
                // button opens its own record. A null path disables the button, and Open ignores
                // it too.
                var path = MobilePath(row.Route);
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "class", "list-item");
                builder.AddAttribute(40, "disabled", path is null);
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open(path)));

                builder.OpenElement(42, "span");
                builder.AddAttribute(43, "class", "li-body");
                builder.OpenElement(44, "span");
                builder.AddAttribute(45, "class", "li-title");
                builder.AddAttribute(46, "style", "display:block;font-size:.9rem");
                builder.AddContent(47, row.Title);
                builder.CloseElement();
                builder.AddMarkupContent(48, " ");
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "li-sub");
                builder.AddAttribute(51, "style", "display:block");
                builder.AddContent(52, row.Subtitle);
                // The tag is appended after a middle dot only when it is non-empty.
                builder.AddContent(53, string.IsNullOrEmpty(row.Tag) ? "" : " · " + row.Tag);
                builder.CloseElement();
                builder.CloseElement();

                // The trailing amount column appears only for rows that carry an amount.
                if (row.Amount is { } amount)
                {
                    builder.OpenElement(54, "span");
                    builder.AddAttribute(55, "class", "li-trail");
                    builder.OpenElement(56, "span");
                    builder.AddAttribute(57, "class", "li-amount");
                    builder.AddContent(58, amount.ToString("N0"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Keeps each key whose mapped feature passes Access.Can. For example, a user allowed only
        // "purchases" gets bills-due and po-open.
        _keys = NeedsFeature.Where(k => Access.Can(k.Value)).Select(k => k.Key).ToList();
        // No request is made when nothing is allowed, and with _keys empty the render stays blank.
        if (_keys.Count == 0) { _loading = false; return; }
        var r = await Api.GetTodayAsync(_keys);
        // On failure or missing data, _cards stays empty and the section disappears once _loading
        // clears. Otherwise cards are matched to keys, and keys absent from the response or with a
        // zero count are dropped. For a duplicate key the first match wins.
        if (r.Success && r.Data is { } d)
            _cards = _keys.Select(k => d.Cards.FirstOrDefault(c => c.Key == k)).Where(c => c is { Count: > 0 })
                          .Select(c => c!).ToList();
        _loading = false;
    }

    /// <summary>
    /// Maps the server's tone to a CSS class, and any value other than danger or warning falls back
    /// to info.
    /// </summary>
    private static string Tone(TodayCard c) => c.Tone switch { "danger" => "danger", "warning" => "warn", _ => "info" };
    /// <summary>
    /// orders-open, po-open and any unknown key all use the clipboard icon.
    /// </summary>
    private static string Icon(string key) => key switch
    {
        "overdue" => "clock", "bills-due" => "dollar", "quotes" => "file-text", _ => "clipboard"
    };

    private void Open(string? path) { if (path is not null) Nav.NavigateTo(path); }

    /// <summary>
    /// Maps a Work Center web route ("sales/invoices/123") to the mobile route
    /// of that same record, or null when it has no mobile screen.
    /// </summary>
    internal static string? MobilePath(string webRoute)
    {
        // For example, "/sales/invoices/123/" splits into sales, invoices and 123 and yields
        // "/doc/sales-invoice/123". Routes without exactly three segments or with a non-integer
        // id, such as "sales/invoices/abc", return null.
        var p = webRoute.Trim('/').Split('/');
        if (p.Length != 3 || !int.TryParse(p[2], out var id)) return null;

        // Section and type pairs outside this list have no mobile screen and map to null.
        var kind = (p[0], p[1]) switch
        {
            ("sales", "invoices") => "sales-invoice",
            ("sales", "orders") => "sales-order",
            ("sales", "quotations") => "sales-quotation",
            ("purchases", "invoices") => "purchase-invoice",
            ("purchases", "orders") => "purchase-order",
            _ => null
        };
        return kind is null ? null : $"/doc/{kind}/{id}";
    }
}
