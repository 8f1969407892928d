using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// The foot of a paged list. While HasMore, a "Load more" button asks for the next page; with Auto
/// the next page is also asked for as soon as the foot is reached (pointed at or focused). Busy
/// shows a spinner and asks for nothing.
/// </summary>
public class InfiniteScroll : ComponentBase
{
    [Parameter] public bool HasMore { get; set; }
    [Parameter] public bool Busy { get; set; }
    [Parameter] public bool Auto { get; set; } = true;
    [Parameter] public EventCallback OnMore { get; set; }

    private Task More() => HasMore && !Busy ? OnMore.InvokeAsync() : Task.CompletedTask;
    private Task Reached() => Auto ? More() : Task.CompletedTask;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!HasMore) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "load-more");
        builder.AddAttribute(2, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, Reached));
        if (Busy)
        {
            builder.AddMarkupContent(3, "<span class=\"spinner dark sm\"></span>");
        }
        else
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "btn btn-ghost");
            builder.AddAttribute(7, "onfocus", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, Reached));
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, More));
            builder.AddContent(9, "Load more");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
