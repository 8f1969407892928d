/*
 * Builds the mobile home dashboard by hand in a render tree. It shows a greeting header, a plan
 * warning banner, quick-action buttons, a period selector with KPI tiles and charts, and a list of
 * recent sales invoices. On init it starts the recent-invoice fetch without awaiting it, then
 * awaits the dashboard load; changing the period or tapping refresh runs LoadAsync again. A
 * sequence counter drops the results of any load that a newer one has overtaken. Chart DTOs are
 * filtered by title and turned into JsonElements before they reach the Chart component.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

[Route("/home")]
public class Dashboard : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private AccessService Access { get; set; } = null!;
    [Inject] private AuthService Auth { get; set; } = null!;
    [Inject] private ISalesHttpService Sales { get; set; } = null!;
    [Inject] private IDashboardChartsHttpService Dash { get; set; } = null!;

    /// <summary>
    /// Each entry must match a case in Range by exact text, because any string Range does not
    /// recognise falls to its default and gets the this-month range.
    /// </summary>
    private static readonly string[] Periods = ["This month", "Last month", "This quarter", "This year", "Last 30 days"];
    private string _period = "This month";
    private bool _loading = true;
    private string? _error;
    private DashboardChartsResponse? _data;
    /// <summary>
    /// Holds the chosen home and sales charts as JSON elements, in render order; it is replaced
    /// only after a successful load.
    /// </summary>
    private List<JsonElement> _charts = new();
    /// <summary>
    /// Null means the invoices are still loading and shows the loading state; an empty list covers
    /// both no invoices and a failed fetch.
    /// </summary>
    private List<JsonElement>? _recent;
    /// <summary>
    /// Used as the key of NextUp, so every increment makes Blazor throw away that component and
    /// build a new instance on the next render.
    /// </summary>
    private int _refresh;
    /// <summary>
    /// Counts every LoadAsync call; each call remembers its own value so it can tell whether a
    /// later call has replaced it.
    /// </summary>
    private int _loadSeq;

    /// <summary>
    /// Hours 0–11 give morning, 12–16 afternoon and 17 onward evening; only the text before the
    /// first space of the display name is used.
    /// </summary>
    private string Greeting => (DateTime.Now.Hour < 12 ? "Good morning" : DateTime.Now.Hour < 17 ? "Good afternoon" : "Good evening")
                               + ", " + Auth.DisplayName.Split(' ')[0];

    private string? PlanNotice
    {
        get
        {
            // Grace is checked first, so a plan in grace shows that message even when an end date
            // is also set.
            if (Access.PlanInGrace) return "Your plan has ended and is running on grace days.";
            // Shows only when the end is 0 to 15 days ahead, inclusive: 10.5 days left shows the
            // date, while an end already passed and not in grace shows no banner.
            if (Access.PlanEndsUtc is { } end && (end - DateTime.UtcNow).TotalDays is >= 0 and <= 15)
                return $"Your plan ends on {end.ToLocalTime():dd MMM}.";
            return null;
        }
    }

    /// <summary>
    /// Keeps only the four creatable links whose titles match and shortens each title with a record
    /// copy; the order is whatever NavModel.Creatable returns.
    /// </summary>
    private IEnumerable<NavLink> Quick => NavModel.Creatable(Access)
        .Where(q => q.Title is "Sales Invoice" or "Receive Payment" or "Purchase Invoice" or "Scan a bill / quote")
        .Select(q => q with { Title = q.Title switch { "Sales Invoice" => "Invoice", "Receive Payment" => "Receive", "Purchase Invoice" => "Bill", _ => "Scan" } });

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Dashboard")));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", Greeting);
        builder.AddComponentParameter(8, "Subtitle", Auth.CompanyName);
        builder.AddComponentParameter(9, "ShowBack", false);
        builder.AddAttribute(10, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(11, "a");
            actions.AddAttribute(12, "class", "icon-btn");
            actions.AddAttribute(13, "aria-label", "Search");
            actions.AddAttribute(14, "href", "/search");
            actions.OpenComponent<Icon>(15);
            actions.AddComponentParameter(16, "Name", "search");
            actions.CloseComponent();
            actions.CloseElement();

            actions.OpenElement(18, "button");
            actions.AddAttribute(19, "class", "icon-btn");
            actions.AddAttribute(20, "aria-label", "Refresh");
            actions.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshAsync));
            actions.OpenComponent<Icon>(22);
            actions.AddComponentParameter(23, "Name", "refresh");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        // Read once, so the check and the text come from the same computed value.
        var notice = PlanNotice;
        if (notice is not null)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "banner warn mb");
            builder.OpenComponent<Icon>(26);
            builder.AddComponentParameter(27, "Name", "alert");
            builder.CloseComponent();
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "grow");
            builder.AddContent(30, notice);
            builder.CloseElement();
            // Only admins get the Renew button, which opens the billing address through the
            // platform launcher rather than navigating inside the app.
            if (Access.IsAdmin)
            {
                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "class", "btn btn-sm");
                builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Launcher.Default.OpenAsync(AppConfig.BillingUrl)));
                builder.AddContent(34, "Renew");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenComponent<NextUp>(35);
        // The key changes only in RefreshAsync, so NextUp keeps its state through period changes
        // and is recreated only on a manual refresh.
        builder.SetKey(_refresh);
        builder.CloseComponent();

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "quick-row");
        foreach (var q in Quick)
        {
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "type", "button");
            builder.AddAttribute(41, "class", "quick");
            // Each loop pass captures its own q, so each button navigates to its own link's Href.
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(q.Href)));
            builder.OpenElement(43, "span");
            builder.AddAttribute(44, "class", "t-ic " + q.Color);
            builder.OpenComponent<Icon>(45);
            builder.AddComponentParameter(46, "Name", q.Icon);
            builder.AddComponentParameter(47, "Size", 18);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(48, "span");
            builder.AddContent(49, q.Title);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "row between mb");
        builder.AddMarkupContent(53, "<div class=\"section-title\" style=\"margin:0\"><span>Business figures</span></div>");
        builder.OpenElement(54, "select");
        builder.AddAttribute(55, "class", "period");
        builder.AddAttribute(56, "aria-label", "Period");
        builder.AddAttribute(57, "value", _period);
        // The select's value is cast straight to string and handed to SetPeriod, which stores it
        // and reloads.
        builder.AddAttribute(58, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetPeriod((string)e.Value!)));
        foreach (var period in Periods)
        {
            builder.OpenElement(59, "option");
            builder.AddAttribute(60, "value", period);
            builder.AddContent(61, period);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // Only one of the skeleton, the error or the figures is shown; if nothing is loading,
        // there is no error and _data is null, this part renders nothing.
        if (_loading)
        {
            builder.AddMarkupContent(62, "<div class=\"skeleton\" style=\"height:150px;border-radius:20px\"></div>");
            builder.AddMarkupContent(63, "<div class=\"grid-2 mt\"><div class=\"skeleton\" style=\"height:96px\"></div><div class=\"skeleton\" style=\"height:96px\"></div><div class=\"skeleton\" style=\"height:96px\"></div><div class=\"skeleton\" style=\"height:96px\"></div></div><div class=\"skeleton mt\" style=\"height:20px;width:40%\"></div>");
            builder.AddMarkupContent(64, "<div class=\"grid-4 mt-s\"><div class=\"skeleton\" style=\"height:84px\"></div><div class=\"skeleton\" style=\"height:84px\"></div><div class=\"skeleton\" style=\"height:84px\"></div><div class=\"skeleton\" style=\"height:84px\"></div></div><div class=\"skeleton mt\" style=\"height:20px;width:40%\"></div><div class=\"skeleton mt-s\" style=\"height:180px\"></div><div class=\"skeleton mt\" style=\"height:20px;width:40%\"></div>");
            builder.OpenComponent<States>(65);
            builder.AddComponentParameter(66, "Mode", "loading");
            builder.AddComponentParameter(67, "Rows", 3);
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(68);
            builder.AddComponentParameter(69, "Mode", "error");
            builder.AddComponentParameter(70, "Message", _error);
            // Retry calls LoadAsync directly, so it reuses the current period and takes part in
            // the same sequence check.
            builder.AddComponentParameter(71, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_data is not null)
        {
            if (_data.Kpis.Count > 0)
            {
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "stats");
                foreach (var kpi in _data.Kpis)
                {
                    builder.OpenElement(74, "div");
                    builder.AddAttribute(75, "class", "stat");
                    builder.OpenElement(76, "span");
                    builder.AddContent(77, kpi.Label);
                    builder.CloseElement();
                    builder.OpenElement(79, "b");
                    builder.AddContent(80, FormatKpi(kpi));
                    builder.CloseElement();
                    if (kpi.ChangePct is { } change)
                    {
                        // A tile counts as good when the direction of the change matches
                        // HigherIsBetter: a 5 rise with HigherIsBetter false gets the "down" class
                        // but still shows ▲.
                        var good = change >= 0 == kpi.HigherIsBetter;
                        builder.OpenElement(81, "small");
                        // A change of exactly zero gets no colour class but still shows ▲.
                        builder.AddAttribute(82, "class", change == 0 ? "" : good ? "up" : "down");
                        builder.AddContent(83, change >= 0 ? "▲" : "▼");
                        builder.AddContent(84, " ");
                        // The "0.#" format keeps at most one decimal, so 12.34 becomes "12.3" and
                        // 8.0 becomes "8".
                        builder.AddContent(85, Math.Abs(change).ToString("0.#"));
                        builder.AddContent(86, "%");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenComponent<TodayCards>(87);
            builder.CloseComponent();

            // Charts render in list order, with the home charts first and then the sales charts.
            foreach (var chart in _charts)
            {
                builder.OpenComponent<Chart>(88);
                builder.AddComponentParameter(89, "Def", chart);
                builder.CloseComponent();
            }
        }

        // Uses the same permission check as OnInitializedAsync; without it _recent is never
        // filled, and the section is hidden too.
        if (Access.Can("sales"))
        {
            builder.AddMarkupContent(90, "<div class=\"section-title\"><span>Recent invoices</span><a href=\"/doc/sales-invoice\">See all</a></div>");
            if (_recent is null)
            {
                builder.OpenComponent<States>(91);
                builder.AddComponentParameter(92, "Mode", "loading");
                builder.AddComponentParameter(93, "Rows", 3);
                builder.CloseComponent();
            }
            else if (_recent.Count == 0)
            {
                builder.OpenElement(94, "div");
                builder.AddAttribute(95, "class", "card");
                builder.OpenComponent<States>(96);
                builder.AddComponentParameter(97, "Title", "No invoices yet");
                builder.AddComponentParameter(98, "Message", "Create your first sales invoice to see it here.");
                builder.AddComponentParameter(99, "IconName", "file-text");
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "card list dense");
                foreach (var inv in _recent)
                {
                    // J.First is given settlementStatus and then documentStatus; its result
                    // supplies both the badge text and its style class.
                    var status = J.First(inv, new[] { "settlementStatus", "documentStatus" });

                    builder.OpenElement(102, "button");
                    builder.AddAttribute(103, "class", "list-item");
                    // The invoice id is read from the JSON element when the item is clicked, not
                    // while the list is being built.
                    builder.AddAttribute(104, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo($"/doc/sales-invoice/{J.Int(inv, "id")}")));

                    builder.OpenElement(105, "span");
                    builder.AddAttribute(106, "class", "avatar info");
                    builder.OpenComponent<Icon>(107);
                    builder.AddComponentParameter(108, "Name", "file-text");
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(110, "span");
                    builder.AddAttribute(111, "class", "li-body");
                    builder.OpenElement(112, "span");
                    builder.AddAttribute(113, "class", "li-title");
                    builder.AddAttribute(114, "style", "display:block");
                    builder.AddContent(115, J.Str(inv, "customerName", "—"));
                    builder.CloseElement();
                    builder.OpenElement(117, "span");
                    builder.AddAttribute(118, "class", "li-sub");
                    builder.AddAttribute(119, "style", "display:block");
                    builder.AddContent(120, J.Str(inv, "documentNo"));
                    builder.AddMarkupContent(121, " · ");
                    // Fmt.Date is given the result of J.Date on documentDate.
                    builder.AddContent(122, Fmt.Date(J.Date(inv, "documentDate")));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(124, "span");
                    builder.AddAttribute(125, "class", "li-trail");
                    builder.OpenElement(126, "span");
                    builder.AddAttribute(127, "class", "li-amount");
                    builder.AddAttribute(128, "style", "display:block");
                    builder.AddContent(129, Fmt.Money(J.Dec(inv, "grandTotal"), true));
                    builder.CloseElement();
                    builder.OpenElement(131, "span");
                    builder.AddAttribute(132, "class", "badge " + Fmt.StatusClass(status));
                    builder.AddContent(133, status);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The discard starts the fetch without awaiting it, so invoices and figures load at the
        // same time; LoadRecentAsync asks for its own re-render when it is done.
        if (Access.Can("sales")) _ = LoadRecentAsync();
        await LoadAsync();
    }

    /// <summary>
    /// The key is bumped before the reload, so NextUp is rebuilt on the next render; recent
    /// invoices are not fetched again here.
    /// </summary>
    private async Task RefreshAsync() { _refresh++; await LoadAsync(); }

    private async Task SetPeriod(string p) { _period = p; await LoadAsync(); }

    private async Task LoadAsync()
    {
        // The error is cleared and the skeleton shown at once, before any await, so the old
        // figures disappear while the new ones load.
        _loading = true; _error = null;
        // For example, if load 1 (seq 1) is running when the user changes the period, load 2 sets
        // _loadSeq to 2; load 1 then returns at the check below and leaves _loading true until
        // load 2 finishes.
        var seq = ++_loadSeq;
        var (from, to) = Range(_period);
        // The home figures use the chosen range, while the sales call passes null dates and so
        // does not depend on the period; the two calls run one after the other.
        var res = await Dash.GetAsync("home", from, to);
        var sales = await Dash.GetAsync("sales", null, null);
        // A superseded load returns here without touching any state, so only the latest request
        // can change what is shown.
        if (seq != _loadSeq) return;

        _loading = false;
        // Only the home call decides between error and success; a failed sales call just adds no
        // sales charts, through ?. and ?? [].
        if (!res.Success || res.Data is null)
        {
            _error = J.Error(res, "Could not load the dashboard.");
            _data = null;
        }
        else
        {
            _data = res.Data;
            // Keeps three home charts and two sales charts chosen by exact title; a renamed title
            // makes that chart drop out without any warning.
            var all = _data.Charts.Where(c => c.Title is "Sales and purchases" or "Money due" or "Cash and bank")
                        .Concat(sales.Data?.Charts.Where(c => c.Title is "Top customers" or "Top products sold") ?? []);
            // Web serializer options are used for the elements handed to Chart, and the result
            // replaces the whole list.
            _charts = all.Select(c => JsonSerializer.SerializeToElement(c, JsonSerializerOptions.Web)).ToList();
        }
    }

    private async Task LoadRecentAsync()
    {
        var res = await Sales.GetSalesInvoicesAsync(null, 1, 5);
        // A failed fetch becomes an empty list, so the section shows the empty-state card instead
        // of loading forever.
        _recent = res.Success ? J.ToEls(res.Data) : new List<JsonElement>();
        // Needed because this runs outside the lifecycle's own render, and InvokeAsync moves the
        // re-render onto the renderer's context.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns an inclusive date pair based on the device's local date.
    /// </summary>
    private static (DateOnly from, DateOnly to) Range(string period)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        var start = new DateOnly(today.Year, today.Month, 1);
        switch (period)
        {
            // One month back from the first of this month up to the day before it, which gives the
            // whole previous month whatever its length.
            case "Last month": return (start.AddMonths(-1), start.AddDays(-1));
            // The quarter starts at month ((m−1)/3)*3+1, so month 8 gives (7/3)*3+1 = 7 and month
            // 3 gives 1.
            case "This quarter": return (new DateOnly(today.Year, ((today.Month - 1) / 3) * 3 + 1, 1), today);
            // The year runs from April 1: in months 1–3 it starts in the previous year's April,
            // and from April on in the current year's.
            case "This year": return (new DateOnly(today.Month < 4 ? today.Year - 1 : today.Year, 4, 1), today);
            // Minus 29 days, because both ends count, which makes 30 days including today.
            case "Last 30 days": return (today.AddDays(-29), today);
            // Covers "This month" and any period text that no case above matches.
            default: return (start, today);
        }
    }

    // The API ships the format with the number, so mobile never formats a percent as money.
    private static string FormatKpi(GalvoTro.Accounting.Model.DTOs.Intelligence.KpiValue k) => k.Format switch
    {
        "percent" => Fmt.Pct(k.Value),
        "number" => Fmt.Num(k.Value),
        "days" => $"{k.Value:0.#} d",
        _ => Fmt.Compact(k.Value, true),
    };
}
