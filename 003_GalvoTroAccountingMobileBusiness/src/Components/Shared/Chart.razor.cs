/*
 * Turns a JSON report definition into chart markup by emitting render-tree nodes directly.
 * OnParametersSet reads the "labels" array and the "series" array into _labels and _series.
 * BuildRenderTree then picks one layout: a donut ring for a qualifying parts breakdown, vertical
 * bar columns for trends or multi-series data with up to 14 labels, or otherwise a ranked list of
 * horizontal bars. The ranked list keeps its show-more state in _all across renders.
 */
using System.Globalization;
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// Renders a chart report: trend series as scaled bar columns with an inline legend,
/// whole-vs-parts breakdowns as SVG donut rings, and other single series as ranked
/// horizontal bars. No chart library — CSS + inline SVG.
/// </summary>
public class Chart : ComponentBase
{
    /// <summary>
    /// Eight colours for donut slices and legend swatches; IsDonut allows at most this many labels,
    /// so within the limit no two slices share a colour.
    /// </summary>
    private static readonly string[] Palette = { "#20B2FF", "#16A34A", "#F59E0B", "#7C3AED", "#DC2626", "#0891B2", "#DB2777", "#64748B" };

    /// <summary>
    /// Expected to hold "title", "subtitle", "labels", "series" and, optionally, "currency".
    /// </summary>
    [Parameter][EditorRequired] public JsonElement Def { get; set; }

    /// <summary>
    /// Rebuilt on every parameter set; a non-string JSON label keeps its raw JSON text, so the
    /// number 2024 becomes "2024".
    /// </summary>
    private List<string> _labels = new();
    private List<Series> _series = new();
    /// <summary>
    /// Expanded state of the ranked list; OnParametersSet does not reset it, so it survives a
    /// change of Def.
    /// </summary>
    private bool _all;

    /// <summary>
    /// True only when every label parses as a date, either in a general invariant format or as "MMM
    /// yy" like "Mar 24"; an empty label list is never a trend.
    /// </summary>
    private bool IsTrend => _labels.Count > 0 && _labels.All(l =>
        DateTime.TryParse(l, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
        || DateTime.TryParseExact(l, "MMM yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));

    /// A whole-vs-parts breakdown (amounts owed / cash and bank / bills needing action),
    /// recognised by the report title.
    private bool IsParts => (J.Str(Def, "title") ?? "").Contains("due", StringComparison.OrdinalIgnoreCase)
                            || (J.Str(Def, "title") ?? "").Contains("bills", StringComparison.OrdinalIgnoreCase)
                            || (J.Str(Def, "title") ?? "").Contains("Cash and bank", StringComparison.OrdinalIgnoreCase)
                            || (J.Str(Def, "title") ?? "").Contains("needing action", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// A donut also needs exactly one series, no more labels than palette colours, no negative
    /// value and a positive sum, so each slice's share of the total is well defined.
    /// </summary>
    private bool IsDonut => IsParts && _series.Count == 1 && _labels.Count <= Palette.Length
                            && _series[0].Values.All(v => v >= 0M) && _series[0].Values.Sum() > 0M;
    /// <summary>
    /// A single series that is neither a donut nor a date trend is listed by rank.
    /// </summary>
    private bool IsRanked => !IsDonut && _series.Count == 1 && !IsTrend;

    /// <summary>
    /// Only a literal JSON false for "currency" selects Fmt.Num; a missing property or any other
    /// value, such as 0 or "no", takes the Fmt.Compact path.
    /// </summary>
    private string Value(decimal v) =>
        !Def.TryGetProperty("currency", out var c) || c.ValueKind != JsonValueKind.False ? Fmt.Compact(v, true) : Fmt.Num(v);
    /// <summary>
    /// Invariant culture keeps a dot as the decimal mark in SVG attributes; for example 33.33333
    /// becomes "33.333".
    /// </summary>
    private static string N(decimal v) => v.ToString("0.###", CultureInfo.InvariantCulture);

    protected override void OnParametersSet()
    {
        // Without a "labels" array the list is empty, and BuildRenderTree then renders nothing.
        _labels = J.TryProp(Def, "labels", out var l) && l.ValueKind == JsonValueKind.Array
            ? l.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.String ? x.GetString() ?? "" : x.ToString()).ToList()
            : new List<string>();
		_series = new List<Series>();
        if (J.TryProp(Def, "series", out var s) && s.ValueKind == JsonValueKind.Array)
        {
            foreach (var it in s.EnumerateArray())
            {
                var name = J.Str(it, "name") ?? "";
                var vals = new List<decimal>();
                // Values come from the first array-valued property of each series object, whatever
                // its name; elements that are not numbers, or do not fit a decimal, count as 0.
                foreach (var p in it.EnumerateObject())
                    if (p.Value.ValueKind == JsonValueKind.Array) { vals = p.Value.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.Number && x.TryGetDecimal(out var d) ? d : 0M).ToList(); break; }
                // A series with no array property still gets added with an empty value list.
                _series.Add(new Series(name, vals));
            }
        }
    }

	/// <summary>
	/// Sequence numbers are fixed per code position and repeat inside loops, which is what Blazor's
	/// diffing expects; they must not be computed at run time.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
        // The title, subtitle and chart appear only when there is at least one label and one
        // series.
        if (_labels.Count > 0 && _series.Count > 0)
        {
            // Largest absolute value across all series, floored at 1: values 0.2 and 0.5 give max
            // 1, so bars reach 20% and 50%, and an all-zero chart never divides by zero.
            var max = Math.Max(1M, _series.SelectMany(x => x.Values).DefaultIfEmpty(0M).Max(v => Math.Abs(v)));
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "section-title");
            __builder.OpenElement(2, "span");
            __builder.AddContent(3, J.Str(Def, "title"));
            __builder.CloseElement();
            __builder.OpenElement(4, "span");
            __builder.AddAttribute(5, "class", "muted");
            __builder.AddAttribute(6, "style", "text-transform:none;letter-spacing:0");
            __builder.AddContent(7, J.Str(Def, "subtitle"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\r\n    ");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "card pad chart");
            if (IsDonut)
            {
                // IsDonut guarantees that total is positive, so the percentage divisions below are
                // safe.
                var total = _series[0].Values.Sum();
                // Running sum of the percentages already drawn, which places each arc after the
                // previous one.
                var acc = 0M;
                __builder.OpenElement(11, "div");
                __builder.AddAttribute(12, "class", "donut-row");
                __builder.OpenElement(13, "svg");
                __builder.AddAttribute(14, "class", "donut");
                __builder.AddAttribute(15, "viewBox", "0 0 42 42");
                __builder.AddAttribute(16, "role", "img");
                __builder.AddAttribute(17, "aria-label", J.Str(Def, "title"));
                // A radius of 15.915 gives a circumference of about 100, so stroke lengths can be
                // written directly in percent.
                __builder.AddMarkupContent(18, "<circle class=\"d-track\" cx=\"21\" cy=\"21\" r=\"15.915\"></circle>");
                for (var i = 0; i < _labels.Count && i < _series[0].Values.Count; i++)
                {
                    // For values 30 and 70, the total is 100: the first arc gets dasharray "30 70"
                    // and offset 25, the second gets "70 30" and offset -5.
                    var pct = _series[0].Values[i] / total * 100M;
                    // Zero slices draw no arc but still appear in the legend below with 0%.
                    if (pct <= 0M) continue;
                    __builder.OpenElement(19, "circle");
                    __builder.AddAttribute(20, "cx", "21");
                    __builder.AddAttribute(21, "cy", "21");
                    __builder.AddAttribute(22, "r", "15.915");
                    __builder.AddAttribute(23, "style", "stroke:" + Palette[i % Palette.Length]);
                    __builder.AddAttribute(24, "stroke-dasharray", N(pct) + " " + N(100M - pct));
                    // The offset of 25 moves the first arc a quarter turn to start at the top, and
                    // subtracting acc starts each later arc where the previous one ended.
                    __builder.AddAttribute(25, "stroke-dashoffset", N(25M - acc));
                    __builder.CloseElement();
                    acc += pct;
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(26, "\r\n                ");
                __builder.OpenElement(27, "div");
                __builder.AddAttribute(28, "class", "d-legend");
                // Legend rows use the same index-to-colour mapping as the arcs, so swatches match
                // their slices.
                for (var i = 0; i < _labels.Count && i < _series[0].Values.Count; i++)
                {
                    __builder.OpenElement(29, "div");
                    __builder.AddAttribute(30, "class", "d-row");
                    __builder.OpenElement(31, "i");
                    __builder.AddAttribute(32, "style", "background:" + Palette[i % Palette.Length]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(33, "\r\n                            ");
                    __builder.OpenElement(34, "span");
                    __builder.AddAttribute(35, "class", "d-name");
                    __builder.AddContent(36, _labels[i]);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(37, "\r\n                            ");
                    __builder.OpenElement(38, "b");
                    __builder.AddAttribute(39, "class", "num");
                    __builder.AddContent(40, Value(_series[0].Values[i]));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(41, "\r\n                            ");
                    __builder.OpenElement(42, "small");
                    __builder.AddAttribute(43, "class", "num");
                    // Percentages are rounded to whole numbers, so the rows may not add up to
                    // exactly 100.
                    __builder.AddContent(44, (_series[0].Values[i] / total * 100M).ToString("0", CultureInfo.InvariantCulture));
                    __builder.AddContent(45, "%");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                // The total row has empty i and small cells so it lines up with the swatch and
                // percentage columns above.
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "class", "d-row total");
                __builder.AddMarkupContent(48, "<i></i>");
                __builder.AddMarkupContent(49, "<span class=\"d-name\">Total</span>");
                __builder.OpenElement(50, "b");
                __builder.AddAttribute(51, "class", "num");
                __builder.AddContent(52, Value(total));
                __builder.CloseElement();
                __builder.AddMarkupContent(53, "<small></small>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (_labels.Count <= 14 && !IsRanked)
            {
                __builder.OpenElement(54, "div");
                __builder.AddAttribute(55, "class", "bars");
                for (var i = 0; i < _labels.Count; i++)
                {
                    // Copy of the loop index for the value lookups in this column.
                    var ci = i;
                    __builder.OpenElement(56, "div");
                    __builder.AddAttribute(57, "class", "bar-col");
                    __builder.OpenElement(58, "div");
                    __builder.AddAttribute(59, "class", "bar-pair");
                    // At most three series are drawn per column; any further series are ignored
                    // here and in the legend.
                    for (var k = 0; k < _series.Count && k < 3; k++)
                    {
                        // A series shorter than the label list shows 0 for the missing positions.
                        var v = ci < _series[k].Values.Count ? _series[k].Values[ci] : 0M;
                        __builder.OpenElement(60, "div");
                        // The second series gets the b2 class, and the third gets an inline
                        // gradient below, so all three can be told apart.
                        __builder.AddAttribute(61, "class", "bar " + (k == 1 ? "b2" : ""));
                        __builder.AddAttribute(62, "title", _series[k].Name + ": " + Fmt.Num(v));
                        // Height is the absolute value as a share of max, with a floor of 2% so
                        // zeros stay visible; -50 against a max of 200 draws at 25%.
                        __builder.AddAttribute(63, "style", "height:" + Math.Max(2M, Math.Abs(v) / max * 100M).ToString("0.#", CultureInfo.InvariantCulture) + "%" + (k == 2 ? ";background:linear-gradient(180deg,#FDBA74,#D97706)" : ""));
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(64, "\r\n                        ");
                    __builder.OpenElement(65, "div");
                    __builder.AddAttribute(66, "class", "bar-lbl");
                    // Column labels are cut to four characters, so "Mar 24" shows as "Mar ".
                    __builder.AddContent(67, Short(_labels[i]));
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            else
            {
                // Ranked list: top 5, or up to 20 when expanded.
                for (var i = 0; i < Math.Min(_all ? 20 : 5, _labels.Count); i++)
                {
                    // Only the first series is listed, in its given order; the code does no
                    // sorting.
                    var v = i < _series[0].Values.Count ? _series[0].Values[i] : 0M;
                    __builder.OpenElement(68, "div");
                    __builder.AddAttribute(69, "class", "hbar");
                    __builder.OpenElement(70, "div");
                    __builder.AddAttribute(71, "class", "hb-top");
                    __builder.OpenElement(72, "span");
                    __builder.AddAttribute(73, "class", "hb-name");
                    __builder.AddContent(74, _labels[i]);
                    __builder.CloseElement();
                    __builder.OpenElement(75, "span");
                    __builder.AddAttribute(76, "class", "bold num");
                    __builder.AddContent(77, Value(v));
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(78, "\r\n                    ");
                    __builder.OpenElement(79, "div");
                    __builder.AddAttribute(80, "class", "hb-track");
                    __builder.OpenElement(81, "div");
                    __builder.AddAttribute(82, "class", "hb-fill");
                    // Widths use the same scale as the bar heights: a share of max with a 2%
                    // floor.
                    __builder.AddAttribute(83, "style", "width:" + Math.Max(2M, Math.Abs(v) / max * 100M).ToString("0.#", CultureInfo.InvariantCulture) + "%");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                // The toggle appears only when there are more than five labels, which is when the
                // collapsed view hides rows.
                if (_labels.Count > 5)
                {
                    __builder.OpenElement(84, "button");
                    __builder.AddAttribute(85, "type", "button");
                    __builder.AddAttribute(86, "class", "chart-more");
                    // The callback is created with this as its receiver, so each click flips _all
                    // and the list re-renders at the new length.
                    __builder.AddAttribute(87, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _all = !_all));
                    // The count shown is the total number of labels, even though the expanded view
                    // stops at 20.
                    __builder.AddContent(88, _all ? "Show less" : $"Show more ({_labels.Count})");
                    __builder.CloseElement();
                }
            }
            // The legend shows only for bar columns, and only when there are several series or the
            // single series has a name.
            if (!IsDonut && !IsRanked && (_series.Count > 1 || !string.IsNullOrEmpty(_series[0].Name)))
            {
                __builder.OpenElement(89, "div");
                __builder.AddAttribute(90, "class", "legend");
                // The swatches match the bar styles: the second series uses class g, and the third
                // uses the orange that ends the bar gradient.
                for (var k = 0; k < _series.Count && k < 3; k++)
                {
                    __builder.OpenElement(91, "span");
                    __builder.OpenElement(92, "i");
                    __builder.AddAttribute(93, "class", k == 1 ? "g" : "");
                    // A null value makes Blazor omit the style attribute on the first two
                    // swatches.
                    __builder.AddAttribute(94, "style", k == 2 ? "background:#D97706" : null);
                    __builder.CloseElement();
                    __builder.AddContent(95, _series[k].Name);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
	}
    /// <summary>
    /// Keeps the first four characters of longer labels and returns shorter ones unchanged.
    /// </summary>
    private static string Short(string s) => s.Length > 4 ? s.Substring(0, 4) : s;
    /// <summary>
    /// Names and values as read from one series entry; Values may be shorter than the label list.
    /// </summary>
    private sealed record Series(string Name, List<decimal> Values);
}
