/*
 * Unit tests for the point-of-sale cart. Each test adds hand-built products to its own PosCart, so
 * no state is shared between tests. The tests check the totals from Estimate, the provisional
 * receipt from BuildProvisional and the request from ToRequest. They also cover merging adds and
 * undo history, manual rates, and the JSON save and restore. Expected figures are worked by hand
 * from 18% or 5% tax, bill discounts and rounding of the grand total to a whole number.
 */
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.Model.Tests;

public class PosCartTests
{
    /// <summary>
    /// Builds a product whose code is P plus the id and whose name defaults to Item plus the id;
    /// tax defaults to zero, so a line carries no tax unless a test asks for it.
    /// </summary>
    static PosProductDto P(int id, decimal rate, decimal tax = 0, string? name = null) =>
        new() { Id = id, Code = "P" + id, Name = name ?? "Item" + id, Rate = rate, TaxPercent = tax };

    static PosPaymentRequest Pay(string mode, decimal amount) => new() { Mode = mode, Amount = amount };

    /// <summary>
    /// Adds each pair in the order given, so Lines[0] is the first pair.
    /// </summary>
    static PosCart Cart(params (PosProductDto P, decimal Qty)[] lines)
    {
        var c = new PosCart();
        foreach (var (p, q) in lines) c.Add(p, q);
        return c;
    }

    [Fact]
    public void Estimate_spreads_the_bill_discount_and_rounds_the_total()
    {
        var c = Cart((P(1, 60, 18), 1), (P(2, 40, 18), 1));
        c.BillDiscAmt = 10;

        // Gross 60 + 40 = 100, less the bill discount of 10, leaves 90 taxable. 18% of 90 is
        // 16.20, and 106.20 rounds to a grand total of 106 with a round-off of -0.20.
        Assert.Equal(new PosEstimate(100, 10, 90, 16.20m, -0.20m, 106, 2, 2), c.Estimate(false));
    }

    [Theory]
    [InlineData("TaxInvoice", false, 0, 0, 118, 21.24, 139)]     // tax on top of 118
    [InlineData("TaxInvoice", true, 0, 0, 100, 18, 118)]      // 118 at 18% inclusive becomes 100
    [InlineData("Composition", false, 0, 0, 118, 0, 118)]     // no tax on a bill of supply
    [InlineData("TaxInvoice", false, 0, 500, 0, 0, 0)]        // discount capped at the lines' net
    public void Estimate_follows_bill_type_inclusion_and_discount(string billType, bool incl, int pct, int amt,
        int taxable, double tax, int grand)
    {
        // One line of 118 at 18%. Exclusive tax reaches 118 + 21.24 = 139.24, which rounds to 139.
        // Inclusive tax takes 118 / 1.18 = 100 as taxable.
        var c = Cart((P(1, 118, 18), 1));
        c.BillType = billType;
        (c.BillDiscPct, c.BillDiscAmt) = (pct, amt);
        var e = c.Estimate(incl);
        Assert.Equal(((decimal)taxable, (decimal)tax, (decimal)grand), (e.Taxable, e.Tax, e.Grand));
    }

    [Fact]
    public void Bill_percent_is_rounded_before_it_applies()
    {
        // 10% of 999.95 gives 100.00.
        var c = Cart((P(1, 999.95m), 1));
        c.BillDiscPct = 10;
        var e = c.Estimate(false);
        // 999.95 less the rounded 100.00 is 899.95, which rounds up to 900, so the round-off is
        // +0.05.
        Assert.Equal((100m, 900m, 0.05m), (e.Discount, e.Grand, e.RoundOff));
    }

    [Fact]
    public void Provisional_receipt_applies_cash_after_other_tenders_and_gives_change()
    {
        // With a 500 total, 200 by card and 400 cash, 300 is applied and 100 goes back as change.
        var c = Cart((P(1, 500), 1));
        // The false flag treats rates as tax-exclusive. The lower-case cash mode still counts as
        // cash, and with no customer set the receipt comes out as a walk-in.
        var r = c.BuildProvisional("T-1", "C1", "Asha", "Shop", false, [Pay("Card", 200), Pay("cash", 400)]);

        Assert.Equal(("T-1", "Offline", "Cash Customer", true), (r.BillNo, r.Status, r.CustomerName, r.IsWalkIn));
        // The card's 200 is applied first, so cash only has to cover 300. The 400 tendered leaves
        // 100 as change and nothing on credit.
        Assert.Equal((500m, 500m, 400m, 100m, 0m), (r.GrandTotal, r.PaidAmount, r.CashTendered, r.ChangeReturned, r.CreditAmount));
        // The cash leg keeps both the applied 300 and the 400 actually handed over.
        Assert.Equal((300m, (decimal?)400m), (r.Payments[1].Amount, r.Payments[1].Tendered));
    }

    [Fact]
    public void Provisional_receipt_splits_the_applied_cash_over_several_cash_legs()
    {
        // Card covers 200, leaving 300 for cash. The first cash leg's 100 is used whole, and the
        // second gives only 200 of its 400, so 200 goes back as change.
        var r = Cart((P(1, 500), 1)).BuildProvisional("T-1", "C1", "Asha", "Shop", false, [Pay("Card", 200), Pay("Cash", 100), Pay("Cash", 400)]);
        Assert.Equal(new[] { 200m, 100m, 200m }, r.Payments.Select(p => p.Amount));
        Assert.Equal((500m, 200m), (r.PaidAmount, r.ChangeReturned));
    }

    [Fact]
    public void Provisional_credit_is_owed_not_paid()
    {
        var r = Cart((P(1, 500), 1)).BuildProvisional("T-1", "C1", "Asha", "Shop", false, [Pay("Credit", 200), Pay("Cash", 300)]);
        // Credit of 200 lowers what is paid to the cash 300 and shows as credit owed. The cash
        // exactly covers the rest, so there is no change.
        Assert.Equal((300m, 200m, 0m), (r.PaidAmount, r.CreditAmount, r.ChangeReturned));
    }

    [Fact]
    public void Provisional_lines_round_per_row_and_halves_add_back_to_the_tax()
    {
        // A row tax of 0.05 splits as 0.03 and 0.02; the inclusive row is shown at its pre-tax rate.
        var c = Cart((P(1, 1.05m, 5), 1), (P(2, 118, 18), 1));
        // The true flag treats both rates as tax-inclusive, and no tenders are given.
        var r = c.BuildProvisional("T-1", "C1", "Asha", "Shop", true, []);

        Assert.Equal((1m, 0.05m, 1.05m), (r.Lines[0].Taxable, r.Lines[0].Tax, r.Lines[0].Net));
        Assert.Equal((100m, 100m, 18m, 118m), (r.Lines[1].Rate, r.Lines[1].Taxable, r.Lines[1].Tax, r.Lines[1].Net));
        // The row taxes 0.05 and 18 add to 18.05. Each half takes 9 from the larger row, and the
        // 0.05 splits as 0.03 to CGST and 0.02 to SGST. Taxable 101 plus 18.05 tax is 119.05,
        // which rounds to 119.
        Assert.Equal((9.03m, 9.02m, 18.05m, 119m), (r.Cgst, r.Sgst, r.TotalTax, r.GrandTotal));
    }

    [Fact]
    public void Request_sends_amount_over_percent_and_null_rate_for_the_rate_card()
    {
        var c = Cart((P(1, 50), 2), (P(2, 30), 1));
        // The first line has both an amount and a percent discount, and the request keeps only the
        // amount.
        c.Lines[0].DiscAmt = 5; c.Lines[0].DiscPct = 10;
        c.Lines[1].DiscPct = 10;
        c.BillDiscPct = 5;
        // A walk-in customer is sent as no customer id. After the with-copy drops the walk-in
        // flag, the id 9 goes through.
        c.Customer = new PosCustomerDto { Id = 9, IsWalkIn = true };
        var q = c.ToRequest(3, [Pay("Cash", 100)]);

        Assert.Equal((3, (int?)null, c.ClientRequestId), (q.SessionId, q.CustomerId, q.ClientRequestId));
        Assert.Equal(new (decimal?, decimal?)[] { (5m, null), (null, 10m) }, q.Lines.Select(l => (l.DiscountAmount, l.DiscountPercent)));
        // No line carries a rate, not even the discounted ones.
        Assert.All(q.Lines, l => Assert.Null(l.Rate));
        Assert.Equal(((decimal?)null, (decimal?)5m), (q.BillDiscountAmount, q.BillDiscountPercent));
        c.Customer = c.Customer with { IsWalkIn = false };
        Assert.Equal(9, c.ToRequest(3, []).CustomerId);
    }

    [Fact]
    public void Adds_merge_only_into_plain_lines_and_undo_takes_back_each_add()
    {
        var tea = P(1, 10, name: "Tea");
        var c = new PosCart();
        var line = c.Add(tea, 1);
        // A second add of the same undiscounted product returns the same line and raises its
        // quantity from 1 to 3.
        Assert.Same(line, c.Add(tea, 2));
        Assert.Equal(3, line.Qty);

        // Once the line has a percent discount it no longer takes merges, so the next add opens a
        // new line.
        line.DiscPct = 5;
        var second = c.Add(tea, 1);
        Assert.NotSame(line, second);

        Assert.Equal("Tea", c.UndoLast());   // removes the second line
        Assert.Equal("Tea", c.UndoLast());   // takes 2 back from the merged line
        // After both undos only the first add's quantity of 1 remains.
        Assert.Equal(1, Assert.Single(c.Lines).Qty);
    }

    [Fact]
    public void Removing_a_line_drops_its_undo_history()
    {
        var c = Cart((P(1, 10, name: "Tea"), 1), (P(2, 10, name: "Bun"), 1));
        // A quantity of zero removes the second line together with its add in the undo history, so
        // the next undo reaches the first line.
        c.SetQty(c.Lines[1], 0);
        Assert.Equal("Tea", c.UndoLast());
        Assert.True(c.IsEmpty);
        // With nothing left to undo, the cart returns null instead of a name.
        Assert.Null(c.UndoLast());
    }

    [Fact]
    public void Packs_sell_at_their_own_rate_and_refuse_a_new_one()
    {
        var pack = new PosSaleOption { PackId = 4, Name = "x6", Factor = 6 };
        var c = new PosCart();
        // Quantity 2 of a pack of 6 at a unit rate of 10 gives a line rate of 10 × 6 = 60. Stock
        // moves 2 × 6 = 12 units, and gross is 2 × 60 = 120.
        var line = c.Add(P(1, 10), 2, pack);

        Assert.Equal((60m, 12m, 120m), (line.Rate, line.StockUnits, line.Gross));
        // A manual rate on a pack line is refused with a message and leaves no override behind.
        Assert.NotNull(c.SetRate(line, 55));
        Assert.Null(line.RateOverride);
    }

    [Fact]
    public void SetRate_checks_the_rules_and_a_list_rate_clears_the_override()
    {
        var c = new PosCart();
        // The with-copy adds a floor of 50 to a product listed at 60.
        var line = c.Add(P(1, 60) with { MinRate = 50 }, 1);

        Assert.Contains("lowest allowed rate", c.SetRate(line, 40));
        Assert.Null(c.SetRate(line, 55));
        Assert.Equal(55m, line.RateOverride);
        // Going back to the list rate of 60 succeeds and removes the override instead of storing
        // 60.
        Assert.Null(c.SetRate(line, 60));
        Assert.Null(line.RateOverride);
    }

    [Fact]
    public void Saved_cart_restores_lines_and_customer_under_a_new_request_id()
    {
        var c = Cart((P(1, 50), 2));
        c.Lines[0].DiscAmt = 5;
        c.BillDiscPct = 3;
        c.Customer = new PosCustomerDto { Id = 7, Name = "Ravi", Phone = "98" };
        var walkIn = new PosCustomerDto { Id = 1, IsWalkIn = true };

        var back = new PosCart();
        // ToJson and LoadJson carry the quantity, the line discount, the bill percent and the
        // customer, while the restored cart gets a fresh request id.
        back.LoadJson(c.ToJson(), walkIn);
        Assert.Equal((2m, 5m, 3m), (back.Lines[0].Qty, back.Lines[0].DiscAmt, back.BillDiscPct));
        Assert.Equal((7, "Ravi", "98"), (back.Customer!.Id, back.Customer.Name, back.Customer.Phone));
        Assert.NotEqual(c.ClientRequestId, back.ClientRequestId);

        c.Customer = walkIn;
        // When the saved customer is a walk-in, loading uses the supplied walk-in instance itself
        // rather than the one in the JSON.
        back.LoadJson(c.ToJson(), walkIn);
        Assert.Same(walkIn, back.Customer);
    }

    [Fact]
    public void Clear_starts_a_fresh_bill()
    {
        var c = Cart((P(1, 50), 1));
        var id = c.ClientRequestId;
        c.Customer = new PosCustomerDto { Id = 7 };
        // Clear drops the lines and the customer and issues a new request id, so the next bill is
        // not sent under the old one.
        c.Clear();
        Assert.True(c.IsEmpty);
        Assert.Null(c.Customer);
        Assert.NotEqual(id, c.ClientRequestId);
    }
}
