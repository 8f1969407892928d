/*
 * Opens the payment form for an inward receipt of 150 from party 40, passed through the query
 * string, then steps to settlement, auto-allocates and saves. It then checks which invoices were
 * offered and how the amount was split in the posted body.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Payments;
using Bunit;

namespace BusinessApp.Tests.Components;

public class PaymentFormPageTests : PageTest
{
    [Fact]
    public async Task Receipt_from_a_customer_is_allocated_oldest_invoice_first_and_saved()
    {
        await SignInAsync();
        Api.On("GET /api/Customer/40", 200, Api.Ok(new { id = 40, customerCode = "C1", legalName = "Asha Traders" }));
        // Invoice 4 belongs to party 41 and must not be offered. The other two are listed newest
        // first, so the allocation has to follow due date rather than list order.
        Api.On("GET /api/sales/invoices", 200, Api.Paged(
        [
            new { id = 6, documentNo = "INV-6", customerId = 40, balanceAmount = 100m, dueDate = "2026-12-01" },
            new { id = 5, documentNo = "INV-5", customerId = 40, balanceAmount = 80m, dueDate = "2026-11-01" },
            new { id = 4, documentNo = "INV-4", customerId = 41, balanceAmount = 50m, dueDate = "2026-10-01" },
        ]));
        Api.On("POST /api/payments", 200, Api.Ok(new { id = 77 }));

        Nav.NavigateTo("/payments/new?dir=Inward&party=40&amt=150");
        var cut = Render<PaymentForm>();
        cut.WaitForAssertion(() => Assert.Contains("Asha Traders", cut.Markup), Wait);
        Click(cut, "Next: Mode");
        Click(cut, "Next: Settle");
        cut.WaitForAssertion(() => Assert.Contains("INV-6", cut.Markup), Wait);
        Assert.DoesNotContain("INV-4", cut.Markup);
        Click(cut, "Auto-allocate");
        Click(cut, "Save payment");

        cut.WaitForAssertion(() => Assert.EndsWith("/payments/77", Nav.Uri), Wait);
        var body = Api.Calls.Single(c => c.Method == "POST" && c.Path == "/api/payments").Body;
        // Oldest due first: INV-5, due in November, takes its full 80. That leaves 150 - 80 = 70
        // for INV-6, whose balance of 100 stays partly open.
        Assert.Contains("\"invoiceId\":5,\"amount\":80", body);
        Assert.Contains("\"invoiceId\":6,\"amount\":70", body);
        Assert.Contains("\"paymentDirection\":\"Inward\"", body);
    }
}
