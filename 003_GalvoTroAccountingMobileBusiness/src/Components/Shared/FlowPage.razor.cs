/*
 * Renders one flow page: a header with a back link to the transactions list and a search action, a
 * banner for look-only roles, the flow rail for the given Flow, and an optional grid of shortcut
 * buttons. On initialization it fetches the cycle list and builds a step index that FlowRail
 * receives. The first render happens before that fetch completes, so FlowRail first gets an empty
 * index, and the page renders again once OnInitializedAsync returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class FlowPage : ComponentBase
{
    [Parameter, EditorRequired] public Flow Flow { get; set; } = null!;
    [Parameter] public List<NavLink>? Links { get; set; }

    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private AccessService Access { get; set; } = null!;
    [Inject] private IQuotationHttpService Api { get; set; } = null!;

    /// <summary>
    /// Starts empty and stays empty if the cycle request fails, so FlowRail then receives an empty
    /// Index.
    /// </summary>
    private Dictionary<string, CycleStep> _index = new();

    protected override async Task OnInitializedAsync()
    {
        var c = await Api.GetCyclesAsync();
        // Only a successful response replaces the index, and Data is dereferenced with the
        // null-forgiving operator on that path.
        if (c.Success) _index = FlowCatalog.Index(c.Data!);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");

        builder.OpenComponent<PageHeader>(2);
        builder.AddComponentParameter(3, "Title", Flow.Title);
        builder.AddComponentParameter(4, "Subtitle", Flow.Sub);
        builder.AddComponentParameter(5, "BackHref", "/transactions");
        // The Actions fragment renders a single search link into the header's action area.
        builder.AddAttribute(6, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(7, "a");
            actions.AddAttribute(8, "class", "icon-btn");
            actions.AddAttribute(9, "aria-label", "Search");
            actions.AddAttribute(10, "href", "/search");
            actions.OpenComponent<Icon>(11);
            actions.AddComponentParameter(12, "Name", "search");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        // Look-only users get an informational banner; the rail and links below render the same
        // either way.
        if (Access.IsLookOnly)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "banner info mb");
            builder.OpenComponent<Icon>(15);
            builder.AddComponentParameter(16, "Name", "eye");
            builder.CloseComponent();
            builder.AddMarkupContent(17, "<span>Your role can view but not add entries.</span>");
            builder.CloseElement();
        }

        builder.OpenComponent<FlowRail>(18);
        builder.AddComponentParameter(19, "Flow", Flow);
        builder.AddComponentParameter(20, "Index", _index);
        builder.CloseComponent();

        // A null or empty Links list renders neither the section heading nor the grid.
        if (Links is { Count: > 0 })
        {
            builder.AddMarkupContent(21, "<div class=\"section-title\"><span>Also here</span></div>\r\n        ");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "mini-grid");
            foreach (var l in Links)
            {
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "type", "button");
                builder.AddAttribute(26, "class", "mini");
                // foreach gives each iteration its own l, so each button navigates to its own
                // link's Href.
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(l.Href)));
                builder.OpenElement(28, "span");
                // Color is appended as a CSS class name next to t-ic.
                builder.AddAttribute(29, "class", "t-ic " + l.Color);
                builder.OpenComponent<Icon>(30);
                builder.AddComponentParameter(31, "Name", l.Icon);
                builder.AddComponentParameter(32, "Size", 18);
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(33, "span");
                builder.AddContent(34, l.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
