/*
 * Fetches one set of shop figures from InsightsService when the page first initialises and draws
 * them as key-figure cards, a daily sale bar chart, a best-seller list with relative meters,
 * next-step suggestions and a list of stock running out. Nothing is rendered until that fetch
 * completes. The figures are not fetched again while the component lives, so they show the moment
 * of loading. Each section reads from the one _data snapshot; empty lists get a placeholder
 * message, except the running-out list, which hides its whole section.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

[Route("/dashboard")]
public class Dashboard : ComponentBase
{
    [Inject] private InsightsService Insights { get; set; } = default!;
    /// <summary>
    /// Written as Core.Dashboard because inside this class the bare name Dashboard means the page
    /// component itself. It stays null until OnInitializedAsync has finished.
    /// </summary>
    private Core.Dashboard? _data;

    protected override async Task OnInitializedAsync()
    {
        // Runs once per component instance; the render that happens while this awaits sees _data
        // as null, and Blazor renders again once it completes.
        _data = await Insights.DashboardAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var data = _data;
        // An empty render is the loading state; no spinner or message is shown.
        if (data is null)
        {
            return;
        }

        // key figures
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "kpis");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card kpi");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "tile");
        builder.OpenComponent<Icon>(6);
        builder.AddComponentParameter(7, "Name", "rupee");
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddMarkupContent(9, "<span>Today's sale</span>");
        builder.OpenElement(10, "b");
        builder.AddMarkupContent(11, "₹ ");
        // Today's total shows two decimals with N2, while yesterday's figure below is rounded to
        // whole rupees with N0.
        builder.AddContent(12, data.TodaySale.ToString("N2"));
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n            ");
        builder.OpenElement(14, "small");
        // Equal values count as up, so a day with no sale after another day with no sale is marked
        // up, not down.
        builder.AddAttribute(15, "class", data.TodaySale >= data.YesterdaySale ? "up" : "down");
        builder.AddMarkupContent(16, "Yesterday ₹ ");
        builder.AddContent(17, data.YesterdaySale.ToString("N0"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n        ");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "card kpi");
        builder.OpenElement(21, "span");
        builder.AddAttribute(22, "class", "tile good");
        builder.OpenComponent<Icon>(23);
        builder.AddComponentParameter(24, "Name", "file");
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(25, "div");
        builder.AddMarkupContent(26, "<span>Bills today</span>");
        builder.OpenElement(27, "b");
        builder.AddContent(28, data.TodayBills);
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n            ");
        builder.OpenElement(30, "small");
        builder.AddAttribute(31, "class", "muted");
        // The bill count is checked first so the average never divides by zero; for example, 1,500
        // across 4 bills shows Average ₹ 375.
        builder.AddContent(32, data.TodayBills > 0 ? $"Average ₹ {data.TodaySale / data.TodayBills:N0}" : "No bill yet");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n        ");

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "card kpi");
        builder.OpenElement(36, "span");
        builder.AddAttribute(37, "class", "tile");
        builder.OpenComponent<Icon>(38);
        builder.AddComponentParameter(39, "Name", "trending");
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(40, "div");
        builder.AddMarkupContent(41, "<span>This month</span>");
        builder.OpenElement(42, "b");
        builder.AddMarkupContent(43, "₹ ");
        builder.AddContent(44, data.MonthSale.ToString("N0"));
        builder.CloseElement();
        builder.AddMarkupContent(45, "\n            ");
        builder.OpenElement(46, "small");
        builder.AddAttribute(47, "class", "muted");
        builder.AddMarkupContent(48, "Purchases ₹ ");
        builder.AddContent(49, data.MonthPurchase.ToString("N0"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\n        ");

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "card kpi");
        builder.OpenElement(53, "span");
        builder.AddAttribute(54, "class", "tile warn");
        builder.OpenComponent<Icon>(55);
        builder.AddComponentParameter(56, "Name", "users");
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(57, "div");
        builder.AddMarkupContent(58, "<span>To receive</span>");
        builder.OpenElement(59, "b");
        builder.AddMarkupContent(60, "₹ ");
        builder.AddContent(61, data.ToReceive.ToString("N0"));
        builder.CloseElement();
        builder.AddMarkupContent(62, "\n            ");
        builder.OpenElement(63, "small");
        builder.AddAttribute(64, "class", "muted");
        builder.AddMarkupContent(65, "To pay ₹ ");
        builder.AddContent(66, data.ToPay.ToString("N0"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // Closes the key-figure row; the chart and the lists below sit in a separate split layout.
        builder.CloseElement();

        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "split");
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "grow stack");

        // sale chart
        builder.OpenElement(71, "section");
        builder.AddAttribute(72, "class", "card");
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "card-head");
        builder.AddMarkupContent(75, "<h3>Sale, last 14 days</h3>");
        builder.OpenElement(76, "span");
        builder.AddAttribute(77, "class", "right muted small");
        builder.AddMarkupContent(78, "₹ ");
        // The header total adds every entry in Days, so it matches the bars drawn below.
        builder.AddContent(79, data.Days.Sum(x => x.Sale).ToString("N0"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(80, "\n                ");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "bars");
        // Max throws on an empty sequence, so Days must hold at least one entry; the floor of 1
        // keeps an all-zero period from dividing by zero and leaves every bar at 0px.
        var maxSale = Math.Max(1m, data.Days.Max(x => x.Sale));
        foreach (var day in data.Days)
        {
            builder.OpenElement(83, "div");
            // A bar is marked today when its date equals DateTime.Today on the machine running
            // this code; other bars keep the class string "bar " with a trailing space.
            builder.AddAttribute(84, "class", "bar " + (day.Date == DateOnly.FromDateTime(DateTime.Today) ? "today" : ""));
            builder.AddAttribute(85, "title", $"{day.Date:dd MMM}: ₹ {day.Sale:N2}, {day.Bills} bill(s)");
            builder.OpenElement(86, "i");
            // Heights scale so the best day is 130px; with a best day of 2,000, a 500 day gives
            // 500 / 2000 × 130 = 32.5, which the int cast cuts to 32.
            builder.AddAttribute(87, "style", "height:" + (int)(day.Sale / maxSale * 130) + "px");
            builder.CloseElement();
            builder.OpenElement(88, "span");
            // Only the day of the month labels each bar; the full date, sale and bill count are in
            // the title tooltip.
            builder.AddContent(89, day.Date.Day);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(90, "\n            ");

        // best sellers
        builder.OpenElement(91, "section");
        builder.AddAttribute(92, "class", "card");
        builder.AddMarkupContent(93, "<div class=\"card-head\"><h3>Best sellers, last 30 days</h3></div>");
        foreach (var item in data.Top)
        {
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "list-row");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "grow");
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "row between");
            builder.OpenElement(100, "b");
            builder.AddContent(101, item.Name);
            builder.CloseElement();
            builder.OpenElement(102, "span");
            builder.AddAttribute(103, "class", "small");
            // The 0.### format shows up to three decimals and drops trailing zeros, so 2.500
            // prints as 2.5 and 3 prints as 3.
            builder.AddContent(104, item.Quantity.ToString("0.###"));
            builder.AddMarkupContent(105, " sold · ₹ ");
            builder.AddContent(106, item.Value.ToString("N0"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(107, "\n                            ");
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "meter");
            builder.OpenElement(110, "i");
            // Each meter is a share of the first entry's value, which counts as 100%; with 8,000
            // first and 2,000 here, the width is 25%. Top[0] is read only inside the loop, so an
            // empty list never reaches it, and Math.Max keeps a first value of zero from dividing
            // by zero.
            builder.AddAttribute(111, "style", "width:" + (int)(item.Value / Math.Max(1m, data.Top[0].Value) * 100) + "%");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        // Drawn after the loop; with no items the card holds only its heading and this message.
        if (data.Top.Count == 0)
        {
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "empty");
            builder.OpenComponent<Icon>(114);
            builder.AddComponentParameter(115, "Name", "chart");
            builder.CloseComponent();
            builder.AddMarkupContent(116, "<div>Best sellers appear after your first bills.</div>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(117, "\n\n        ");

        // suggestions
        builder.OpenElement(118, "div");
        builder.AddAttribute(119, "class", "aside stack");
        builder.OpenElement(120, "section");
        builder.AddAttribute(121, "class", "card");
        builder.AddMarkupContent(122, "<div class=\"card-head\"><h3>What to do next</h3></div>");
        foreach (var suggestion in data.Suggestions)
        {
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "list-row");
            builder.OpenElement(125, "span");
            // Tone is added to the class list as given, so its value alone decides how the dot is
            // styled.
            builder.AddAttribute(126, "class", "dot " + suggestion.Tone);
            builder.OpenComponent<Icon>(127);
            builder.AddComponentParameter(128, "Name", suggestion.Icon);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(129, "\n                        ");
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "grow");
            builder.OpenElement(132, "b");
            builder.AddContent(133, suggestion.Title);
            builder.CloseElement();
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "small muted");
            builder.AddContent(136, suggestion.Detail);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(137, "\n                        ");
            builder.OpenElement(138, "a");
            builder.AddAttribute(139, "class", "btn sm");
            // Each suggestion is a plain link to its Link address, so acting on one navigates away
            // from the dashboard.
            builder.AddAttribute(140, "href", suggestion.Link);
            builder.AddContent(141, suggestion.Action);
            builder.CloseElement();
            builder.CloseElement();
        }
        if (data.Suggestions.Count == 0)
        {
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "empty");
            builder.OpenComponent<Icon>(144);
            builder.AddComponentParameter(145, "Name", "check");
            builder.CloseComponent();
            builder.AddMarkupContent(146, "<div>Nothing is waiting for you.</div>");
            builder.CloseElement();
        }
        // Closes the suggestions card; the running-out card, when present, follows it inside the
        // same aside column.
        builder.CloseElement();

        // items running out
        if (data.Reorder.Count > 0)
        {
            builder.OpenElement(147, "section");
            builder.AddAttribute(148, "class", "card");
            builder.AddMarkupContent(149, "<div class=\"card-head\"><h3>Running out</h3><span class=\"right muted small\">at the recent pace</span></div>");
            foreach (var hint in data.Reorder)
            {
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "list-row");
                builder.OpenElement(152, "div");
                builder.AddAttribute(153, "class", "grow");
                builder.OpenElement(154, "b");
                builder.AddContent(155, hint.Name);
                builder.CloseElement();
                builder.OpenElement(156, "div");
                builder.AddAttribute(157, "class", "small muted");
                builder.AddContent(158, hint.Stock.ToString("0.###"));
                builder.AddMarkupContent(159, " left · ");
                // PerDay prints with up to two decimals and drops trailing zeros, so 1.25 stays
                // 1.25 and 3.00 prints as 3.
                builder.AddContent(160, hint.PerDay.ToString("0.##"));
                builder.AddContent(161, " a day");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(162, "\n                            ");
                builder.OpenElement(163, "span");
                // The badge turns bad when DaysLeft is 0 and warn otherwise, while its text checks
                // Stock first: Stock 0 with DaysLeft 0 shows Out, Stock 3 with DaysLeft 0 shows
                // Today, and Stock 10 with DaysLeft 4 shows 4 day(s).
                builder.AddAttribute(164, "class", "badge " + (hint.DaysLeft == 0 ? "bad" : "warn"));
                builder.AddContent(165, hint.Stock <= 0 ? "Out" : hint.DaysLeft == 0 ? "Today" : $"{hint.DaysLeft} day(s)");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        // Closes the aside column and then the split layout opened before the chart.
        builder.CloseElement();
        builder.CloseElement();
    }
}
