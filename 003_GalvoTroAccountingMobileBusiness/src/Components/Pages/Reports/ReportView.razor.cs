/*
 * Shows one report, chosen by the route key, and reloads it whenever the user changes the period,
 * the custom dates or the picked lookup record. OnParametersSetAsync resets all page state when
 * the key changes, finds the definition in the catalog, picks a default period and calls
 * LoadAsync. Every input handler updates _range or _pickId and then calls LoadAsync, which numbers
 * each request so that only the newest result is applied. BuildRenderTree shows one state at a
 * time: a pick prompt, the loading state, an error or the report body. Loaded data can be shared
 * as a server-built PDF through the captured ShareSheet, or as a CSV produced by ReportBody.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Reports;

/// <summary>Renders any report by its key, with period and lookup inputs.</summary>
[Route("/reports/{Key}")]
public class ReportView : ComponentBase
{
    /// <summary>
    /// These option values are also the cases matched by Range. "Custom" has no case there, and
    /// SetPeriod never passes it to Range, so choosing it keeps the current range.
    /// </summary>
    private static readonly string[] Periods =
    {
        "This month", "Last month", "This quarter", "This year", "Last 30 days", "Custom",
    };

    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private IApiClient Api { get; set; } = default!;
    [Inject] private ShareService Share { get; set; } = default!;
    [Inject] private ReportCatalog Catalog { get; set; } = default!;

    [Parameter] public string Key { get; set; } = "";

    private string _period = "This month";
    private DateRange _range = Range("This month");
    private ReportDef? _def;
    // Which report this instance has loaded; a new key resets the page.
    private string? _loadedKey;
    /// <summary>
    /// Starts true so that a render before the first load finishes shows the loading state instead
    /// of an empty body.
    /// </summary>
    private bool _loading = true;
    // Counts load requests; only the newest one may apply its result.
    private int _loadVersion;
    private JsonElement? _data;
    private string? _error;
    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it is unset until the
    /// first render. SharePdf checks it for null.
    /// </summary>
    private ShareSheet _share = default!;
    // Lookup-driven reports only: the user's choice, used on every request and in the
    // shared report's title.
    private int? _pickId;
    private string? _pickName;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, _def?.Title ?? "Report");
        }));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page");

        builder.OpenComponent<PageHeader>(5);
        builder.AddComponentParameter(6, "Title", _def?.Title ?? "Report");
        // As-of reports show only the end date. Ranged reports show from–to with an en dash.
        builder.AddComponentParameter(7, "Subtitle", _def == null
            ? null
            : _def.AsOfOnly
                ? "As on " + Fmt.Date(_range.To)
                : Fmt.Date(_range.From) + " – " + Fmt.Date(_range.To));
        builder.AddComponentParameter(8, "BackHref", "/reports");
        builder.AddAttribute(9, "Actions", (RenderFragment)(actions =>
        {
            // The share button appears only while report data is held. A failed load or a new pick
            // clears _data and hides it.
            if (_data.HasValue)
            {
                actions.OpenElement(10, "button");
                actions.AddAttribute(11, "class", "icon-btn");
                actions.AddAttribute(12, "aria-label", "Share report");
                actions.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SharePdf));
                actions.OpenComponent<Icon>(14);
                actions.AddComponentParameter(15, "Name", "share");
                actions.CloseComponent();
                actions.CloseElement();
            }

            actions.OpenElement(16, "button");
            actions.AddAttribute(17, "class", "icon-btn");
            actions.AddAttribute(18, "aria-label", "Refresh");
            // Refresh goes through LoadAsync like every other input, so it also takes a new
            // version number and makes any older request stale.
            actions.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            actions.OpenComponent<Icon>(20);
            actions.AddComponentParameter(21, "Name", "refresh");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        if (_def == null)
        {
            builder.OpenComponent<States>(22);
            builder.AddComponentParameter(23, "Title", "Unknown report");
            builder.AddComponentParameter(24, "IconName", "search");
            builder.CloseComponent();
        }
        else
        {
            if (_def.Pick is { } kind)
            {
                builder.OpenComponent<LookupField>(25);
                builder.AddComponentParameter(26, "Kind", kind);
                builder.AddComponentParameter(27, "Label", PickLabel(kind));
                builder.AddComponentParameter(28, "Value", _pickId);
                builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<int?>(this, PickAsync));
                // ValueChanged stores the id and reloads. This callback only keeps the display
                // name, which SharePdf appends to the PDF title.
                builder.AddComponentParameter(30, "OnPicked", EventCallback.Factory.Create<LookupItem>(this, item =>
                {
                    _pickName = item?.Name;
                }));
                builder.AddComponentParameter(31, "Required", true);
                // Keying by report key makes Blazor build a fresh LookupField when the route moves
                // to another report, instead of reusing the old instance and its state.
                builder.SetKey(_def.Key);
                builder.CloseComponent();
            }

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row between mb");
            builder.OpenElement(34, "span");
            builder.AddAttribute(35, "class", "muted small");
            builder.AddContent(36, _def.AsOfOnly ? "Balances as on the chosen date" : "Figures of the chosen period");
            builder.CloseElement();
            builder.OpenElement(37, "select");
            builder.AddAttribute(38, "class", "period");
            builder.AddAttribute(39, "aria-label", "Period");
            builder.AddAttribute(40, "value", _period);
            // The select's value is cast straight to string; every option value is one of the
            // Periods entries.
            builder.AddAttribute(41, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetPeriod((string)e.Value!)));
            foreach (var period in Periods)
            {
                builder.OpenElement(42, "option");
                builder.AddAttribute(43, "value", period);
                builder.AddContent(44, period);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // As-of reports hide the From input and label the single date "As on". Changing either
            // input reloads right away.
            if (_period == "Custom")
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "form-grid mb");
                if (!_def.AsOfOnly)
                {
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, "class", "field");
                    builder.AddAttribute(49, "style", "margin-bottom:6px");
                    builder.AddMarkupContent(50, "<label>From</label>");
                    builder.OpenElement(51, "input");
                    builder.AddAttribute(52, "type", "date");
                    builder.AddAttribute(53, "class", "input");
                    // HTML date inputs use the yyyy-MM-dd form, so both the value and the parse in
                    // SetFrom and SetTo use the invariant culture.
                    builder.AddAttribute(54, "value", _range.From.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    builder.AddAttribute(55, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetFrom(e.Value?.ToString())));
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "field");
                builder.AddAttribute(58, "style", "margin-bottom:6px");
                builder.OpenElement(59, "label");
                builder.AddContent(60, _def.AsOfOnly ? "As on" : "To");
                builder.CloseElement();
                builder.OpenElement(61, "input");
                builder.AddAttribute(62, "type", "date");
                builder.AddAttribute(63, "class", "input");
                builder.AddAttribute(64, "value", _range.To.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.AddAttribute(65, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetTo(e.Value?.ToString())));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_def.IsBi)
            {
                builder.OpenComponent<BiHelp>(66);
                // Passes the key with its first three characters removed, the length of "bi-". For
                // example, "bi-sales" becomes "sales".
                builder.AddComponentParameter(67, "Key", _def.Key.Substring("bi-".Length));
                builder.AddComponentParameter(68, "OnRefreshed", EventCallback.Factory.Create(this, LoadAsync));
                builder.SetKey(_def.Key);
                builder.CloseComponent();
            }

            // The pick prompt is checked before _loading because LoadAsync returns early, setting
            // _loading to false, whenever a pick is required but missing.
            if (_def.Pick.HasValue && !_pickId.HasValue)
            {
                builder.OpenComponent<States>(69);
                builder.AddComponentParameter(70, "Title", "Choose to continue");
                builder.AddComponentParameter(71, "Message", "The report appears as soon as you pick one.");
                builder.AddComponentParameter(72, "IconName", "search");
                builder.CloseComponent();
            }
            else if (_loading)
            {
                builder.OpenComponent<States>(73);
                builder.AddComponentParameter(74, "Mode", "loading");
                builder.AddComponentParameter(75, "Rows", 4);
                builder.CloseComponent();
            }
            else if (_error != null)
            {
                builder.OpenComponent<States>(76);
                builder.AddComponentParameter(77, "Mode", "error");
                builder.AddComponentParameter(78, "Message", _error);
                builder.AddComponentParameter(79, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
                builder.CloseComponent();
            }
            else if (_data is { } data)
            {
                builder.OpenComponent<ReportBody>(80);
                builder.AddComponentParameter(81, "Data", data);
                builder.AddComponentParameter(82, "OnShareCsv", EventCallback.Factory.Create<(string, string)>(this, ShareCsv));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();

        builder.OpenComponent<ShareSheet>(83);
        builder.AddComponentReferenceCapture(84, value => _share = (ShareSheet)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor calls this on every parameter update. The _loadedKey check means a re-render with the
    /// same Key does not reset the pick or reload. As-of reports default to the financial year so
    /// far, and other reports to the current month. For an unknown key, LoadAsync is skipped and
    /// the "Unknown report" state renders.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_loadedKey == Key)
        {
            return;
        }

        _loadedKey = Key;
        _pickId = null;
        _pickName = null;
        _data = null;
        _error = null;
        _def = Catalog.Find(Key);
        _period = _def is { AsOfOnly: true } ? "This year" : "This month";
        _range = Range(_period);
        if (_def != null)
        {
            await LoadAsync();
        }
        else
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Choosing "Custom" only reveals the date inputs. The range and data stay as they were until a
    /// date is edited.
    /// </summary>
    private async Task SetPeriod(string period)
    {
        _period = period;
        if (period != "Custom")
        {
            _range = Range(period);
            await LoadAsync();
        }
    }

    private async Task SetFrom(string? value)
    {
        // An empty or unparsable value is ignored, so the range and the shown data stay unchanged.
        if (DateOnly.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var from))
        {
            _range = _range with { From = from };
            await LoadAsync();
        }
    }

    private async Task SetTo(string? value)
    {
        if (DateOnly.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
        {
            _range = _range with { To = to };
            await LoadAsync();
        }
    }

    private async Task LoadAsync()
    {
        // The counter is incremented before the early returns, so even a call that loads nothing
        // makes any request already in flight stale.
        var version = ++_loadVersion;
        if (_def == null)
        {
            return;
        }

        if (_def.Pick.HasValue && !_pickId.HasValue)
        {
            _loading = false;
            return; // the first report load happens once a choice is made
        }

        _loading = true;
        _error = null;
        // Renders the loading state now, because the component would otherwise re-render only
        // after this handler's task finishes.
        StateHasChanged();

        // A definition with LoadFor receives the picked record's id along with the range.
        // Otherwise Load receives just the range.
        var result = _def.LoadFor != null
            ? await _def.LoadFor(_range, _pickId!.Value)
            : await _def.Load(_range);
        // Drops a stale result. For example, picking "Last month" takes version 3 and then "This
        // year" takes version 4. If version 3's reply arrives last, it is discarded, and version
        // 4's call decides _loading, _error and _data.
        if (version != _loadVersion) return;
        _loading = false;
        if (!result.Success)
        {
            // A failure clears _data, so the error state shows and the share button disappears.
            _error = result.Message;
            _data = null;
            return;
        }

        _data = result.Data;
    }

    /// <summary>
    /// Any kind other than Customer, Vendor or Ledger is labelled "Bank account".
    /// </summary>
    private static string PickLabel(LookupKind kind) => kind switch
    {
        LookupKind.Customer => "Customer",
        LookupKind.Vendor => "Vendor",
        LookupKind.Ledger => "Ledger",
        _ => "Bank account",
    };

    private async Task PickAsync(int? id)
    {
        _pickId = id;
        // Clears the previous record's figures first so they are never shown, or shared, under the
        // new pick.
        _data = null;
        await LoadAsync();
    }

    private async Task SharePdf()
    {
        // Needs a definition, loaded data and the captured sheet. A click before any of these
        // exist does nothing.
        if (_def == null || _data is not { } data || _share == null)
        {
            return;
        }

        // The PDF subtitle uses a plain hyphen, while the on-screen subtitle uses an en dash.
        var title = _pickName == null ? _def.Title : _def.Title + " - " + _pickName;
        var subtitle = _def.AsOfOnly
            ? "As on " + Fmt.Date(_range.To)
            : Fmt.Date(_range.From) + " - " + Fmt.Date(_range.To);
        // The sheet receives a factory rather than bytes, so the PDF is requested from the API
        // only when the sheet invokes it. The request body carries the title, subtitle and the raw
        // report JSON. The file name replaces spaces with underscores and adds the local date as
        // yyyyMMdd.
        await _share.OpenAsync(
            () => Api.PostForBytesAsync("api/report-center/pdf", new { title, subtitle, data }),
            $"{title.Replace(' ', '_')}_{DateTime.Now:yyyyMMdd}.pdf",
            title + " (" + subtitle + ")",
            $"Please find the {title} report ({subtitle}).",
            null);
    }

    private async Task ShareCsv((string Name, string Content) file)
    {
        // Prepends the UTF-8 byte order mark that UTF8Encoding(true) supplies, ahead of the CSV
        // text encoded as UTF-8.
        var bytes = new UTF8Encoding(true).GetPreamble()
            .Concat(Encoding.UTF8.GetBytes(file.Content))
            .ToArray();
        // If no definition is loaded, the title part is empty and the name starts with an
        // underscore.
        var fileName = $"{_def?.Title.Replace(' ', '_')}_{DateTime.Now:yyyyMMdd}.csv";
        // A false return from the share service is reported as an error toast. Nothing is retried.
        if (!await Share.ShareFileAsync(bytes, fileName, fileName))
        {
            Toasts.Error("Couldn't open the share sheet.");
        }
    }

    // The financial year runs April-March.
    private static DateRange Range(string period)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        var monthStart = new DateOnly(today.Year, today.Month, 1);
        // Examples: for "This quarter" in August, (8 - 1) / 3 * 3 + 1 = 7, so the range starts on
        // 1 July. For "This year" in February, the month is below 4, so the range starts on 1
        // April of the previous year. "Last 30 days" goes back 29 days, so together with today it
        // covers 30 days. "Last month" runs from the first of the previous month to the day before
        // this month starts. "This month" and any unmatched value, including "Custom", run from
        // the first of this month to today.
        return period switch
        {
            "Last month" => new DateRange(monthStart.AddMonths(-1), monthStart.AddDays(-1)),
            "This quarter" => new DateRange(new DateOnly(today.Year, (today.Month - 1) / 3 * 3 + 1, 1), today),
            "This year" => new DateRange(new DateOnly(today.Month < 4 ? today.Year - 1 : today.Year, 4, 1), today),
            "Last 30 days" => new DateRange(today.AddDays(-29), today),
            _ => new DateRange(monthStart, today),
        };
    }
}
