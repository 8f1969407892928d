/*
 * Renders a card for one Insights report key. It has a data-freshness line, three chip buttons
 * (toggle help, refresh, open the data page), a banner naming required needs that have no data,
 * and an optional help panel listing every need as Missing or Available. After the first render it
 * loads the status once from IBiDataHttpService.GetStatusAsync, and the Refresh chip calls
 * RefreshAsync on the same service. Both results pass through Show, which stores the status and
 * recomputes the missing needs from the (Table, Kind) pairs present. Only a successful refresh
 * notifies the host through OnRefreshed; a failed one raises an error toast.
 */
using GalvoTro.Accounting.Model.DTOs.Intelligence;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// The help + "what we read, ask or upload" strip under an Insights report. Tells the director
/// exactly which ledger kinds the report needs and flags the missing ones, so they never have to
/// guess why a question is unanswered. It also shows how fresh the books data is, and refreshes it.
/// </summary>
public class BiHelp : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private IBiDataHttpService Data { get; set; } = default!;

    /// <summary>The report key.</summary>
    [Parameter, EditorRequired] public string Key { get; set; } = "";

    /// <summary>Raised after the books data was refreshed, so the host can reload its report.</summary>
    [Parameter] public EventCallback OnRefreshed { get; set; }

    /// <summary>
    /// Looked up again from Key on every access. It is null when the catalog has no entry for Key,
    /// which hides both the banner and the help panel.
    /// </summary>
    private BiReportInfo? Report => BiReportCatalog.Find(Key);
    /// <summary>
    /// Null until a status has been loaded. It selects between "Checking data…" and "No accounting
    /// data copied yet" when no refresh time is known.
    /// </summary>
    private BiDataStatus? _status;
    /// <summary>
    /// Empty until Show runs. Afterwards it holds the report's needs that have no matching data,
    /// required or optional.
    /// </summary>
    private List<BiReportNeed> _missing = new();
    private bool _open;
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card pad mb");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.AddAttribute(4, "style", "justify-content:space-between;gap:8px;flex-wrap:wrap");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "small muted");
        // A loaded status with no LastRefreshedUtc falls to the else branch and reads "No
        // accounting data copied yet".
        if (_status?.LastRefreshedUtc is DateTime refreshed)
        {
            builder.AddContent(7, "Data as of ");
            builder.OpenElement(8, "b");
            // Converted from UTC to device local time and shown as day, short month and 12-hour
            // time with AM/PM.
            builder.AddContent(9, refreshed.ToLocalTime().ToString("dd MMM, h:mm tt"));
            builder.CloseElement();
            // The null-forgiving operator is sound here because the pattern match above only
            // succeeds when _status is non-null.
            builder.AddContent(10, _status!.BooksChangedSince ? " · books changed since" : "");
        }
        else
        {
            builder.AddContent(11, _status is null ? "Checking data…" : "No accounting data copied yet");
        }
        builder.CloseElement();
        builder.AddMarkupContent(12, "\r\n        ");

        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "row");
        builder.AddAttribute(15, "style", "gap:6px");

        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "class", "chip");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _open = !_open; }));
        builder.AddAttribute(19, "aria-expanded", _open ? "true" : "false");
        builder.OpenComponent<Icon>(20);
        builder.AddComponentParameter(21, "Name", "info");
        builder.CloseComponent();
        builder.AddContent(22, " Help");
        builder.CloseElement();
        builder.AddMarkupContent(23, "\r\n            ");

        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "chip");
        // Disabled while a refresh is in flight, so repeated taps cannot start overlapping
        // refreshes.
        builder.AddAttribute(26, "disabled", _busy);
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshAsync));
        builder.OpenComponent<Icon>(28);
        builder.AddComponentParameter(29, "Name", "refresh");
        builder.CloseComponent();
        builder.AddContent(30, " ");
        builder.AddContent(31, _busy ? "Refreshing…" : "Refresh");
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n            ");

        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "class", "chip");
        builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/reports/insights-data")));
        builder.OpenComponent<Icon>(36);
        builder.AddComponentParameter(37, "Name", "download");
        builder.CloseComponent();
        builder.AddContent(38, " Data");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // The banner needs the report, a loaded status and at least one missing need marked
        // Required. Missing optional needs appear only in the help panel.
        if (Report is not null && _status is not null && _missing.Any(n => n.Required))
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "banner info mt-s");
            builder.OpenComponent<Icon>(41);
            builder.AddComponentParameter(42, "Name", "alert");
            builder.CloseComponent();
            builder.OpenElement(43, "span");
            builder.AddContent(44, "No data yet for: ");
            builder.OpenElement(45, "b");
            builder.AddContent(46, string.Join("; ", _missing.Where(n => n.Required).Select(n => n.What)));
            builder.CloseElement();
            builder.AddContent(47, ". Enter it in the books and refresh, or upload it.");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Copied into a local so the panel and its loop use a single catalog lookup.
        var report = Report;
        if (_open && report is not null)
        {
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "mt-s");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "bold");
            builder.AddContent(52, report.Question);
            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n            ");
            builder.OpenElement(54, "p");
            builder.AddAttribute(55, "class", "small");
            builder.AddContent(56, report.HowToRead);
            builder.CloseElement();
            foreach (var need in report.Needs)
            {
                // Membership in _missing decides the badge text and its warn/ok class.
                var missing = _missing.Contains(need);
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "small");
                builder.AddAttribute(59, "style", "margin-bottom:6px");
                builder.OpenElement(60, "span");
                builder.AddAttribute(61, "class", "badge " + (missing ? "warn" : "ok"));
                builder.AddContent(62, missing ? "Missing" : "Available");
                builder.CloseElement();
                builder.AddMarkupContent(63, "\r\n                    ");
                builder.OpenElement(64, "b");
                builder.AddContent(65, need.What);
                builder.CloseElement();
                builder.AddContent(66, need.Required ? "" : " (optional)");
                builder.AddMarkupContent(67, "\r\n                    ");
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "muted");
                // Each need shows its kinds joined by commas, then an em dash, then its Columns
                // text.
                builder.AddContent(70, string.Join(", ", need.KindList));
                builder.AddMarkupContent(71, " — ");
                builder.AddContent(72, need.Columns);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>The first render loads the data status, so the help strip shows it at once.</summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Later renders never refetch; from then on the status changes only through RefreshAsync.
        if (!firstRender)
        {
            return;
        }
        // Runs after the first render, so the strip first paints "Checking data…" and then
        // updates.
        var cached = await Data.GetStatusAsync();
        if (cached.Success && cached.Data is not null)
        {
            Show(cached.Data);
        }
        // OnAfterRenderAsync does not re-render by itself, so this call is what shows the loaded
        // status. It runs even when the call failed.
        StateHasChanged();
    }

    private void Show(BiDataStatus status)
    {
        _status = status;
        // Builds the set of (Table, Kind) pairs that have data; BiReportCatalog.Missing checks the
        // report's needs against this set.
        var present = status.Kinds.Select(k => (k.Table, k.Kind)).ToHashSet();
        // Without a catalog entry for Key there is nothing to check, so the missing list is
        // emptied.
        _missing = Report is null
            ? new List<BiReportNeed>()
            : BiReportCatalog.Missing(Report, present).ToList();
    }

    private async Task RefreshAsync()
    {
        // The click EventCallback re-renders at the first await, so the button shows "Refreshing…"
        // and is disabled while the service call runs.
        _busy = true;
        var result = await Data.RefreshAsync();
        // Cleared on both success and failure, so the button is enabled again after the re-render
        // that follows the handler.
        _busy = false;
        if (result.Success && result.Data is not null)
        {
            Show(result.Data);
            // Show runs first, so the strip already reflects the new status when the host reloads
            // its report.
            await OnRefreshed.InvokeAsync();
        }
        else
        {
            // A failed refresh keeps the previous status and missing list and only reports the
            // service's message.
            Toasts.Error(result.Message);
        }
    }
}
