/*
 * Draws a horizontal step tracker from Steps and Current, marking each step done, current or to
 * do, with an optional hint line below it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// The spine of a multi-step flow: a horizontal track naming every step
/// and marking which one is active.
/// </summary>
public class NextStep : ComponentBase
{
    [Parameter, EditorRequired] public string[] Steps { get; set; } = Array.Empty<string>();
    [Parameter] public int Current { get; set; }
    [Parameter] public string? Hint { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ns-bar");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "ns-steps");
        for (var index = 0; index < Steps.Length; index++)
        {
            var state = index < Current ? "done" : index == Current ? "now" : "todo";
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "ns-step " + state);
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "ns-dot");
            builder.AddContent(8, state == "done" ? "✓" : (index + 1).ToString());
            builder.CloseElement();
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "ns-label");
            builder.AddContent(11, Steps[index]);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // A hint that is empty or only whitespace adds no element.
        if (!string.IsNullOrWhiteSpace(Hint))
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "ns-hint");
            builder.AddContent(14, Hint);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
