/*
 * A Blazor page at /reports that lets the user choose one of the reports in ReportService.All and
 * a date range, runs it through ReportService.RunAsync, and shows the resulting ReportTable with
 * CSV and PDF downloads. Choosing a report, a preset or a date all end in Load, which reruns the
 * report and replaces _table. If the run fails, _table becomes null and only the report tiles are
 * drawn. A download hands the current table to BillOutput, opens the saved file with
 * AppPlatform.RevealAsync and shows its path through UiState.
 */
namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

/// <summary>Reports page — pick a report, pick the dates, download.</summary>
[Route("/reports")]
public class Reports : ComponentBase
{
    /// <summary>
    /// Report key sent to RunAsync on the first load and highlighted as the selected tile.
    /// </summary>
    private string _key = "daily";
    private string _preset = "Month";
    /// <summary>
    /// _from and _to are set by UsePreset from OnInitializedAsync before any report runs.
    /// </summary>
    private DateOnly _from;
    private DateOnly _to;
    /// <summary>
    /// Null before the first successful run and after any failed one. While it is null, the page
    /// shows only the tiles.
    /// </summary>
    private ReportTable? _table;

    [Inject] private ReportService Service { get; set; } = default!;
    [Inject] private BillOutput Output { get; set; } = default!;
    [Inject] private UiState Ui { get; set; } = default!;

    /// <summary>
    /// Gives the order of the preset buttons. Each entry must match an arm in UsePreset's switch,
    /// or it falls through to the Month range.
    /// </summary>
    private static readonly string[] Presets = ["Today", "Week", "Month", "Last month", "Year"];

    /// <summary>The little icon next to each report's name.</summary>
    private static string GroupIcon(string group)
        => group switch { "Tax" => "shield", "Purchase" => "cart", "Stock" => "package", "Money" => "rupee", _ => "chart" };

    protected override Task OnInitializedAsync() => UsePreset(_preset);

    /// <summary>
    /// Sets both dates from today's date, then reruns the report. Week is seven days inclusive, so
    /// on the 15th it runs from the 9th to the 15th. Last month runs from the first of the previous
    /// month to the day before the first of this month, so month length and leap years come out
    /// right. Year starts on 1 April: in February it starts on 1 April of the previous year, and in
    /// May on 1 April of this year.
    /// </summary>
    private Task UsePreset(string preset)
    {
        _preset = preset;
        var today = DateOnly.FromDateTime(DateTime.Today);
        var (from, to) = preset switch
        {
            "Today" => (today, today),
            "Week" => (today.AddDays(-6), today),
            "Last month" => (new DateOnly(today.Year, today.Month, 1).AddMonths(-1), new DateOnly(today.Year, today.Month, 1).AddDays(-1)),
            "Year" => (new DateOnly(today.Month < 4 ? today.Year - 1 : today.Year, 4, 1), today),
            _ => (new DateOnly(today.Year, today.Month, 1), today),  // Month — and the safe default
        };
        _from = from;
        _to = to;
        return Load();
    }

    /// <summary>Editing a date by hand means "whatever this is" — turn the preset off.</summary>
    private Task Custom()
    {
        // The empty string matches no button, so no preset is highlighted. The hand-edited dates
        // are kept as they are.
        _preset = "";
        return Load();
    }

    private Task Pick(string key)
    {
        _key = key;
        return Load();
    }

    /// <summary>
    /// Shared by every change of report or dates. The handlers are created with
    /// EventCallback.Factory on this component, so the page re-renders after the returned task
    /// completes. No explicit StateHasChanged is needed.
    /// </summary>
    private async Task Load()
    {
        try
        {
            _table = await Service.RunAsync(_key, _from, _to);
        }
        catch (Exception ex)
        {
            // Clearing the table hides the toolbar and the old results, so a stale result is never
            // shown under a new choice.
            _table = null;
            Ui.Error(ex.Message);
        }
    }

    /// <summary>
    /// Heading text passed only to the PDF. Reports that do not use dates are labelled with today's
    /// date instead of the chosen range.
    /// </summary>
    private string Period => _table?.Report?.UsesDates == true ? $"{_from:dd-MM-yyyy} to {_to:dd-MM-yyyy}" : $"As on {DateTime.Today:dd-MM-yyyy}";

    /// <summary>
    /// The null-forgiving _table! holds because these buttons are rendered only when a table
    /// exists, and they are disabled when it has no rows.
    /// </summary>
    private Task Csv() => Save(() => Output.ReportCsvAsync(_table!));
    private Task Pdf() => Save(() => Output.ReportPdfAsync(_table!, Period));

    /// <summary>
    /// The write delegate returns the saved path. A failure in writing or in revealing the file
    /// shows the error and skips the "Saved" message.
    /// </summary>
    private async Task Save(Func<Task<string>> write)
    {
        try
        {
            var path = await write();
            await AppPlatform.RevealAsync(path);
            Ui.Show("Saved: " + path);
        }
        catch (Exception ex) { Ui.Error(ex.Message); }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Report tiles
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tiles");
        builder.AddAttribute(2, "style", "margin-bottom:14px");
        // The sequence numbers repeat on each pass and no key is set, so Blazor matches tiles by
        // position.
        foreach (var r in ReportService.All)
        {
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "tile-btn " + (_key == r.Key ? "on" : ""));
            // The foreach variable is new on each pass, so each tile's lambda picks its own
            // report.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Pick(r.Key)));
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "dot");
            builder.OpenComponent<Icon>(9);
            builder.AddComponentParameter(10, "Name", GroupIcon(r.Group));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n            ");
            builder.OpenElement(12, "span");
            builder.OpenElement(13, "b");
            builder.AddContent(14, r.Title);
            builder.CloseElement();
            builder.AddMarkupContent(15, "<br>");
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "small muted");
            builder.AddContent(18, r.Description);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        var table = _table;
        // Without a table there is no toolbar or result section, only the tiles above.
        if (table == null) return;

        // Toolbar: presets, dates, downloads
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "toolbar");
        // Preset buttons and date inputs appear only for dated reports. The download buttons
        // always appear.
        if (table.Report.UsesDates)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "seg");
            foreach (var preset in Presets)
            {
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "type", "button");
                builder.AddAttribute(25, "class", _preset == preset ? "on" : "");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UsePreset(preset)));
                builder.AddContent(27, preset);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n            ");
            builder.OpenElement(29, "input");
            builder.AddAttribute(30, "type", "date");
            builder.AddAttribute(31, "value", BindConverter.FormatValue(_from, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The binder parses the date input's yyyy-MM-dd value into a DateOnly. Each edit
            // reruns the report at once and turns off the preset highlight through Custom.
            builder.AddAttribute(32, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly value) =>
            {
                _from = value;
                return Custom();
            }, _from, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Marks value as the attribute this onchange updates, so the renderer keeps the
            // input's displayed date in step with _from.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(33, "\n            ");
            builder.OpenElement(34, "input");
            builder.AddAttribute(35, "type", "date");
            builder.AddAttribute(36, "value", BindConverter.FormatValue(_to, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(37, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly value) =>
            {
                _to = value;
                return Custom();
            }, _to, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "right");
        builder.OpenElement(40, "button");
        builder.AddAttribute(41, "type", "button");
        builder.AddAttribute(42, "class", "btn");
        // With zero rows both downloads are disabled, so Csv and Pdf never run on an empty table.
        builder.AddAttribute(43, "disabled", table.Rows.Count == 0);
        builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Csv));
        builder.OpenComponent<Icon>(45);
        builder.AddComponentParameter(46, "Name", "download");
        builder.CloseComponent();
        builder.AddContent(47, "CSV (Excel)");
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n            ");
        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "type", "button");
        builder.AddAttribute(51, "class", "btn");
        builder.AddAttribute(52, "disabled", table.Rows.Count == 0);
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Pdf));
        builder.OpenComponent<Icon>(54);
        builder.AddComponentParameter(55, "Name", "file");
        builder.CloseComponent();
        builder.AddContent(56, "PDF");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(57, "\n    ");

        // Result table
        builder.OpenElement(58, "section");
        builder.AddAttribute(59, "class", "card table-card");
        builder.OpenElement(60, "table");
        builder.OpenElement(61, "thead");
        builder.OpenElement(62, "tr");
        foreach (var column in table.Columns)
        {
            builder.OpenElement(63, "th");
            builder.AddAttribute(64, "class", column.Numeric ? "num" : "");
            builder.AddContent(65, column.Title);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(66, "\n            ");
        builder.OpenElement(67, "tbody");
        // The page draws at most 1000 rows. The exports receive the whole table, as the note at
        // the end says.
        foreach (var row in table.Rows.Take(1000))
        {
            builder.OpenElement(68, "tr");
            // Each cell takes its alignment class from Columns by index. Rows, and Totals below,
            // must not have more entries than Columns.
            for (int i = 0; i < row.Length; i++)
            {
                builder.OpenElement(69, "td");
                builder.AddAttribute(70, "class", table.Columns[i].Numeric ? "num" : "");
                builder.AddContent(71, row[i]);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        var totals = table.Totals;
        // The totals footer appears only when the report supplies totals and there is at least one
        // row.
        if (totals != null && table.Rows.Count > 0)
        {
            builder.OpenElement(72, "tfoot");
            builder.OpenElement(73, "tr");
            for (int i = 0; i < totals.Length; i++)
            {
                builder.OpenElement(74, "td");
                builder.AddAttribute(75, "class", table.Columns[i].Numeric ? "num" : "");
                builder.AddContent(76, totals[i]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        if (table.Rows.Count == 0)
        {
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "empty");
            builder.OpenComponent<Icon>(79);
            builder.AddComponentParameter(80, "Name", "chart");
            builder.CloseComponent();
            builder.AddMarkupContent(81, "<div>Nothing to show for this choice.</div>");
            builder.CloseElement();
        }
        // Shown only when rows were cut off by the 1000-row limit above, and it reports the full
        // count.
        if (table.Rows.Count > 1000)
        {
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "empty small");
            builder.AddContent(84, "The first 1000 rows are shown. The CSV and PDF have all ");
            builder.AddContent(85, table.Rows.Count);
            builder.AddContent(86, ".");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
