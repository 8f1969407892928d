/*
 * Component tests for the trade pages. Each test registers answers for the API routes a page
 * calls, renders the page, and drives it through its buttons and inputs. It then checks both the
 * markup and the requests the page sent. Routes match on verb and URL start, and the recorded
 * calls let a test read the last body sent or count how often a URL was fetched, which shows when
 * a page reloads. Two tests tie the hub and the links to the routed pages.
 */
using System.Reflection;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI;
using GalvoTro.Accounting.Trade.UI.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace TradeUI.Tests;

/// <summary>One test a page, through the page's own code.</summary>
public class PageTests : TradeTest
{
    [Fact]
    public void Hub_lists_every_page_in_its_group()
    {
        // The hub draws one heading per distinct group and one tile per link, in the order
        // TradeLinks.All gives them.
        var cut = Render<TradeHub>();

        Assert.Equal(TradeLinks.All.Select(l => l.Group).Distinct(), cut.FindAll("h2").Select(h => h.TextContent));
        Assert.Equal(TradeLinks.All.Select(l => l.Href), cut.FindAll("a.tr-tile").Select(a => a.GetAttribute("href")));
    }

    [Fact]
    public void Every_link_reaches_a_page_and_every_page_has_a_link()
    {
        // Each type in the UI assembly that has route attributes is paired with each of its
        // templates, since a page may carry several.
        var routes = typeof(ITradeApi).Assembly.GetTypes()
            .SelectMany(t => t.GetCustomAttributes<RouteAttribute>().Select(r => (Type: t, r.Template)))
            .ToList();
        // Segments are compared in pairs, and a template segment in braces matches any value. A
        // template with a parameter therefore matches a link holding a concrete id, as long as the
        // segment counts are equal.
        static bool Matches(string template, string href)
        {
            var t = template.Trim('/').Split('/');
            var h = href.Trim('/').Split('/');
            return t.Length == h.Length && t.Zip(h).All(p => p.First.StartsWith('{') || p.First == p.Second);
        }

        foreach (var link in TradeLinks.All)
            Assert.Contains(routes, r => Matches(r.Template, link.Href));
        // Every routed page except the hub must be the target of at least one link.
        foreach (var page in routes.Select(r => r.Type).Distinct().Where(t => t != typeof(TradeHub)))
            Assert.Contains(TradeLinks.All, l => routes.Any(r => r.Type == page && Matches(r.Template, l.Href)));
    }

    [Fact]
    public void PartyRates_loads_the_picked_customer_and_removes_a_rate()
    {
        var pricing = new CustomerPricingDto
        {
            CustomerId = 7, CustomerName = "Ravi Traders",
            Rates = [new PartyRateDto { Id = 3, ProductName = "Bolt", Rate = 12.5m, NormalRate = null }]
        };
        // The customer search returns one row for the page's lookup, and the pricing and delete
        // routes answer for customer 7 and rate 3.
        Api.On("GET", "api/Customer?search=Ra", Rows(new { id = 7, legalName = "Ravi Traders", customerCode = "C7" }))
           .On("GET", "api/trade/customers/7/pricing", pricing)
           .On("DELETE", "api/trade/party-rates/3", true);
        var cut = Render<PartyRates>();

        Pick(cut, "Ra");
        cut.WaitForAssertion(() => Assert.Equal("Ravi Traders", cut.Find("section h2").TextContent), Wait);
        // The null normal rate renders as a dash beside the party rate of 12.50.
        Assert.Equal(["-", "12.50"], cut.FindAll("tbody td.tr-num").Select(td => td.TextContent));

        Button(cut, "Remove").Click();
        // Removing a rate reloads the pricing, so it is fetched a second time.
        cut.WaitForAssertion(() => Assert.Equal(2, Api.Urls("GET").Count(u => u.EndsWith("/7/pricing"))), Wait);
        Assert.Contains("api/trade/party-rates/3", Api.Urls("DELETE"));
    }

    [Fact]
    public void Agents_saves_the_form_and_reloads_the_list()
    {
        Api.On("GET", "api/trade/agents", new List<AgentDto> { new() { Id = 1, Name = "Mohan", CommissionPct = 2, Balance = 150 } })
           .On("POST", "api/trade/agents", b => b);
        var cut = Render<Agents>();
        Assert.Contains("150.00", cut.Find("tbody").TextContent);

        Button(cut, "Edit").Click();
        // The name input is found by its maxlength of 150.
        cut.Find("input[maxlength='150']").Change("Mohan Lal");
        Button(cut, "Save").Click();

        var saved = Api.Body<AgentDto>("POST", "api/trade/agents");
        Assert.Equal((1, "Mohan Lal"), (saved.Id, saved.Name));
        // The list is fetched once on render and once after the save.
        Assert.Equal(2, Api.Urls("GET").Count(u => u == "api/trade/agents"));
        Assert.Equal("Saved.", cut.Find(".tr-good").TextContent);
    }

    [Fact]
    public void CreditControl_checks_the_queried_customer_and_approves_the_checked_amount()
    {
        var check = new CreditCheckDto
        {
            CustomerId = 5, CustomerName = "Sharma", Limit = 10000, Outstanding = 9000, Amount = 2500,
            Mode = "Block", Reasons = ["Over the limit by 1,500.00"], CanManage = true
        };
        Api.On("GET", "api/Credit/policy", new CreditPolicyDto { Mode = "Block", CanManage = true })
           .On("GET", "api/Credit/approvals", new List<CreditApprovalDto>())
           .On("GET", "api/Credit/check?customerId=5&amount=2500", check)
           .On("POST", "api/Credit/approvals", new CreditApprovalDto { Id = 1 });
        // The query string is set before rendering, so the page opens with customer 5 and amount
        // 2500 and runs the check for them.
        var nav = Services.GetRequiredService<NavigationManager>();
        nav.NavigateTo("/trade/credit?customerId=5&amount=2500");
        var cut = Render<CreditControl>();

        Assert.Contains("Over the limit", cut.Find(".tr-msg.tr-bad").TextContent);
        cut.Find("input[maxlength='300']").Change("cheque tomorrow");
        // The button text carries the checked amount with a thousands separator, and the approval
        // posts that amount with the typed reason.
        Button(cut, "Approve one bill up to 2,500.00").Click();

        var request = Api.Body<CreditApprovalRequest>("POST", "api/Credit/approvals");
        Assert.Equal((5, 2500m, "cheque tomorrow"), (request.CustomerId, request.Amount, request.Reason));
        Assert.Equal("Approved. Save the order or invoice now.", cut.Find(".tr-good").TextContent);
    }

    [Fact]
    public void Dues_lists_parties_and_logs_a_whatsapp_reminder()
    {
        var party = new DuePartyDto { CustomerId = 4, Name = "Gupta", Outstanding = 800, Overdue = 300, WhatsAppUrl = "https://wa.me/1" };
        Api.On("GET", "api/Credit/dues", new DueListDto { Outstanding = 800, Overdue = 300, Parties = [party] })
           .On("POST", "api/Credit/reminders", true);
        var cut = Render<Dues>();
        // On first render the page asks for overdue parties only and makes no other GET.
        Assert.Equal("api/Credit/dues?overdueOnly=true", Api.Urls("GET").Single());

        Button(cut, "WhatsApp").Click();

        var sent = Api.Body<ReminderSentRequest>("POST", "api/Credit/reminders");
        // The reminder logs the party's outstanding 800, not the overdue 300.
        Assert.Equal((4, "WhatsApp", 800m), (sent.CustomerId, sent.Channel, sent.Amount));
        Assert.Contains("Last reminded", cut.Markup);
    }

    [Fact]
    public void Interest_shows_the_sheet_for_the_chosen_span()
    {
        Api.On("GET", "api/Credit/interest", new InterestReportDto
        {
            Rate = 18, GraceDays = 7, Total = 40,
            Lines = [new InterestLineDto { CustomerId = 1, CustomerName = "Jain", DocumentNo = "INV-1", Amount = 1000, Days = 30, Interest = 40 }]
        });
        var cut = Render<Interest>();

        Button(cut, "Show interest").Click();

        // The span starts on 1 April and ends on a full date; the pattern leaves both years open.
        Assert.Matches(@"^api/Credit/interest\?from=\d{4}-04-01&to=\d{4}-\d\d-\d\d$", Api.Urls("GET").Single());
        Assert.Contains("INV-1", cut.Find("tbody").TextContent);
        Assert.Contains("18% a year", cut.Find(".tr-stats").TextContent);
    }

    [Fact]
    public async Task Units_saves_a_pack_for_the_picked_product()
    {
        var packs = new List<PosPackDto>();
        // The GET reads the same list the post handler fills, so the reload after saving shows the
        // new pack.
        Api.On("GET", "api/Pos/packs", _ => packs)
           .On("GET", "api/CommercialMasters/products?search=Ri", Rows(new { id = 9, productName = "Rice", productCode = "R1" }))
           .On("POST", "api/Pos/packs", b =>
           {
               var r = (SavePosPackRequest)b!;
               packs.Add(new PosPackDto { Id = 1, ProductName = "Rice", PackName = r.PackName, Factor = r.Factor, SellingPrice = r.SellingPrice });
               return packs[0];
           });
        var cut = Render<Units>();
        // Saving stays disabled until a product is picked.
        Assert.True(Button(cut, "Save pack").HasAttribute("disabled"));

        Pick(cut, "Ri");
        cut.Find("input[maxlength='50']").Change("Bag");
        // The inputs are found by their step: three decimals for the factor and two for the
        // selling price.
        cut.Find("input[step='0.001']").Change("25");
        cut.Find("input[step='0.01']").Change("1200");
        await Button(cut, "Save pack").ClickAsync(new());

        cut.WaitForAssertion(() => Assert.Contains("Bag", cut.Find("tbody").TextContent), Wait);
        var request = Api.Body<SavePosPackRequest>("POST", "api/Pos/packs");
        Assert.Equal((9, 25m, 1200m), (request.ProductId, request.Factor, request.SellingPrice));
        Assert.Equal("Pack saved.", cut.Find(".tr-good").TextContent);
        // The pack name field is emptied after a successful save.
        Assert.Equal("", cut.Find("input[maxlength='50']").GetAttribute("value"));
    }

    [Fact]
    public void ProductExtras_finds_a_part_and_adds_a_number_to_it()
    {
        var extras = new ProductExtrasDto { ProductId = 2, ProductName = "Filter" };
        Api.On("GET", "api/trade/parts?number=OEM%2012", new List<CrossRefDto> { new() { ProductId = 2, ProductName = "Filter", RefNo = "OEM 12" } })
           .On("GET", "api/trade/products/2/extras", extras)
           .On("POST", "api/trade/cross-refs", true);
        var cut = Render<ProductExtras>();

        // The padded search text is trimmed before it reaches the parts route, with its inner
        // space encoded as %20.
        cut.Find(".tr-row input").Change(" OEM 12 ");
        Button(cut, "Find").Click();
        Button(cut, "Settings").Click();
        cut.Find("input[maxlength='60']").Change("X-99");
        Button(cut, "Add number").Click();

        Assert.Equal("X-99", Api.Body<CrossRefDto>("POST", "api/trade/cross-refs").RefNo);
        // The extras are loaded once when Settings is opened and again after the number is added.
        Assert.Equal(2, Api.Urls("GET").Count(u => u == "api/trade/products/2/extras"));
        Assert.Equal("", cut.Find("input[maxlength='60']").GetAttribute("value"));
    }

    [Fact]
    public void Lots_traces_a_serial_to_its_sale_and_warranty()
    {
        // The item was sold two months ago with a twelve-month warranty, so the trace falls inside
        // the warranty.
        var sold = DateOnly.FromDateTime(DateTime.Today).AddMonths(-2);
        Api.On("GET", "api/trade/trace?number=SN%201", new List<TraceDto>
        {
            new() { Lot = new LotRowDto { ProductName = "Pump", SerialNo = "SN 1", Warehouse = "Main" }, SoldOn = sold, WarrantyUntil = sold.AddMonths(12) }
        });
        var cut = Render<Lots>();

        cut.Find("input").Change("SN 1");
        Button(cut, "Find").Click();

        var card = cut.Find(".tr-msg.tr-good");
        Assert.Contains("Pump - serial SN 1", card.TextContent);
        // The expected date goes through the same TradeFormat.Date the page uses, so the check
        // does not hang on one date format.
        Assert.Contains("In warranty until " + TradeFormat.Date(sold.AddMonths(12)), card.TextContent);
    }

    [Fact]
    public async Task Labels_prints_the_first_code_the_encoder_takes()
    {
        Api.On("GET", "api/CommercialMasters/products?search=Sa", Rows(new { id = 3, productName = "Salt", productCode = "S1" }))
           .On("GET", "api/CommercialMasters/products/3", new { barcode = "नमक", sku = "SALT-1KG", productCode = "S1" });
        var cut = Render<Labels>();

        Pick(cut, "Sa");
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".tr-label svg")), Wait);
        // Raising the copies from 1 to 3 draws three labels; the change is awaited so the render
        // finishes first.
        await cut.Find("input[max='500']").ChangeAsync(new() { Value = "3" });

        Assert.Equal(3, cut.FindAll(".tr-label svg").Count);
        Assert.Contains("SALT-1KG", cut.Find(".tr-label").TextContent);
        Button(cut, "Print 3 labels").Click();
        // Printing is a JS interop call named print.
        JSInterop.VerifyInvoke("print");
    }

    [Fact]
    public void Challan_enables_print_only_for_saved_items()
    {
        var challan = new ChallanDto { DispatchId = 6, DocumentNo = "DSP-6", Items = [new DispatchItemDto { ProductId = 1, ProductName = "Cable", Quantity = 2 }] };
        Api.On("GET", "api/trade/dispatches/6/challan", challan)
           .On("GET", "api/trade/dispatches?search=DSP-6", new List<DispatchPickDto> { new() { Id = 6, Items = 1 } })
           .On("PUT", "api/trade/dispatches/6/items", b => challan);
        var cut = Render<Challan>(p => p.Add(x => x.Id, 6));
        // Printing is enabled for a challan as loaded from the server.
        Assert.False(Button(cut, "Print challan").HasAttribute("disabled"));

        cut.Find("input[step='any']").Change("3");
        // Editing a quantity disables printing until the items are saved, so an unsaved quantity
        // is never printed.
        Assert.True(Button(cut, "Print challan").HasAttribute("disabled"));

        Button(cut, "Save items").Click();
        // The save sends the edited quantity 3, and the returned challan enables printing again.
        Assert.Equal(3m, Api.Body<SaveDispatchItemsRequest>("PUT", "api/trade/dispatches/6/items").Items[0].Quantity);
        Assert.False(Button(cut, "Print challan").HasAttribute("disabled"));
    }

    [Fact]
    public async Task FieldOrder_takes_an_order_at_the_customers_rate()
    {
        // Picking the customer runs a credit check with amount 0, and picking the product looks up
        // that customer's rate of 210.
        Api.On("GET", "api/trade/field-orders", new List<FieldOrderResult>())
           .On("GET", "api/Customer?search=Ko", Rows(new { id = 8, legalName = "Kohli", customerCode = "K8" }))
           .On("GET", "api/Credit/check?customerId=8&amount=0", new CreditCheckDto { Outstanding = 500 })
           .On("GET", "api/CommercialMasters/products?search=Te", Rows(new { id = 2, productName = "Tea", productCode = "T2" }))
           .On("GET", "api/trade/rates?customerId=8&productId=2", new List<RateDto> { new() { Rate = 210 } })
           .On("POST", "api/trade/field-orders", new FieldOrderResult { DocumentNo = "SO-1", GrandTotal = 220.5m });
        var cut = Render<FieldOrder>();

        Pick(cut, "Ko");
        // A second lookup, for the product, appears once the customer is picked.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".tr-lookup").Count), Wait);
        Pick(cut, "Te", lookup: 1);
        cut.WaitForAssertion(() => Assert.Contains("Your customer's rate 210.00", cut.Markup), Wait);
        await Button(cut, "Save").ClickAsync(new());

        var order = Api.Body<FieldOrderRequest>("POST", "api/trade/field-orders");
        // The order line is sent with the default quantity of 1.
        Assert.Equal((8, 2, 1m), (order.CustomerId, order.Lines.Single().ProductId, order.Lines.Single().Quantity));
        Assert.Contains("SO-1", cut.Markup);
    }

    [Fact]
    public void QuickOrder_places_a_purchase_order_in_three_steps()
    {
        var output = new Output();
        // The recording output is registered before Render, so the page resolves it.
        Services.AddSingleton<IDocumentOutput>(output);
        var party = new QuickPartyDto { Id = 4, Name = "Anand Mills", Phone = "98" };
        Api.On("GET", "api/quick-order/parties?purchase=true", new List<QuickPartyDto> { party })
           .On("GET", "api/quick-order/products?purchase=true&partyId=4", new List<QuickProductDto> { new() { Id = 5, Name = "Cotton", Rate = 12.345m, TaxPercent = 18 } })
           .On("POST", "api/quick-order", new QuickOrderResult { Id = 30, DocumentNo = "PO-30", GrandTotal = 29.13m, Party = party });
        var cut = Render<QuickOrder>(p => p.Add(x => x.Side, "purchase"));

        cut.Find(".qo-party").Click();
        cut.WaitForElement(".qo-card", Wait).Click();
        cut.Find(".qo-qty input").Input("2");
        Button(cut, "Add to order").Click();
        // 2 × 12.345 = 24.69, plus 18% tax of 4.44, gives 29.13 on the Review button.
        cut.WaitForAssertion(() => Assert.Contains("29.13", Button(cut, "Review").TextContent), Wait);
        Button(cut, "Review").Click();
        Button(cut, "Place order").Click();

        var order = Api.Body<QuickOrderRequest>("POST", "api/quick-order");
        // The rate is posted unrounded at 12.345.
        Assert.Equal((true, 4, 2m, 12.345m), (order.Purchase, order.PartyId, order.Lines[0].Quantity, order.Lines[0].Rate));
        Assert.Contains("Order PO-30 placed", cut.Markup);
        // The paper picker offers every code in PrintPaper.All, in that order.
        Assert.Equal(GalvoTro.Accounting.Model.Printing.PrintPaper.All.Select(p => p.Code), cut.FindAll("select option").Select(o => o.GetAttribute("value")));

        Button(cut, "PDF / Print").Click();
        // The PDF URL follows the purchase side, order 30 and the chosen paper a4, and the file
        // name is the document number.
        Assert.Equal(("api/purchase/orders/30/pdf?paper=a4", "PO-30.pdf"), output.Pdf);
    }

    /// <summary>
    /// Records the last PDF request and answers WhatsApp and email with fixed text, so the test can
    /// read what the page asked for.
    /// </summary>
    sealed class Output : IDocumentOutput
    {
        public (string Url, string File) Pdf;
        public Task<string> PdfAsync(string pdfUrl, string fileName) { Pdf = (pdfUrl, fileName); return Task.FromResult("Saved"); }
        public Task<string> WhatsAppAsync(string pdfUrl, string fileName, string? phone, string? text) => Task.FromResult("Sent");
        public Task<string> EmailAsync(string pdfUrl, string fileName, string to, string name, string subject, string body) => Task.FromResult("Sent");
    }
}
