/*
 * Renders a page's header row, left to right: an optional back link, a block with the h1 title and
 * an optional subtitle, and an optional slot for the caller's own action markup. Each optional
 * part is emitted only when its parameter calls for it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// Page heading: a back link, the title with an optional subtitle, and the page's own actions on
/// the right.
/// </summary>
public class PageHeader : ComponentBase
{
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Subtitle { get; set; }
    /// <summary>Where back leads; the dashboard when not given.</summary>
    [Parameter] public string? BackHref { get; set; }
    /// <summary>
    /// When false, the back link is left out entirely and BackHref is ignored.
    /// </summary>
    [Parameter] public bool ShowBack { get; set; } = true;
    [Parameter] public RenderFragment? Actions { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "page-head");
        if (ShowBack)
        {
            builder.OpenElement(2, "a");
            builder.AddAttribute(3, "class", "icon-btn back");
            // This is a plain link to a fixed route, not a step back in browser history, so back
            // always lands on BackHref or /home.
            builder.AddAttribute(4, "href", BackHref ?? "/home");
            builder.AddAttribute(5, "aria-label", "Back");
            builder.OpenComponent<Icon>(6);
            builder.AddComponentParameter(7, "Name", "arrow-left");
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "grow");
        builder.OpenElement(10, "h1");
        // A null Title still renders an h1, with no text in it.
        builder.AddContent(11, Title);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(Subtitle))
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "sub");
            builder.AddContent(14, Subtitle);
            builder.CloseElement();
        }
        builder.CloseElement();
        // The actions div is emitted only when Actions is given, so pages without actions leave no
        // empty container.
        if (Actions is not null)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "actions");
            builder.AddContent(17, Actions);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
