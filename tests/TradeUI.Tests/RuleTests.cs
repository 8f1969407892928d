/*
 * Tests of the trade pages and components, each rendered with bUnit against the fake API set up by
 * TradeTest. A test registers canned replies on Api by verb and URL, renders a component, drives
 * it with clicks and inputs, then asserts on the markup and on the URLs and bodies Api recorded.
 * The Code128 tests instead read bar widths back out of the generated SVG through Widths. Banner
 * and Options register a reply and render their component in one step, and NoOutput lets
 * QuickOrder render with an output service that does nothing.
 */
using System.Text.RegularExpressions;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI;
using GalvoTro.Accounting.Trade.UI.Components;
using GalvoTro.Accounting.Trade.UI.Pages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace TradeUI.Tests;

/// <summary>The rules the trade pages compute and the branches they rest on.</summary>
public class RuleTests : TradeTest
{
    /// <summary>Bar and space widths between the quiet zones, read back from the SVG's rects.</summary>
    static string Widths(string svg, out int height)
    {
        // Only rects written with x, width and height in exactly this order are matched, and any
        // other rect is skipped.
        var rects = Regex.Matches(svg, "<rect x=\"(\\d+)\" width=\"(\\d+)\" height=\"(\\d+)\"/>")
            .Select(m => (X: int.Parse(m.Groups[1].Value), W: int.Parse(m.Groups[2].Value), H: int.Parse(m.Groups[3].Value))).ToList();
        // The height comes from the first bar, so an SVG with no matching rect throws here.
        height = rects[0].H;
        var widths = new List<int>();
        for (int i = 0; i < rects.Count; i++)
        {
            widths.Add(rects[i].W);
            // The space between two bars is the next bar's x minus this bar's right edge. For
            // example, a bar at x 10 with width 2 followed by a bar at x 13 gives a space of 1.
            if (i + 1 < rects.Count) widths.Add(rects[i + 1].X - rects[i].X - rects[i].W);
        }
        // The first bar must start at x 10, which is a left quiet zone of 10 modules.
        Assert.Equal(10, rects[0].X);
        // The widths are joined as digits, which only reads back unambiguously while every bar and
        // space is narrower than 10 modules.
        return string.Concat(widths);
    }

    [Fact]
    public void Code128_draws_start_b_the_characters_the_weighted_check_symbol_and_stop()
    {
        // A = 33, B = 34; check (104 + 33×1 + 34×2) mod 103 = 102.
        string svg = Code128.Svg("AB", 40);

        // Start B, A, B, the check symbol and stop, in that order. Each six-digit group adds up to
        // 11 modules, and the seven-digit stop adds up to 13.
        Assert.Equal("211214" + "111323" + "131123" + "411131" + "2331112", Widths(svg, out int height));
        Assert.Equal(40, height);
        Assert.Contains("viewBox=\"0 0 77 40\"", svg); // 10 + 4 × 11 + 13 + 10 modules
    }

    /// <summary>
    /// A lone space counts as encodable, but an empty string, null, non-ASCII text and a tab do
    /// not.
    /// </summary>
    [Theory]
    [InlineData("SALT-1KG x~", true)]
    [InlineData(" ", true)]
    [InlineData("", false)]
    [InlineData(null, false)]
    [InlineData("नमक", false)]
    [InlineData("A\tB", false)]
    public void Code128_encodes_printable_ascii_only(string? text, bool ok)
    {
        Assert.Equal(ok, Code128.CanEncode(text));
        // Null is checked only through CanEncode, and every other refused text must also make Svg
        // throw.
        if (!ok && text is not null)
            Assert.Throws<ArgumentException>(() => Code128.Svg(text, 40));
    }

    [Fact]
    public void Interest_groups_lines_by_customer_with_a_subtotal_each()
    {
        // The two Bose lines are split by an Arora line, so grouping has to collect them anyway.
        // Bose's subtotal is 10 + 35 = 45.
        Api.On("GET", "api/Credit/interest", new InterestReportDto
        {
            Rate = 18, Total = 70,
            Lines =
            [
                new InterestLineDto { CustomerId = 2, CustomerName = "Bose", DocumentNo = "B1", Interest = 10 },
                new InterestLineDto { CustomerId = 1, CustomerName = "Arora", DocumentNo = "A1", Interest = 25 },
                new InterestLineDto { CustomerId = 2, CustomerName = "Bose", DocumentNo = "B2", Interest = 35 },
            ]
        });
        var cut = Render<Interest>();
        Button(cut, "Show interest").Click();

        // The first card is skipped so that only the per-customer cards remain.
        var cards = cut.FindAll("section.tr-card").Skip(1).ToList();
        // Customers are listed in order of first appearance, not by name or id. TextContent runs
        // the name and the subtotal together.
        Assert.Equal(["Bose45.00", "Arora25.00"], cards.Select(c => c.QuerySelector(".tr-between")!.TextContent.Trim()));
        Assert.Equal(2, cards[0].QuerySelectorAll("tbody tr").Length);
        // The grand total shown is the report's Total, here 70, which equals 45 + 25.
        Assert.Equal("70.00", cut.Find(".tr-stats b").TextContent);
    }

    [Fact]
    public void Interest_sends_rate_and_customer_only_when_set_and_warns_without_a_rate()
    {
        // The reply's rate of 0 is what brings up the missing-rate warning.
        Api.On("GET", "api/Customer?search=Ar", Rows(new { id = 1, legalName = "Arora", customerCode = "A" }))
           .On("GET", "api/Credit/interest", new InterestReportDto { Rate = 0 });
        var cut = Render<Interest>();
        Pick(cut, "Ar");
        cut.Find("input[type='number']").Change("18.5");
        Button(cut, "Show interest").Click();

        cut.WaitForAssertion(() => Assert.Contains("Set an interest rate", cut.Find(".tr-msg.tr-warn").TextContent), Wait);
        // The customer id comes before the rate, and 18.5 is sent with a dot as the decimal
        // separator.
        Assert.EndsWith("&customerId=1&rate=18.5", Api.Urls("GET").Last());
    }

    IRenderedComponent<CreditBanner> Banner(CreditCheckDto check, decimal amount = 1234.5m)
    {
        Api.On("GET", "api/Credit/check", check);
        // Every banner in these tests uses customer 5 and, unless a test says otherwise, an amount
        // of 1234.5.
        return Render<CreditBanner>(p => p.Add(x => x.CustomerId, 5).Add(x => x.Amount, amount));
    }

    [Fact]
    public void CreditBanner_blocks_over_the_rule_and_links_to_credit_control()
    {
        var cut = Banner(new CreditCheckDto { CustomerId = 5, Amount = 1234.5m, Mode = "Block", Reasons = ["Over the limit"] });

        cut.WaitForAssertion(() => Assert.Contains("Credit hold", cut.Find(".tr-banner.tr-bad").TextContent), Wait);
        // The amount appears in the link and in the check URL as 1234.5, without a trailing zero.
        Assert.Equal("/trade/credit?customerId=5&amount=1234.5", cut.Find("a").GetAttribute("href"));
        Assert.Equal("api/Credit/check?customerId=5&amount=1234.5", Api.Urls("GET").Single());
    }

    [Fact]
    public void CreditBanner_only_warns_when_approved_or_in_warn_mode_and_hides_when_off()
    {
        // In Block mode, an approval turns the hold into a warning with no link to credit control.
        var approved = Banner(new CreditCheckDto { Mode = "Block", Reasons = ["Overdue 40 days"], Approved = true });
        approved.WaitForAssertion(() => Assert.Contains("owner approval found", approved.Find(".tr-banner.tr-warn").TextContent), Wait);
        Assert.Empty(approved.FindAll("a"));

        var warn = Banner(new CreditCheckDto { Mode = "Warn", Reasons = ["Over the limit"] });
        warn.WaitForAssertion(() => Assert.Contains("Credit warning", warn.Find(".tr-banner.tr-warn").TextContent), Wait);

        var off = Banner(new CreditCheckDto { Mode = "Off", Reasons = ["Over the limit"] });
        // Api is shared by the three banners, so a third recorded call shows that the Off banner's
        // check has finished before its markup is checked.
        off.WaitForAssertion(() => Assert.Equal(3, Api.Calls.Count), Wait);
        Assert.Empty(off.FindAll(".tr-banner"));
    }

    [Fact]
    public void CreditBanner_checks_nothing_for_a_zero_amount()
    {
        var cut = Banner(new CreditCheckDto { Mode = "Block", Reasons = ["x"] }, amount: 0);
        // The pause gives the banner time to make a request, so that the empty call list means
        // none was made.
        Thread.Sleep(400);
        Assert.Empty(Api.Calls);
        Assert.Empty(cut.FindAll(".tr-banner"));
    }

    [Fact]
    public void CreditControl_locks_the_rule_for_a_non_owner()
    {
        Api.On("GET", "api/Credit/policy", new CreditPolicyDto { Mode = "Warn", CanManage = false })
           .On("GET", "api/Credit/approvals", new List<CreditApprovalDto>());
        var cut = Render<CreditControl>();

        // Every control in the rule section must be disabled for a user who cannot manage the
        // policy.
        Assert.All(cut.FindAll("section:first-of-type select, section:first-of-type input, section:first-of-type textarea"),
            e => Assert.True(e.HasAttribute("disabled")));
        Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent == "Save rule");
        Assert.Contains("Only the company owner", cut.Markup);
    }

    [Fact]
    public void Dues_search_filters_the_cards_and_the_overdue_box_refetches()
    {
        Api.On("GET", "api/Credit/dues", new DueListDto
        {
            Parties = [new DuePartyDto { CustomerId = 1, Name = "Kapoor Steel" }, new DuePartyDto { CustomerId = 2, Name = "Mehta" }]
        });
        var cut = Render<Dues>();

        // The filter ignores surrounding spaces and letter case, so "  steel " still matches
        // "Kapoor Steel".
        cut.Find("input[placeholder='Customer name']").Input("  steel ");
        Assert.Equal(["Kapoor Steel"], cut.FindAll("button.tr-link b").Select(b => b.TextContent));
        // The third stat still counts both parties after filtering, so it is not driven by the
        // search.
        Assert.Equal("2", cut.FindAll(".tr-stats b")[2].TextContent);

        // Clearing the overdue box sends a new request with overdueOnly=false.
        cut.Find("input[type='checkbox']").Change(false);
        Assert.Equal("api/Credit/dues?overdueOnly=false", Api.Urls("GET").Last());
    }

    [Fact]
    public void Dues_keeps_the_old_reminder_time_when_the_log_fails_and_reports_a_refused_copy()
    {
        Api.On("GET", "api/Credit/dues", new DueListDto { Parties = [new DuePartyDto { CustomerId = 1, Name = "Rao", Message = "Please pay" }] })
           .On("POST", "api/Credit/reminders", new FakeTradeApi.Failure("down"));
        JSInterop.SetupVoid("navigator.clipboard.writeText", "Please pay").SetException(new JSException("denied"));
        var cut = Render<Dues>();

        // The reminder log fails, so the earlier reminder time is kept and no "Last reminded"
        // appears.
        Button(cut, "WhatsApp").Click();
        Assert.DoesNotContain("Last reminded", cut.Markup);

        Button(cut, "Copy message").Click();
        Assert.Equal("This device did not allow copying.", cut.Find(".tr-bad").TextContent);
        // Copying does not log a reminder, so the only POST is the one from WhatsApp.
        Assert.Single(Api.Urls("POST"));
    }

    [Fact]
    public async Task A_failed_save_shows_the_servers_message_and_keeps_the_form()
    {
        Api.On("GET", "api/Pos/packs", new List<PosPackDto>())
           .On("GET", "api/CommercialMasters/products?search=Oi", Rows(new { id = 4, productName = "Oil", productCode = "O" }))
           .On("POST", "api/Pos/packs", new FakeTradeApi.Failure("Pack name already used"));
        var cut = Render<Units>();
        Pick(cut, "Oi");
        await cut.Find("input[maxlength='50']").ChangeAsync(new() { Value = "Tin" });

        await Button(cut, "Save pack").ClickAsync(new());

        Assert.Equal("Pack name already used", cut.Find(".tr-bad").TextContent);
        // After the failed save, the typed pack name is still in the field.
        Assert.Equal("Tin", cut.Find("input[maxlength='50']").GetAttribute("value"));
        Assert.Empty(cut.FindAll(".tr-good"));
        // The save button is enabled again, so the user can retry.
        Assert.False(Button(cut, "Save pack").HasAttribute("disabled"));
    }

    [Fact]
    public async Task FieldOrder_retries_a_failed_save_under_the_same_key_and_renews_it_after_success()
    {
        // The POST reply reads this flag on each call, so the second save succeeds.
        bool fail = true;
        Api.On("GET", "api/trade/field-orders", new List<FieldOrderResult>())
           .On("GET", "api/Customer?search=Ko", Rows(new { id = 8, legalName = "Kohli", customerCode = "K8" }))
           .On("GET", "api/Credit/check", new CreditCheckDto())
           .On("GET", "api/CommercialMasters/products?search=Te", Rows(new { id = 2, productName = "Tea", productCode = "T2" }))
           .On("GET", "api/trade/rates", new List<RateDto>())
           .On("POST", "api/trade/field-orders", _ => fail ? new FakeTradeApi.Failure("timeout") : new FieldOrderResult { DocumentNo = "SO-2" });
        var cut = Render<FieldOrder>();
        Pick(cut, "Ko");
        // A second lookup appears once a customer is picked, and the product is chosen through it.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".tr-lookup").Count), Wait);
        Pick(cut, "Te", lookup: 1);
        cut.WaitForAssertion(() => Assert.Contains("Normal rate", cut.Markup), Wait);

        await Button(cut, "Save").ClickAsync(new());
        fail = false;
        await Button(cut, "Save").ClickAsync(new());
        // The product is picked again, and its rate awaited, before the third save.
        Pick(cut, "Te", lookup: 1);
        cut.WaitForAssertion(() => Assert.Contains("Normal rate", cut.Markup), Wait);
        await Button(cut, "Save").ClickAsync(new());

        // Each order's client key is read from the request bodies Api recorded.
        var keys = Api.Calls.Where(c => c.Verb == "POST").Select(c => ((FieldOrderRequest)c.Body!).ClientRequestId).ToList();
        Assert.Equal(3, keys.Count);
        // The retry after a failure reuses its key, while the save after a success uses a new one.
        Assert.Equal(keys[0], keys[1]);
        Assert.NotEqual(keys[1], keys[2]);
    }

    [Fact]
    public void QuickOrder_asks_a_price_once_and_adds_a_repeated_item_to_its_line()
    {
        Services.AddSingleton<IDocumentOutput>(new NoOutput());
        Api.On("GET", "api/quick-order/parties", new List<QuickPartyDto> { new() { Id = 1, Name = "Sen" } })
           .On("GET", "api/quick-order/products", new List<QuickProductDto> { new() { Id = 5, Name = "Jute" } });
        var cut = Render<QuickOrder>();
        cut.Find(".qo-party").Click();

        cut.WaitForElement(".qo-card", Wait).Click();
        Button(cut, "Add to order").Click();
        Assert.Equal("Enter a price.", cut.Find(".tr-bad").TextContent);

        // The second input in the pick form is the price.
        cut.FindAll(".qo-pickform input")[1].Input("10");
        Button(cut, "Add to order").Click();
        cut.WaitForElement(".qo-card", Wait).Click();
        cut.Find(".qo-qty input").Input("2");
        // The 99 typed here is ignored because the item already has a price, so the quantity 2 is
        // added to the line's 1, giving 3 × 10.00.
        cut.FindAll(".qo-pickform input")[1].Input("99");
        Button(cut, "Add to order").Click();

        cut.WaitForAssertion(() => Assert.Equal("3 × 10.00", cut.Find(".qo-cart small").TextContent), Wait);
    }

    sealed class NoOutput : IDocumentOutput
    {
        /// <summary>
        /// Every output method returns an empty string without doing any work.
        /// </summary>
        public Task<string> PdfAsync(string pdfUrl, string fileName) => Task.FromResult("");
        public Task<string> WhatsAppAsync(string pdfUrl, string fileName, string? phone, string? text) => Task.FromResult("");
        public Task<string> EmailAsync(string pdfUrl, string fileName, string to, string name, string subject, string body) => Task.FromResult("");
    }

    IRenderedComponent<LineOptions> Options(LineOptionsDto options, Action<LineChange> changed, decimal quantity = 1, decimal rate = 0, int? variant = null)
    {
        Api.On("GET", "api/trade/line-options?productId=3", options);
        var cut = Render<LineOptions>(p => p.Add(x => x.ProductId, 3).Add(x => x.Quantity, quantity).Add(x => x.Rate, rate).Add(x => x.VariantId, variant)
            .Add(x => x.Changed, changed).Add(x => x.AddFree, (decimal _) => { }));
        // Clicking the first button opens the options panel before the test goes on.
        cut.Find("button").Click();
        return cut;
    }

    [Fact]
    public void LineOptions_turns_packs_into_base_units_at_a_rate_that_keeps_the_total()
    {
        LineChange? change = null;
        var cut = Options(new LineOptionsDto { ProductName = "Soap", Unit = "pc", Packs = [new PackChoice { Id = 9, Name = "Box", Factor = 12, Price = 60 }] },
            c => change = c);

        // Pack 9 is the Box, which holds 12 pc and costs 60.
        cut.Find("select").Change("9");
        cut.Find("input[value='1']").Change("3");
        // The second number field is set to 36 base units, which matches 3 boxes × 12.
        cut.FindAll("input[type='number']")[1].Change("36");
        Button(cut, "Use this quantity").Click();

        // The total is kept: 3 boxes at 60 make 180, and 36 pieces at 5 also make 180, where 5 =
        // 60 / 12.
        Assert.Equal((36m, 5m, "Soap - 3 x Box"), (change!.Quantity, change.Rate, change.Description));
    }

    [Fact]
    public void LineOptions_swaps_the_variant_extra_price_and_offers_the_scheme_free_quantity()
    {
        LineChange? change = null;
        var cut = Options(new LineOptionsDto
        {
            ProductName = "Shirt", SchemeBuy = 3, SchemeFree = 1,
            Variants = [new VariantChoice { Id = 1, Name = "M", AdditionalPrice = 10 }, new VariantChoice { Id = 2, Name = "L", AdditionalPrice = 15 }]
        }, c => change = c, quantity: 7, rate: 110, variant: 1);

        // The rate of 110 already includes M's extra 10. Swapping to L gives 110 − 10 + 15 = 115.
        cut.Find("select").Change("2");

        Assert.Equal((true, 2, 115m, "Shirt - L"), (change!.SetVariant, change.VariantId, change.Rate, change.Description));
        // With the scheme of buy 3, get 1 free, a quantity of 7 holds two full sets of 3, which
        // gives 2 free.
        Assert.Equal("Add 2 free", Button(cut, "Add ").TextContent);
    }
}
