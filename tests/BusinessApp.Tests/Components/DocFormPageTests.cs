/*
 * Drives the DocForm page through its steps for a sales invoice and checks the totals and request
 * bodies the fake Api records. The steps are party and warehouse lookups, an item sheet, review,
 * and save. The second test loads an existing invoice, flips the intra-state switch and saves from
 * the first step, which checks that the totals are recomputed from the loaded lines. Pick and the
 * inherited Click both wait for their elements, because the page loads its lookups asynchronously.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Docs;
using Bunit;

namespace BusinessApp.Tests.Components;

public class DocFormPageTests : PageTest
{
    [Fact]
    public async Task Sales_invoice_form_adds_a_picked_product_line_and_totals_it()
    {
        await SignInAsync();
        Api.On("GET /api/Customer", 200, Api.Paged([new { id = 40, customerCode = "C1", legalName = "Asha Traders" }]));
        Api.On("GET /api/CommercialMasters/warehouses", 200, Api.Paged([new { id = 2, warehouseName = "Main store", warehouseCode = "W1" }]));
        Api.On("GET /api/CommercialMasters/products", 200, Api.Paged([new { id = 3, productName = "Bolt", productCode = "B1" }]));
        Api.On("GET /api/CommercialMasters/products/3", 200, Api.Ok(new { id = 3, productName = "Bolt", productCode = "B1" }));

        var cut = Render<DocForm>(p => p.Add(x => x.Key, "sales-invoice"));
        // On the first step, lookup 0 is the customer and lookup 1 is the warehouse.
        Pick(cut, 0, "Asha Traders");
        Pick(cut, 1, "Main store");
        Click(cut, "Next: Items");
        Click(cut, "+ Add item");
        // -1 opens the last lookup on the page, which is the product picker inside the item sheet
        // that "+ Add item" just opened.
        Pick(cut, -1, "Bolt");
        cut.WaitForAssertion(() => Assert.DoesNotContain("Fetching price", cut.Markup), Wait);
        // Inputs in the sheet's grid: index 0 is quantity, 1 is rate and 3 is tax percent. That
        // gives 2 units at 50 with 18 percent tax.
        cut.WaitForElements(".sheet .grid-2 input", Wait)[0].Change("2");
        cut.FindAll(".sheet .grid-2 input")[1].Change("50");
        cut.FindAll(".sheet .grid-2 input")[3].Change("18");
        Click(cut, "Add to document", ".sheet");
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".sheet")), Wait);
        Click(cut, "Next: Review");

        string Total(string label) => cut.FindAll(".doc-total").Single(t => t.TextContent.Contains(label)).TextContent;
        // 2 x 50 gives 100 taxable. 18 percent tax on that is 18, shown as 9 CGST with the other
        // half beside it, so the grand total is 100 + 18 = 118.
        cut.WaitForAssertion(() => Assert.Contains("118.00", Total("Grand total")), Wait);
        Assert.Contains("100.00", Total("Taxable value"));
        Assert.Contains("9.00", Total("CGST"));
        Assert.Contains("118.00", Total("Grand total"));
        // The credit banner checks the customer's limit against the document total.
        cut.WaitForAssertion(() => Assert.Contains(Api.Calls, c => c.Path == "/api/Credit/check" && c.Query.Contains("customerId=40&amount=118")), Wait);
        Click(cut, "Save");
        cut.WaitForAssertion(() => Assert.Contains(Api.Calls, c => c.Method == "POST" && c.Path == "/api/sales/invoices"
            && c.Body.Contains("\"grandTotal\":118") && c.Body.Contains("\"customerId\":40")), Wait);
    }

    [Fact]
    public async Task An_invoice_edited_and_saved_from_its_first_step_sends_totals_of_its_lines()
    {
        await SignInAsync();
        Api.On("GET /api/sales/invoices/9", 200, Api.Ok(new
        {
            id = 9, documentNo = "INV-0009", customerId = 40, customerName = "Asha Traders", isIntraState = true,
            lines = new[] { new { productId = 3, productName = "Bolt", warehouseId = 2, quantity = 2, rate = 50, taxPercentage = 18 } },
        }));
        Api.On("PUT /api/sales/invoices/9", 200, Api.Ok(new { id = 9 }));

        var cut = Render<DocForm>(p => p.Add(x => x.Key, "sales-invoice").Add(x => x.Id, 9));
        // The loaded invoice has isIntraState true. Turning the switch off is expected to move the
        // whole 18 of tax to IGST and leave CGST at 0, while the grand total stays 118.
        cut.WaitForElement(".switch input", Wait).Change(false);
        Click(cut, "Save changes");
        cut.WaitForAssertion(() => Assert.Contains(Api.Calls, c => c.Method == "PUT" && c.Path == "/api/sales/invoices/9"
            && c.Body.Contains("\"totalIgst\":18") && c.Body.Contains("\"totalCgst\":0") && c.Body.Contains("\"grandTotal\":118")), Wait);
    }

    /// <summary>Opens the n-th lookup (from the end when negative) and picks the row naming the text.</summary>
    static void Pick(IRenderedComponent<DocForm> cut, int n, string text)
    {
        // Negative n counts from the end: with three lookups, -1 selects index 2. The row click
        // retries inside WaitForAssertion until the sheet lists an item containing the text.
        var all = cut.WaitForElements(".lookup", Wait);
        all[n < 0 ? all.Count + n : n].Click();
        cut.WaitForAssertion(() => cut.FindAll(".sheet .list-item").First(i => i.TextContent.Contains(text)).Click(), Wait);
    }
}
