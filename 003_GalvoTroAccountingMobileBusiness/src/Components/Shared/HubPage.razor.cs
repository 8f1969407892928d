/*
 * Renders a hub page. It starts with a PageHeader that gets this page's Title, Subtitle and
 * BackHref. Then, for each group that NavModel.For returns from Access and Sections, it adds an
 * optional heading and a grid of tile buttons. When NavModel.Locked reports a link as locked, its
 * tile gets the locked class and a lock icon in place of its own. The click handler is attached
 * either way.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// A hub: the page header, then each section's links the user may see as a grid of tiles. A
/// section with no title shows no heading; a section left empty by access is dropped.
/// </summary>
public class HubPage : ComponentBase
{
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Subtitle { get; set; }
    [Parameter] public string? BackHref { get; set; }
    /// <summary>
    /// Defaults to an empty list rather than null, so NavModel.For is never handed null when the
    /// parent leaves Sections unset.
    /// </summary>
    [Parameter] public List<NavGroup> Sections { get; set; } = new();

    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private AccessService Access { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");
        builder.OpenComponent<PageHeader>(2);
        builder.AddComponentParameter(3, "Title", Title);
        builder.AddComponentParameter(4, "Subtitle", Subtitle);
        builder.AddComponentParameter(5, "BackHref", BackHref);
        builder.CloseComponent();
        // NavModel.For decides which groups and links appear; this loop only lays out what it
        // returns.
        foreach (var group in NavModel.For(Access, Sections))
        {
            // A null title and an empty title both skip the heading div.
            if (!string.IsNullOrEmpty(group.Title))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "section-title");
                builder.OpenElement(8, "span");
                builder.AddContent(9, group.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mini-grid");
            foreach (var l in group.Links)
            {
                var locked = NavModel.Locked(Access, l);
                builder.OpenElement(12, "button");
                builder.AddAttribute(13, "type", "button");
                // An unlocked tile gets the class "mini " with a trailing space, which the browser
                // ignores.
                builder.AddAttribute(14, "class", "mini " + (locked ? "locked" : ""));
                // The foreach variable l is fresh on each pass, so each tile's lambda opens its
                // own link's Href.
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(l.Href)));
                builder.OpenElement(16, "span");
                // Color is appended as a second class on the icon holder; a null Color
                // concatenates as empty and leaves "t-ic " alone.
                builder.AddAttribute(17, "class", "t-ic " + l.Color);
                builder.OpenComponent<Icon>(18);
                builder.AddComponentParameter(19, "Name", locked ? "lock" : l.Icon);
                builder.AddComponentParameter(20, "Size", 18);
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(21, "span");
                builder.AddContent(22, l.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
