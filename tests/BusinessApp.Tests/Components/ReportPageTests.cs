/*
 * Renders the sales-by-customer report view. It checks that the fetched rows are shown and that
 * the default range starts on the first day of the current month.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Reports;
using Bunit;

namespace BusinessApp.Tests.Components;

public class ReportPageTests : PageTest
{
    [Fact]
    public async Task Sales_by_customer_loads_this_month_and_shows_its_rows()
    {
        await SignInAsync();
        Api.On("GET /api/reports/sales-by-customer", 200,
            Api.Paged([new { customerId = 40, customerName = "Asha Traders", invoiceCount = 3, totalAmount = 1180m }]));

        var cut = Render<ReportView>(p => p.Add(x => x.Key, "sales-by-customer"));

        cut.WaitForAssertion(() => Assert.Contains("Asha Traders", cut.Markup), Wait);
        var today = DateTime.Today;
        // fromDate is expected as the current year and month followed by -01. It is read from the
        // latest request to the endpoint, so an earlier request with another range would not
        // satisfy it.
        Assert.Contains($"fromDate={today:yyyy-MM}-01", Api.Calls.Last(c => c.Path == "/api/reports/sales-by-customer").Query);
    }
}
