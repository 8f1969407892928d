/*
 * Renders one JSON report object as stacked sections in a fixed order: KPI cards, shipped charts,
 * insight banners, summary numbers, a fallback ranking chart, one table per array of objects, and
 * a closing note. A section appears only when its property is present with the expected shape, and
 * nothing renders unless Data is a JSON object. Columns picks each table's columns, IsNumericCol
 * decides alignment, and Cell and Money turn values into text. The same column list feeds the CSV
 * export through ToCsv and Esc. TopChart builds a chart definition from the rows and hands it to
 * the same Chart component as the shipped ones. No state is kept beyond the parameters, so
 * everything is recomputed on each render.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// Renders a report envelope: KPI cards, shipped charts[], insights, summary scalars and one table per
/// row-array property (first = “rows”). Only what is present is shown; when no charts are shipped, a ranking
/// chart is built from the rows.
/// </summary>
public class ReportBody : ComponentBase
{
    /// <summary>
    /// The whole report envelope; any value kind other than Object renders an empty component.
    /// </summary>
    [Parameter, EditorRequired] public JsonElement Data { get; set; }
    /// <summary>
    /// The Export CSV button under each table is rendered only when a handler is attached; it
    /// receives a file name and the CSV text.
    /// </summary>
    [Parameter] public EventCallback<(string name, string csv)> OnShareCsv { get; set; }

    /// <summary>
    /// Top-level numeric properties with these names (matched ignoring case) are paging or range
    /// metadata and are kept out of the Summary section.
    /// </summary>
    private static readonly HashSet<string> SkipScalars = new(StringComparer.OrdinalIgnoreCase)
    {
        "from", "to", "fromDate", "toDate", "asOfDate", "page", "pageSize", "currentPage", "totalPages",
        "previousFrom", "previousTo", "ledgerAccountId"
    };

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Data.ValueKind != JsonValueKind.Object) return;

        // 1. KPI cards
        if (J.TryProp(Data, "kpis", out var kpis) && kpis.ValueKind == JsonValueKind.Array && kpis.GetArrayLength() > 0)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "stats");
            foreach (var k in kpis.EnumerateArray())
            {
                // Only a numeric changePct gets the arrow line; a string or null value counts as
                // no change data.
                var pct = J.TryProp(k, "changePct", out var p) && p.ValueKind == JsonValueKind.Number ? p.GetDecimal() : (decimal?)null;
                // A missing higherIsBetter defaults to true, and any present value other than JSON
                // false also counts as true.
                bool higherBetter = J.TryProp(k, "higherIsBetter", out var hb) ? hb.ValueKind != JsonValueKind.False : true;
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "stat");
                __builder.OpenElement(4, "span"); __builder.AddContent(5, J.Str(k, "label")); __builder.CloseElement();
                __builder.AddMarkupContent(6, "\r\n                    ");
                __builder.OpenElement(7, "b"); __builder.AddContent(8, KpiText(k)); __builder.CloseElement();
                if (pct is { } pv)
                {
                    __builder.OpenElement(9, "small");
                    // The arrow gives the direction and the class gives good or bad: a change of
                    // -12.5 with higherIsBetter false gives "up" (good) but the arrow ▼, and
                    // exactly 0 gets no class.
                    __builder.AddAttribute(10, "class", pv == 0 ? "" : (pv >= 0) == higherBetter ? "up" : "down");
                    __builder.AddContent(11, pv >= 0 ? "▲" : "▼");
                    __builder.AddContent(12, " ");
                    // The sign is already carried by the arrow, so only the magnitude is printed,
                    // e.g. -12.5 shows as "▼ 12.5%".
                    __builder.AddContent(13, Math.Abs(pv).ToString("0.#"));
                    __builder.AddContent(14, "%");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        // 2. Charts shipped with the report. Without them, the ranking chart below stands in.
        if (J.TryProp(Data, "charts", out var charts) && charts.ValueKind == JsonValueKind.Array)
            foreach (var c in charts.EnumerateArray())
            {
                // Each element of charts[] is passed as the chart definition unchanged.
                __builder.OpenComponent<Chart>(15);
                __builder.AddComponentParameter(16, "Def", c);
                __builder.CloseComponent();
            }

        // 3. Insights
        if (J.TryProp(Data, "insights", out var insights) && insights.ValueKind == JsonValueKind.Array && insights.GetArrayLength() > 0)
        {
            __builder.AddMarkupContent(17, "<div class=\"section-title\"><span>Insights</span></div>\r\n        ");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "stack");
            foreach (var i in insights.EnumerateArray())
            {
                // A missing severity, and any value other than danger, warning or success, falls
                // through to the info styling and icon.
                var sev = J.Str(i, "severity") ?? "info";
                __builder.OpenElement(20, "div");
                __builder.AddAttribute(21, "class", "banner " + (sev == "danger" ? "err" : sev == "warning" ? "warn" : sev == "success" ? "ok" : "info"));
                __builder.OpenComponent<Icon>(22);
                __builder.AddComponentParameter(23, "Name", sev == "danger" || sev == "warning" ? "alert" : sev == "success" ? "check-circle" : "info");
                __builder.CloseComponent();
                __builder.AddMarkupContent(24, "\r\n                    ");
                __builder.OpenElement(25, "div");
                __builder.OpenElement(26, "div"); __builder.AddAttribute(27, "class", "bold"); __builder.AddContent(28, J.Str(i, "title")); __builder.CloseElement();
                if (J.Has(i, "detail"))
                {
                    __builder.OpenElement(29, "div");
                    __builder.AddAttribute(30, "class", "small");
                    __builder.AddAttribute(31, "style", "opacity:.9");
                    __builder.AddContent(32, J.Str(i, "detail"));
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        // 4. Summary scalars (everything else at the top level that is a plain number)
        var scalars = Data.EnumerateObject().Where(p => IsSummaryScalar(p)).ToList();
        if (scalars.Count > 0)
        {
            __builder.AddMarkupContent(33, "<div class=\"section-title\"><span>Summary</span></div>\r\n        ");
            __builder.OpenElement(34, "div");
            __builder.AddAttribute(35, "class", "stats");
            foreach (var s in scalars)
            {
                __builder.OpenElement(36, "div");
                __builder.AddAttribute(37, "class", "stat");
                __builder.OpenElement(38, "span"); __builder.AddContent(39, Fmt.Humanize(s.Name)); __builder.CloseElement();
                __builder.AddMarkupContent(40, "\r\n                    ");
                __builder.OpenElement(41, "b"); __builder.AddContent(42, ScalarText(s)); __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        // 5. Ranking chart over the label + amount columns of the rows.
        if (TopChart() is { } tc) { __builder.OpenComponent<Chart>(43); __builder.AddComponentParameter(44, "Def", tc); __builder.CloseComponent(); }

        // 6. Row tables
        foreach (var arr in Data.EnumerateObject().Where(p =>
                     p.Value.ValueKind == JsonValueKind.Array && p.Name is not ("kpis" or "charts" or "insights") &&
                     p.Value.GetArrayLength() > 0 && p.Value[0].ValueKind == JsonValueKind.Object))
        {
            // Columns come from the first row only, so properties that appear only in later rows
            // are not shown.
            var cols = Columns(arr.Value);
            // Service-computed totals row, shown under the "rows" table.
            var totals = arr.Name == "rows" && J.TryProp(Data, "totals", out var tot) && tot.ValueKind == JsonValueKind.Object ? tot : (JsonElement?)null;
            __builder.OpenElement(45, "div");
            __builder.AddAttribute(46, "class", "section-title");
            __builder.OpenElement(47, "span"); __builder.AddContent(48, arr.Name == "rows" ? "Details" : Fmt.Humanize(arr.Name)); __builder.CloseElement();
            __builder.OpenElement(49, "span"); __builder.AddContent(50, arr.Value.GetArrayLength()); __builder.AddContent(51, " rows"); __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(52, "\r\n        ");
            __builder.OpenElement(53, "div");
            __builder.AddAttribute(54, "class", "card table-wrap");
            __builder.OpenElement(55, "table");
            __builder.AddAttribute(56, "class", "tbl");
            __builder.OpenElement(57, "thead");
            __builder.OpenElement(58, "tr");
            foreach (var col in cols)
            {
                __builder.OpenElement(59, "th");
                // IsNumericCol rescans up to five rows for every header and every cell, so the
                // header and body alignment always agree.
                __builder.AddAttribute(60, "class", IsNumericCol(arr.Value, col) ? "r" : "");
                __builder.AddContent(61, Fmt.Humanize(col));
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(62, "\r\n                ");
            __builder.OpenElement(63, "tbody");
            foreach (var row in arr.Value.EnumerateArray())
            {
                __builder.OpenElement(64, "tr");
                foreach (var col in cols)
                {
                    __builder.OpenElement(65, "td");
                    __builder.AddAttribute(66, "class", IsNumericCol(arr.Value, col) ? "r" : "");
                    __builder.AddContent(67, Cell(row, col));
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            if (totals is { } tot2)
            {
                __builder.OpenElement(68, "tfoot");
                __builder.OpenElement(69, "tr");
                for (int ti = 0; ti < cols.Count; ti++)
                {
                    __builder.OpenElement(70, "td");
                    __builder.AddAttribute(71, "class", IsNumericCol(arr.Value, cols[ti]) ? "r" : "");
                    // The first column always shows the "Total" label, even if totals carries a
                    // number for it; totals that are missing or not numbers leave blank cells.
                    __builder.AddContent(72, ti == 0 ? "Total"
                        : J.TryProp(tot2, cols[ti], out var tv) && tv.ValueKind == JsonValueKind.Number ? Money(cols[ti], tv.GetDecimal()) : "");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();

            if (OnShareCsv.HasDelegate)
            {
                __builder.OpenElement(73, "div");
                __builder.AddAttribute(74, "class", "mt-s");
                __builder.OpenElement(75, "button");
                __builder.AddAttribute(76, "class", "btn btn-sm");
                // The lambda captures this iteration's array and columns, so each button exports
                // its own table, and the CSV is built only when clicked.
                __builder.AddAttribute(77, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, () => OnShareCsv.InvokeAsync(ToCsv(arr.Value, cols))));
                __builder.OpenComponent<Icon>(78);
                __builder.AddComponentParameter(79, "Name", "download");
                __builder.AddComponentParameter(80, "Size", 16);
                __builder.CloseComponent();
                __builder.AddContent(81, " Export CSV");
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

        // 7. Note
        if (J.Has(Data, "note"))
        {
            __builder.OpenElement(82, "div");
            __builder.AddAttribute(83, "class", "banner info mt");
            __builder.OpenComponent<Icon>(84);
            __builder.AddComponentParameter(85, "Name", "info");
            __builder.CloseComponent();
            __builder.OpenElement(86, "span");
            __builder.AddContent(87, J.Str(Data, "note"));
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }

    private JsonElement? TopChart()
    {
        // Only when the report itself didn’t ship charts[].
        if (J.TryProp(Data, "charts", out var charts) && charts.ValueKind == JsonValueKind.Array && charts.GetArrayLength() > 0) return null;
        // At least two rows whose first element is an object are needed; a single row gives no
        // ranking.
        if (!J.TryProp(Data, "rows", out var rows) || rows.ValueKind != JsonValueKind.Array || rows.GetArrayLength() < 2 || rows[0].ValueKind != JsonValueKind.Object) return null;
        var cols = Columns(rows);
        // The label column is the first one ending in "name" regardless of case, such as
        // "customerName".
        var name = cols.FirstOrDefault(c => c.EndsWith("name", StringComparison.OrdinalIgnoreCase));
        // Candidates are tried in the array's priority order, not column order: with both "total"
        // and "amount" present, "amount" wins because it comes earlier in the list.
        var amount = new[] { "outstanding", "totalAmount", "netAmount", "amount", "grandTotal", "total", "value", "balance" }.Select(w => cols.FirstOrDefault(c => c.Equals(w, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(c => c != null);
        if (name == null || amount == null) return null;
        // A row without the label column gets an empty label, which counts as a label value in the
        // duplicate check below.
        var pairs = rows.EnumerateArray().Select(r => (label: J.Str(r, name) ?? "", value: J.Dec(r, amount))).ToList();
        // Negative amounts, repeated labels or all-zero amounts make a poor ranking; the table carries those reports.
        if (pairs.Any(x => x.value < 0) || pairs.Select(x => x.label).Distinct().Count() != pairs.Count || pairs.All(x => x.value == 0)) return null;
        // The ranking shows at most ten bars, largest first; equal values keep their row order
        // because LINQ ordering is stable.
        var top = pairs.OrderByDescending(x => x.value).Take(10).ToList();
        // The anonymous object serializes to the same definition shape Chart reads from a shipped
        // charts[] element, with a single unnamed dataset.
        return JsonSerializer.SerializeToElement(new { title = "Biggest by " + Fmt.Humanize(amount).ToLowerInvariant(), subtitle = "From the rows below", labels = top.Select(x => x.label), datasets = new[] { new { label = "", data = top.Select(x => x.value) } } });
    }

    private static bool IsSummaryScalar(JsonProperty p) =>
        p.Value.ValueKind == JsonValueKind.Number && !SkipScalars.Contains(p.Name) && !p.Name.EndsWith("Id", StringComparison.Ordinal);

    /// <summary>
    /// Values are formatted as money unless the name contains "count" in any case, which gives a
    /// plain number; a value that does not fit a decimal shows as 0.
    /// </summary>
    private static string ScalarText(JsonProperty p) => Fmt.Money(p.Value.TryGetDecimal(out var d) ? d : 0, true) is var money && !p.Name.Contains("count", StringComparison.OrdinalIgnoreCase) ? money : Fmt.Num(p.Value.TryGetDecimal(out var n) ? n : 0);

    /// <summary>
    /// An absent or unknown format falls to the compact money form; "days" prints one optional
    /// decimal, so 2.5 gives "2.5 d" and 30 gives "30 d".
    /// </summary>
    private static string KpiText(JsonElement k) => J.Str(k, "format") switch
    {
        "percent" => Fmt.Pct(J.Dec(k, "value")),
        "number" => Fmt.Num(J.Dec(k, "value")),
        "days" => $"{J.Dec(k, "value"):0.#} d",
        _ => Fmt.Compact(J.Dec(k, "value"), true)
    };

    /// <summary>
    /// Only scalar properties of the first element become columns, capped at 14; numeric names
    /// ending in "Id" and the exact name "id" are dropped, but a string-valued "…Id" column is
    /// kept.
    /// </summary>
    private static List<string> Columns(JsonElement arr) => arr[0].EnumerateObject()
        .Where(p => p.Value.ValueKind is JsonValueKind.String or JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False or JsonValueKind.Null)
        .Where(p => !p.Name.EndsWith("Id", StringComparison.Ordinal) || p.Value.ValueKind != JsonValueKind.Number)  // id columns are noise on a mobile table
        .Where(p => p.Name != "id")
        .Select(p => p.Name).Take(14).ToList();

    /// <summary>
    /// The first of up to five rows that holds a number or a string decides; nulls, booleans and
    /// missing values are skipped, and no decision means left-aligned text.
    /// </summary>
    private static bool IsNumericCol(JsonElement arr, string col)
    {
        foreach (var r in arr.EnumerateArray().Take(5))
            if (J.TryProp(r, col, out var v)) { if (v.ValueKind == JsonValueKind.Number) return true; if (v.ValueKind == JsonValueKind.String) return false; }
        return false;
    }

    private static string Cell(JsonElement row, string col)
    {
        if (!J.TryProp(row, col, out var v)) return "";
        return v.ValueKind switch
        {
            JsonValueKind.Number => Money(col, v.GetDecimal()),
            JsonValueKind.True => "Yes",
            JsonValueKind.False => "No",
            JsonValueKind.String => v.GetString() is { Length: 10 or 19 } d && d[4] == '-' && d[7] == '-' && DateOnly.TryParse(d[..10], CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt) ? Fmt.Date(dt) : v.GetString() ?? "",
            _ => ""
        };
    }

    /// Money formatter that knows column dimensions (a rate/percent/qty is not money).
    private static string Money(string col, decimal v)
    {
        var c = col.ToLowerInvariant();
        // Rate-like columns print the plain number, with "%" unless the name holds "rate" without
        // "pct": "taxRate" gives no sign, "marginPct" and "growthRatePct" get "%".
        if (c.Contains("pct") || c.Contains("percent") || c.EndsWith("rate") || c.Contains("share")) return Fmt.Num(v) + (c.Contains("rate") && !c.Contains("pct") ? "" : "%");
        // Checked after the percent rule, so a name matching both, like "sharePct", still gets
        // "%".
        if (c.Contains("qty") || c.Contains("quantity") || c.Contains("count") || c.Contains("days") || c.Contains("units") || c.Contains("orders")) return Fmt.Num(v);
        return Fmt.Money(v, false);
    }

    private static (string name, string csv) ToCsv(JsonElement arr, List<string> cols)
    {
        var sb = new StringBuilder();
        // Headers use the same humanized names as the table, but values below are not formatted
        // the way the table shows them.
        sb.AppendLine(string.Join(",", cols.Select(c => Esc(Fmt.Humanize(c)))));
        foreach (var r in arr.EnumerateArray())
            sb.AppendLine(string.Join(",", cols.Select(c => Esc(J.TryProp(r, c, out var v) ? (v.ValueKind == JsonValueKind.Number ? v.GetRawText() : v.ValueKind == JsonValueKind.String ? v.GetString() ?? "" : v.ValueKind == JsonValueKind.True ? "Yes" : v.ValueKind == JsonValueKind.False ? "No" : "") : ""))));
        // Every table is exported under the same file name.
        return ("report.csv", sb.ToString());
    }

    /// <summary>
    /// A value is quoted only if it holds a comma, a double quote or a newline, and inner quotes
    /// are doubled: a"b becomes "a""b".
    /// </summary>
    private static string Esc(string s) => s.Contains(',') || s.Contains('"') || s.Contains('\n') ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
}
