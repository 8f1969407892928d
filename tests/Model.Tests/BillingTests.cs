/*
 * Unit tests for the pure bill-pricing helpers, with no database. BillCalculator is driven through
 * Calc, which fixes its argument order, over bill discounts, GST by state, tax-inclusive rates,
 * rupee round-off and rejected input. DiscountCalculator is checked for compounding discount legs,
 * the cap and per-leg trimming, and its JSON breakdown. GstSlab is checked for picking a tax code
 * by price.
 */
using GalvoTro.Accounting.Model.Billing;
using GalvoTro.Accounting.Model.DTOs.Commercial;
using GalvoTro.Accounting.Model.DTOs.Trade;

namespace GalvoTro.Accounting.Model.Tests;

public class BillCalculatorTests
{
    /// <summary>
    /// Calc takes bill-level settings first and the lines last as params, so a test can list its
    /// lines inline.
    /// </summary>
    static BillResult Calc(decimal billPct, decimal billAmt, bool intra, bool incl, bool charges, bool roundOff, params BillLineInput[] lines) =>
        BillCalculator.Calculate(lines, billPct, billAmt, intra, incl, charges, roundOff);

    [Fact]
    public void Bill_discount_is_spread_over_the_lines_before_tax()
    {
        // A 10.00 discount over nets of 60 and 40 gives 6 and 4.
        var r = Calc(0, 10, true, false, true, true, new(1, 60, 18), new(1, 40, 18));

        // The 10 bill discount is split in proportion to the line amounts: 10 × 60/100 = 6 and 10
        // × 40/100 = 4.
        Assert.Equal([6m, 4m], r.Lines.Select(l => l.Discount));
        Assert.Equal((100m, 10m, 90m), (r.SubTotal, r.Discount, r.Taxable));
        Assert.Equal((8.10m, 8.10m, 0m, 16.20m), (r.Cgst, r.Sgst, r.Igst, r.Tax));
        // 90 taxable + 16.20 tax = 106.20; rounding to the rupee gives 106 with a signed round-off
        // of −0.20.
        Assert.Equal((-0.20m, 106m), (r.RoundOff, r.GrandTotal));
    }

    [Fact]
    public void Last_line_takes_the_rounding_left_of_the_bill_discount()
    {
        var r = Calc(0, 10, true, false, true, true, new(1, 10, 0), new(1, 10, 0), new(1, 10, 0));
        // Each share of 10/3 rounds to 3.33, and the last line takes 10 − 6.66 = 3.34, so the
        // shares add up to the bill discount.
        Assert.Equal([3.33m, 3.33m, 3.34m], r.Lines.Select(l => l.Discount));
    }

    [Theory]
    [InlineData(true, true, true, 100, 9, 0, 118)]     // 118.00 inclusive at 18% is 100.00 + 9 + 9
    [InlineData(false, true, true, 100, 0, 18, 118)]   // inter-state: IGST
    [InlineData(true, false, true, 118, 10.62, 0, 139)] // exclusive: tax on top, rounded off
    [InlineData(true, true, false, 118, 0, 0, 118)]    // exempt bill: inclusive rate is not reduced
    public void Tax_follows_state_inclusion_and_bill_kind(bool intra, bool incl, bool charges,
        double taxable, double cgst, double igst, double grand)
    {
        // One line of quantity 1 at rate 118 with 18 % tax, and no discounts, in each case.
        var r = Calc(0, 0, intra, incl, charges, true, new BillLineInput(1, 118, 18));
        Assert.Equal(((decimal)taxable, (decimal)cgst, (decimal)cgst, (decimal)igst, (decimal)grand),
            (r.Taxable, r.Cgst, r.Sgst, r.Igst, r.GrandTotal));
    }

    [Theory]
    [InlineData(1234.50, true, 1235, 0.50)]
    [InlineData(1234.49, true, 1234, -0.49)]
    [InlineData(1234.49, false, 1234.49, 0)]
    public void Grand_total_rounds_to_the_rupee_with_signed_round_off(double rate, bool roundOff, double grand, double diff)
    {
        // Tax is 0, so the grand total is just the rate before any rounding.
        var r = Calc(0, 0, true, false, true, roundOff, new BillLineInput(1, (decimal)rate, 0));
        Assert.Equal(((decimal)grand, (decimal)diff), (r.GrandTotal, r.RoundOff));
    }

    [Fact]
    public void Line_amount_beats_line_percent_and_bill_percent_beats_bill_amount()
    {
        // The line's amount of 10 is used instead of its 50 %; then the 10 % bill percentage is
        // used instead of the 50 bill amount.
        var r = Calc(10, 50, true, false, true, true, new BillLineInput(1, 100, 0, DiscountPercent: 50, DiscountAmount: 10));
        Assert.Equal(19m, r.Discount); // 10 on the line, then 10% of the remaining 90
        Assert.Equal(81m, r.GrandTotal);
    }

    /// <summary>
    /// Each row breaks one rule, and the calculator throws ArgumentException instead of returning a
    /// total.
    /// </summary>
    [Theory]
    [InlineData(0, 10, 0, 0, 0, 0, 0)]   // no quantity
    [InlineData(1, -1, 0, 0, 0, 0, 0)]   // negative rate
    [InlineData(1, 10, 101, 0, 0, 0, 0)] // tax percent over 100
    [InlineData(1, 10, 0, 101, 0, 0, 0)] // line discount percent over 100
    [InlineData(1, 10, 0, 0, -1, 0, 0)]  // negative line discount
    [InlineData(1, 10, 0, 0, 11, 0, 0)]  // line discount over the line amount
    [InlineData(1, 10, 0, 0, 0, 101, 0)] // bill discount percent over 100
    [InlineData(1, 10, 0, 0, 0, 0, -1)]  // negative bill discount
    [InlineData(1, 10, 0, 0, 0, 0, 11)]  // bill discount over the bill amount
    public void Bad_input_is_refused(int qty, int rate, int tax, int discPct, int discAmt, int billPct, int billAmt) =>
        Assert.Throws<ArgumentException>(() => Calc(billPct, billAmt, true, false, true, true, new BillLineInput(qty, rate, tax, discPct, discAmt)));
}

public class DiscountCalculatorTests
{
    /// <summary>
    /// A leg with no Type set; the theory below finds that only a "percentage" type, in any case,
    /// or an unset type makes its Value a percentage.
    /// </summary>
    static DiscountComponent Pct(decimal v, string source = "Manual") => new() { Value = v, Source = source };

    [Fact]
    public void Percentages_compound_on_what_is_left()
    {
        var legs = new[] { Pct(10), Pct(10) };
        // The legs compound: 10 % of 100 is 10, then 10 % of the remaining 90 is 9, so 19 in all.
        Assert.Equal((19m, 19m), DiscountCalculator.Apply(100, legs, null));
        Assert.Equal([10m, 9m], legs.Select(l => l.Amount));
        Assert.DoesNotContain(legs, l => l.Trimmed);
    }

    [Fact]
    public void Cap_trims_the_leg_that_overshoots_it()
    {
        // gross 199.99 at maxPct 15 gives a ceiling of 30.00: 20.00, then 10.00 of 18.00.
        var legs = new[] { Pct(10), Pct(10) };
        var (discount, _) = DiscountCalculator.Apply(199.99m, legs, 15);
        Assert.Equal(30m, discount);
        // The first leg of 20.00 fits under the ceiling, so the second leg's 18.00 is cut to the
        // 10.00 left and flagged Trimmed.
        Assert.Equal([(20m, false), (10m, true)], legs.Select(l => (l.Amount, l.Trimmed)));
    }

    [Theory]
    [InlineData("Percentage", 30, 15, false)]
    [InlineData("percentage", 30, 15, false)]
    [InlineData("Amount", 30, 30, false)]
    [InlineData("Flat", 80, 50, false)] // unknown type is an amount; cut to the price without Trimmed
    public void Type_decides_percent_or_amount(string type, int value, int expected, bool trimmed)
    {
        // 30 % of 50 is 15; an amount of 30 stays 30; 80 as an amount is cut to the price of 50.
        var leg = new DiscountComponent { Type = type, Value = value };
        Assert.Equal(expected, DiscountCalculator.Apply(50, [leg], null).Discount);
        Assert.Equal(trimmed, leg.Trimmed);
    }

    [Fact]
    public void Zero_gross_or_no_components_give_nothing()
    {
        // With a zero gross amount, no percentage leg gives anything.
        Assert.Equal((0m, 0m), DiscountCalculator.Apply(0, [Pct(10)], null));
        // A null leg list is taken as no discount and does not throw.
        Assert.Equal((0m, 0m), DiscountCalculator.Apply(100, null!, null));
    }

    [Fact]
    public void Sources_and_breakdown_json()
    {
        var legs = new[] { Pct(5), Pct(5, "IndividualDiscount"), Pct(1) };
        // Distinct sources are joined with "+" in first-seen order, so the second "Manual" leg
        // adds nothing new.
        Assert.Equal("Manual+IndividualDiscount", DiscountCalculator.SummariseSources(legs));
        Assert.Null(DiscountCalculator.SummariseSources([]));
        Assert.Null(DiscountCalculator.Serialize([]));
        // A serialize and deserialize round trip keeps each leg, its source and their order,
        // repeats included.
        Assert.Equal(["Manual", "IndividualDiscount", "Manual"],
            DiscountCalculator.Deserialize(DiscountCalculator.Serialize(legs)).Select(l => l.Source));
    }

    /// <summary>
    /// Missing, JSON null and malformed text all read back as an empty list instead of throwing.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("null")]
    [InlineData("{not json")]
    public void Missing_or_malformed_breakdown_reads_as_empty(string? json) =>
        Assert.Empty(DiscountCalculator.Deserialize(json));
}

public class GstSlabTests
{
    [Theory]
    [InlineData(1000, 28, 18, 1, 18)]     // at the slab price: the default
    [InlineData(1000.01, 28, 18, 2, 28)]  // strictly above: slab two
    [InlineData(2000, -1, 18, 1, 18)]     // slab two without its percent: the default
    [InlineData(500, 28, -1, 0, -1)]      // default code without a percent: nothing
    public void Pick_takes_slab_two_above_its_price(double price, int abovePct, int defaultPct, int code, int pct)
    {
        // In the test data, −1 stands for a missing percent. The slab price is 1000, slab two is
        // code 2, and the default is code 1.
        var o = new LineOptionsDto
        {
            GstSlabPrice = 1000, GstAboveTaxCodeId = 2, GstAbovePercent = abovePct < 0 ? null : abovePct,
            DefaultTaxCodeId = 1, DefaultTaxPercent = defaultPct < 0 ? null : defaultPct,
        };
        // Pick returns the (code, percent) pair or null; a price equal to the slab price still
        // takes the default.
        Assert.Equal(pct < 0 ? null : (code, (decimal)pct), GstSlab.Pick(o, (decimal)price));
    }
}
