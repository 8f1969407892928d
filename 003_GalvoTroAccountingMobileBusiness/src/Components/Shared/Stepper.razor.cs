/*
 * Renders a row of numbered step buttons that mark each step as done, current or upcoming relative
 * to `Current`, plus an optional hint. Clicks report the step index through `OnGo`. The parent
 * decides whether to move and must pass back the new `Current`.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class Stepper : ComponentBase
{
    /// <summary>
    /// Zero-based index into `Steps`.
    /// </summary>
    [Parameter] public int Current { get; set; }
    [Parameter] public string? Hint { get; set; }
    [Parameter] public bool AllowAll { get; set; }
    [Parameter] public EventCallback<int> OnGo { get; set; }
    [Parameter, EditorRequired] public string[] Steps { get; set; } = Array.Empty<string>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "stepper");
        for (var i = 0; i < Steps.Length; i++)
        {
            // Copied per iteration so each click lambda captures its own index and not the final
            // loop value.
            var step = i;
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            // Example: with `Current` = 2, steps 0 and 1 get "done", step 2 gets "now", and step 3
            // onward gets no class.
            builder.AddAttribute(4, "class", step == Current ? "now" : step < Current ? "done" : "");
            // A null value leaves the attribute out, so only the current step carries it.
            builder.AddAttribute(5, "aria-current", step == Current ? "step" : null);
            // Later steps are disabled unless `AllowAll` is set. Earlier steps and the current one
            // stay clickable, and clicking the current step still invokes `OnGo`.
            builder.AddAttribute(6, "disabled", !AllowAll && step > Current);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnGo.InvokeAsync(step)));
            builder.OpenElement(8, "i");
            // Completed steps show a check mark, and the others show a 1-based number, so index 3
            // shows "4".
            builder.AddContent(9, step < Current ? "✓" : (step + 1).ToString());
            builder.CloseElement();
            builder.OpenElement(10, "span");
            builder.AddContent(11, Steps[step]);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // The hint appears below the row only when it is non-empty.
        if (!string.IsNullOrEmpty(Hint))
        {
            builder.OpenElement(12, "p");
            builder.AddAttribute(13, "class", "step-hint");
            builder.AddContent(14, Hint);
            builder.CloseElement();
        }
    }
}
