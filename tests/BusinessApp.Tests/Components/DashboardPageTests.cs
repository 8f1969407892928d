/*
 * Renders the Dashboard page against fake chart and invoice endpoints. It checks that the home
 * KPIs render, that a separate sales-area chart request is made, and that the recent invoice list
 * appears.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;
using Bunit;

namespace BusinessApp.Tests.Components;

public class DashboardPageTests : PageTest
{
    [Fact]
    public async Task Dashboard_shows_the_home_figures_and_recent_invoices()
    {
        await SignInAsync();
        // The charts handler answers by query. area=home gets one KPI in the days format, and any
        // other area gets empty KPI and chart lists.
        Api.On("GET /api/dashboard/charts", r => (200, Api.Ok(r.Query.Contains("area=home")
            ? new { kpis = new[] { new { label = "Debtor days", value = 12m, format = "days" } }, charts = Array.Empty<object>() }
            : new { kpis = Array.Empty<object>(), charts = Array.Empty<object>() })));
        Api.On("GET /api/sales/invoices", 200, Api.Paged([new { id = 5, documentNo = "INV-5", customerName = "Asha Traders", grandTotal = 118m }]));

        var cut = Render<Dashboard>();

        // A value of 12 in the days format is expected to render as "12 d" inside the stats block.
        cut.WaitForAssertion(() => Assert.Contains("12 d", cut.Find(".stats").TextContent), Wait);
        Assert.Contains("Debtor days", cut.Find(".stat").TextContent);
        Assert.Contains(Api.Calls, c => c.Path == "/api/dashboard/charts" && c.Query.Contains("area=sales"));
        cut.WaitForAssertion(() => Assert.Contains("INV-5", cut.Find(".list-item").TextContent), Wait);
    }
}
