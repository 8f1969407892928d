using GalvoTro.Accounting.Model.DTOs.Upi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components;

/// <summary>
/// The checks of one UPI payment. State is carried by the icon (and the word
/// in its aria-label), never by colour alone.
/// </summary>
public class UpiChecks : ComponentBase
{
    /// <summary>The checks to draw, already parsed.</summary>
    [Parameter] public IReadOnlyList<UpiCheck> Checks { get; set; } = Array.Empty<UpiCheck>();

    /// <summary>The rendered list, or nothing when there are no checks.</summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // With no checks nothing is rendered, not even an empty list.
        if (Checks.Count > 0)
        {
            __builder.OpenElement(0, "ul");
            // Sequence numbers are fixed literals, the same on every loop pass, as the renderer's
            // diff expects.
            __builder.AddAttribute(1, "style", "list-style:none;margin:0;padding:6px 0;font-size:.9rem");
            __builder.AddAttribute(2, "aria-label", "Checks of this payment");
            foreach (var c in Checks)
            {
                __builder.OpenElement(3, "li");
                __builder.AddAttribute(4, "class", "d-flex gap-2 align-items-start py-1");
                // The state is the icon alone, each with its accessible word.
                if (c.Result == "Pass")
                    __builder.AddMarkupContent(5, "<i class=\"bi bi-check-circle-fill text-success\" aria-label=\"Agrees\"></i>");
                else if (c.Result == "Fail")
                    __builder.AddMarkupContent(6, "<i class=\"bi bi-x-octagon-fill text-danger\" aria-label=\"Does not agree\"></i>");
                else
                    __builder.AddMarkupContent(7, "<i class=\"bi bi-question-circle text-secondary\" aria-label=\"Not known\"></i>");
                __builder.OpenElement(8, "span");
                __builder.OpenElement(9, "b");
                __builder.AddContent(10, c.Name);
                __builder.AddContent(11, ":");
                __builder.CloseElement();
                __builder.AddContent(12, " ");
                __builder.OpenElement(13, "span");
                // Compared case-sensitively; any other result, null included, gets no class. A
                // failing check's detail is also shown in red and semibold.
                __builder.AddAttribute(14, "class", c.Result == "Fail" ? "text-danger fw-semibold" : "");
                __builder.AddContent(15, c.Detail);
                __builder.CloseElement();
                // Closes the outer span, then the list item.
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
    }

}
