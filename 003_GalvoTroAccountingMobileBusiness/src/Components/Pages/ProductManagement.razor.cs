/*
 * Renders a product and inventory hub page with a row of four count tiles, two groups of
 * navigation tiles built from the fixed _groups table, and a maintenance button that recalculates
 * stock valuation. Counts start as placeholders and are loaded once in OnInitializedAsync through
 * the entity registry. Each successful result is stored in _counts and triggers a re-render, so
 * tiles fill in as replies arrive. The refresh button asks for confirmation, calls the inventory
 * service, and uses _busy to keep itself disabled while that call is pending.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

/// <summary>
/// The product family — the catalogue and what is in stock — gathered in one
/// place. Each entry opens the generic record screens; counts are shown for
/// products, categories, brands and warehouses.
/// </summary>
[Route("/product-management")]
public class ProductManagement : ComponentBase
{
    /// <summary>
    /// Total record count per entity key, written only when a list call succeeds; a key with no
    /// entry renders as an ellipsis, so a failed fetch leaves that tile on the placeholder.
    /// </summary>
    private readonly Dictionary<string, int> _counts = new();
    /// <summary>
    /// True only while the valuation refresh request is in flight; it is bound to the refresh
    /// button's disabled attribute.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// Each link carries a title, icon name, route, colour class and an optional fifth subtitle
    /// argument, which is rendered only when it is non-empty.
    /// </summary>
    private readonly List<NavGroup> _groups =
    [
        new("Catalogue", [
            new("Products", "package", "/m/product", "c6", "Items & services"),
            new("Categories", "layers", "/m/category", "c4", "Product tree"),
            new("Brands", "tag", "/m/brand", "c5"),
            new("Attributes", "settings", "/m/attribute", "c1", "Specs & variant axes"),
            new("Collections", "grid", "/m/collection", "c3", "Store collections"),
            new("Units of measure", "tag", "/m/uom", "c2"),
            new("Warehouses", "building", "/m/warehouse", "c3"),
        ]),
        new("Inventory", [
            new("Stock balances", "package", "/m/stock-balance", "c6"),
            new("Stock transactions", "repeat", "/m/stock-transaction", "c4"),
            new("Adjustments", "clipboard", "/m/stock-adjustment", "c3"),
            new("Material issues", "truck", "/m/material-issue", "c5"),
            new("Reservations", "lock", "/m/reservation", "c1"),
            new("Batch & serial", "tag", "/m/batch-serial", "c2"),
            new("Stock valuation", "bar-chart", "/m/valuation", "c3"),
            new("Employees", "user", "/m/employee", "c2", "For material issues"),
        ]),
    ];

    [Inject] private NavigationManager Nav { get; set; }
    [Inject] private DialogService Dialogs { get; set; }
    [Inject] private ToastService Toasts { get; set; }
    [Inject] private IInventoryHttpService Inventory { get; set; }
    [Inject] private EntityRegistry Registry { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Product Management")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", "Product Management");
        builder.AddComponentParameter(8, "Subtitle", "Catalogue, stock and warehouses");
        builder.AddComponentParameter(9, "BackHref", "/more");
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\n\n    ");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "grid-2");
        // These keys must match the ones counted in OnInitializedAsync, or a tile never leaves its
        // placeholder; each key is also the route segment under /m/, and its label is the
        // registry's plural name.
        foreach (var k in new[] { "product", "category", "brand", "warehouse" })
        {
            var def = Registry.Find(k);
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "kpi");
            builder.AddAttribute(15, "style", "text-align:left;cursor:pointer;color:inherit");
            // Each foreach iteration gets its own k, so every tile's click navigates to its own
            // list.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/m/" + k)));
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "kpi-label");
            builder.AddContent(19, def.Plural);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n                ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "kpi-value");
            // N0 adds group separators and drops decimals, so a total of 1234 shows as 1,234 under
            // an English culture.
            builder.AddContent(23, _counts.TryGetValue(k, out var count) ? count.ToString("N0") : "…");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        foreach (var g in _groups)
        {
            // Sequence numbers are fixed per source position, so they repeat across loop
            // iterations, and the renderer diffs repeated blocks by position.
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "section-title");
            builder.OpenElement(26, "span");
            builder.AddContent(27, g.Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n        ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "grid-2");
            foreach (var l in g.Links)
            {
                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "class", "tile");
                // As with the count tiles, each iteration captures its own l, so every tile opens
                // its own route.
                builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(l.Href)));
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, "class", "t-ic " + l.Color);
                builder.OpenComponent<Icon>(36);
                builder.AddComponentParameter(37, "Name", l.Icon);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(38, "\n                    ");
                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "class", "t-title");
                builder.AddContent(41, l.Title);
                builder.CloseElement();
                // Links created without a fifth argument, such as Brands or Warehouses, skip the
                // subtitle span entirely.
                if (!string.IsNullOrEmpty(l.Sub))
                {
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, "class", "t-sub");
                    builder.AddContent(44, l.Sub);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.AddMarkupContent(45, "<div class=\"section-title\"><span>Maintenance</span></div>\n    ");
        builder.OpenElement(46, "button");
        builder.AddAttribute(47, "class", "btn btn-block");
        // Blazor omits a boolean attribute whose value is false, so the button is enabled whenever
        // _busy is false.
        builder.AddAttribute(48, "disabled", _busy);
        builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshValuationAsync));
        builder.OpenComponent<Icon>(50);
        builder.AddComponentParameter(51, "Name", "refresh");
        builder.CloseComponent();
        builder.AddContent(52, " Refresh stock valuation");
        builder.CloseElement();
        builder.AddMarkupContent(53, "\n    ");
        builder.AddMarkupContent(54, "<p class=\"muted small mt-s\">Recalculates the stock valuation snapshot for all products.</p>");

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The four count requests run concurrently, and only Total is read from each result.
        await Task.WhenAll(new[] { "product", "category", "brand", "warehouse" }.Select(async k =>
        {
            var r = await Registry.Find(k).List(null, 1, 1);
            if (r.Success) _counts[k] = r.Total;
            // Re-rendering after each reply lets every tile update as soon as its own request
            // finishes instead of waiting for the slowest one; this also runs when the call fails.
            await InvokeAsync(StateHasChanged);
        }));
    }

    private async Task RefreshValuationAsync()
    {
        // Declining the dialog returns before any state change or request.
        if (!await Dialogs.ConfirmAsync("Refresh valuation?",
                "This recalculates stock valuation for all products and warehouses.", "Refresh"))
            return;
        // Setting _busy before the awaited call means the render at that await shows the button
        // disabled, and the render after the handler completes enables it again.
        _busy = true;
        var r = await Inventory.RefreshStockValuationAsync();
        _busy = false;
        // On failure an error toast is built by r.Error with the text "Could not refresh." and the
        // success toast is skipped.
        if (!r.Success) { Toasts.Error(r.Error("Could not refresh.")); return; }
        Toasts.Success("Stock valuation refreshed");
    }
}
