/*
 * Builds the shared page frame: a stylesheet link, a header with a back link, the title, an
 * optional subtitle and optional actions, then error, notice and loading lines above the page's
 * own content. All content comes from parameters; the component keeps no state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.Trade.UI.Components;

/// <summary>Page chrome shared by the voucher and master screens.</summary>
public class TradePage : ComponentBase
{
    [Parameter, EditorRequired] public string Title { get; set; } = "";
    [Parameter] public string? Subtitle { get; set; }
    [Parameter] public string Back { get; set; } = "/trade";
    [Parameter] public string? Error { get; set; }
    [Parameter] public string? Notice { get; set; }
    [Parameter] public bool Loading { get; set; }
    [Parameter] public RenderFragment? Actions { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The sequence numbers are fixed literals tied to each call site, which lets Blazor's diff
    /// match elements across renders; computing them at runtime would break that matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<link rel=\"stylesheet\" href=\"_content/GalvoTro.Accounting.Trade.UI/trade.css?v=3\">\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "tr");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "tr-head");
        builder.OpenElement(5, "a");
        builder.AddAttribute(6, "class", "tr-back");
        builder.AddAttribute(7, "href", Back);
        builder.AddAttribute(8, "aria-label", "Back");
        builder.AddContent(9, "←");
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n        ");
        builder.OpenElement(11, "div");
        builder.OpenElement(12, "h1");
        builder.AddContent(13, Title);
        builder.CloseElement();
        // Only null is tested, so an empty Subtitle still renders an empty paragraph.
        if (Subtitle != null)
        {
            builder.OpenElement(14, "p");
            builder.AddContent(15, Subtitle);
            builder.CloseElement();
        }
        builder.CloseElement();
        if (Actions != null)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "tr-head-actions");
            builder.AddContent(18, Actions);
            builder.CloseElement();
        }
        builder.CloseElement();

        // Error and Notice are independent and can show together; an empty string still renders an
        // empty banner, since only null hides it.
        if (Error != null)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "tr-msg tr-bad");
            builder.AddAttribute(21, "role", "alert");
            builder.AddContent(22, Error);
            builder.CloseElement();
        }
        if (Notice != null)
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "tr-msg tr-good");
            builder.AddAttribute(25, "role", "status");
            builder.AddContent(26, Notice);
            builder.CloseElement();
        }
        // Loading adds a line but does not hide ChildContent, which still renders below it.
        if (Loading)
        {
            builder.AddMarkupContent(27, "<div class=\"tr-muted\">Loading...</div>");
        }
        builder.AddContent(28, ChildContent);

        builder.CloseElement();
    }
}
