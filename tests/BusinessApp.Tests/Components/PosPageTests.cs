/*
 * Runs the POS screen against fake session, catalog, walk-in and bill endpoints, calling OnKey
 * directly as the page script would. A scan entry puts a line on the bill, two F10 presses settle
 * it in cash and save it, and the posted bill body is then checked for session, product, quantity
 * and payment.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;
using Bunit;

namespace BusinessApp.Tests.Components;

public class PosPageTests : PageTest
{
    /// <summary>The counter's keys arrive as the page script sends them, through OnKey.</summary>
    [Fact]
    public async Task Scanned_quantity_goes_on_the_bill_and_cash_payment_saves_it()
    {
        await SignInAsync();
        Api.On("GET /api/Pos/session/current", 200, Api.Ok(new { id = 9, counterId = 1, counterCode = "C1", cashierName = "Asha", status = "Open" }));
        Api.On("GET /api/Pos/products/catalog", 200, Api.Paged([new { id = 3, code = "B1", name = "Bolt", rate = 50m, taxPercent = 18m }]));
        Api.On("GET /api/Pos/customers/walkin", 200, Api.Ok(new { id = 1, name = "Walk-in", isWalkIn = true }));
        Api.On("POST /api/Pos/bills", 200, Api.Ok(new { id = 100, billNo = "C1-0001", isWalkIn = true, grandTotal = 118m }));

        var cut = Render<PosScreen>();
        // Billing is ready once the new bill has asked the page script to focus the scan box.
        cut.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "dpPos.focus" && Equals(i.Arguments[0], "pos-scan")), Wait);
        // Enter with 2*B1 in the scan box adds quantity 2 of code B1: 2 x 50 = 100, plus 18
        // percent tax, makes 118.
        await cut.InvokeAsync(() => cut.Instance.OnKey("Enter", false, false, false, "2*B1"));
        cut.WaitForAssertion(() => Assert.Contains("118.00", cut.Find(".pos-total").TextContent), Wait);
        Assert.Contains("Bolt", cut.Find(".pos-cart").TextContent);

        // The two F10 presses together are expected to pay the whole 118 in cash and post the
        // bill. After that, the returned bill number shows on screen.
        await cut.InvokeAsync(() => cut.Instance.OnKey("F10", false, false, false, ""));
        await cut.InvokeAsync(() => cut.Instance.OnKey("F10", false, false, false, ""));

        cut.WaitForAssertion(() => Assert.Contains("C1-0001", cut.Markup), Wait);
        var body = Api.Calls.Single(c => c.Method == "POST" && c.Path == "/api/Pos/bills").Body;
        Assert.Contains("\"sessionId\":9", body);
        Assert.Contains("\"productId\":3", body);
        Assert.Contains("\"quantity\":2", body);
        Assert.Contains("\"mode\":\"Cash\",\"amount\":118", body);
    }
}
