using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Printing;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// A bill as it looks on paper, laid out by <see cref="BillHtml"/> for the shop's paper. It sits
/// in the print area, where the print window and the PDF writer find it (a roll as
/// <c>.print-area .bp-roll</c>, which is measured for the page's length).
/// </summary>
public class BillSheet : ComponentBase
{
    [Parameter] public PosBillResponse? Bill { get; set; }
    [Parameter] public string? Footer { get; set; }
    [Parameter] public PrintPaper Paper { get; set; } = PrintPaper.A4;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without a bill nothing renders.
        if (Bill == null) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "print-area bill");
        builder.OpenElement(2, "style");
        builder.AddContent(3, BillHtml.Css(Paper));
        builder.CloseElement();
        builder.AddMarkupContent(4, BillHtml.Body(Bill, Paper, Footer ?? ""));
        builder.CloseElement();
    }
}
