/*
 * Renders a modal bottom panel, but only while Open is true: a backdrop, then a dialog with a
 * title row, a close button and the caller's ChildContent. The backdrop and the close button both
 * only invoke OpenChanged with false. The parent must then set Open to false for the panel to go
 * away, as ShareSheet does with its flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// Bottom sheet over a backdrop. Tapping the backdrop or the close button reports
/// OpenChanged(false); the caller owns Open.
/// </summary>
public class Sheet : ComponentBase
{
    [Parameter] public bool Open { get; set; }
    [Parameter] public EventCallback<bool> OpenChanged { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    private Task Close() => OpenChanged.InvokeAsync(false);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When closed nothing is rendered at all, so the content's elements are dropped and built
        // again on the next open.
        if (!Open) return;
        // The backdrop is a sibling of the sheet, not its parent, so taps inside the sheet never
        // reach the backdrop's click handler.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sheet-backdrop");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.CloseElement();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "sheet");
        builder.AddAttribute(5, "role", "dialog");
        // The same Title also names the dialog for screen readers.
        builder.AddAttribute(6, "aria-label", Title);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "sheet-head");
        builder.OpenElement(9, "b");
        builder.AddContent(10, Title);
        builder.CloseElement();
        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "type", "button");
        builder.AddAttribute(13, "class", "icon-btn");
        builder.AddAttribute(14, "aria-label", "Close");
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.OpenComponent<Icon>(16);
        builder.AddComponentParameter(17, "Name", "x");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(18, ChildContent);
        builder.CloseElement();
    }
}
