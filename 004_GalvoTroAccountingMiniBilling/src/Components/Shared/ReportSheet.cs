/*
 * Renders a ReportTable as a printable block. The header holds the shop name, the report's title
 * and a subtitle line. Below it is a table: its head comes from the columns, its body from the
 * rows, and a footer holds the totals when there are any. Each cell gets the "num" class when the
 * column at the same index is numeric. Nothing is rendered while Report is null.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// A report as it looks on paper: the shop, what the report is, the line under it, then the figures. The app's own controls are left behind — they are buttons and menus, not part of a report — so there is nothing to hide while printing.
/// </summary>
public class ReportSheet : ComponentBase
{
    [Parameter] public string Shop { get; set; } = "";
    /// <summary>
    /// While this is null, BuildRenderTree returns straight away and the component draws nothing.
    /// </summary>
    [Parameter] public ReportTable? Report { get; set; }
    [Parameter] public string Subtitle { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Read into a local once, so the null check and all later uses see the same table.
        var t = Report;
        if (t == null) return;
        __builder.OpenElement(0, "div");
        // The "print-area" class marks the block for the print stylesheet.
        __builder.AddAttribute(1, "class", "print-area report");
        __builder.OpenElement(2, "header");
        __builder.OpenElement(3, "h1");
        __builder.AddContent(4, Shop);
        __builder.CloseElement();
        __builder.AddMarkupContent(5, "\n            ");
        __builder.OpenElement(6, "h2");
        __builder.AddContent(7, t.Report.Title);
        __builder.CloseElement();
        __builder.AddMarkupContent(8, "\n            ");
        __builder.OpenElement(9, "div");
        __builder.AddContent(10, Subtitle);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(11, "\n        ");
        __builder.OpenElement(12, "table");
        __builder.OpenElement(13, "thead");
        __builder.OpenElement(14, "tr");
        foreach (ReportColumn c in t.Columns)
        {
            __builder.OpenElement(15, "th");
            // Numeric columns get the "num" class, and the others get an empty class attribute.
            __builder.AddAttribute(16, "class", c.Numeric ? "num" : "");
            __builder.AddContent(17, c.Title);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(18, "\n            ");
        __builder.OpenElement(19, "tbody");
        foreach (string[] r in t.Rows)
        {
            __builder.OpenElement(20, "tr");
            // The loop follows the row's own length and uses the same index into Columns. A row
            // with more cells than there are columns therefore throws an out-of-range exception.
            for (var i = 0; i < r.Length; ++i)
            {
                __builder.OpenElement(21, "td");
                __builder.AddAttribute(22, "class", t.Columns[i].Numeric ? "num" : "");
                __builder.AddContent(23, r[i]);
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        __builder.CloseElement();

        var totals = t.Totals;
        // The footer row is optional; a null Totals leaves the table without a tfoot.
        if (totals != null)
        {
            __builder.OpenElement(24, "tfoot");
            __builder.OpenElement(25, "tr");
            // Totals follow the same rule as the rows: each position uses the column at the same
            // index for its alignment class.
            for (var i = 0; i < totals.Length; ++i)
            {
                __builder.OpenElement(26, "td");
                __builder.AddAttribute(27, "class", t.Columns[i].Numeric ? "num" : "");
                __builder.AddContent(28, totals[i]);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
