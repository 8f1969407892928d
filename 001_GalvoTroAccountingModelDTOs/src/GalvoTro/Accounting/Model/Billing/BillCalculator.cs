using System;
using System.Collections.Generic;
using System.Linq;

namespace GalvoTro.Accounting.Model.Billing;

/// <summary>Result for one bill line; money values are rounded to 2 places.</summary>
public sealed record BillLineResult(
    decimal Gross, decimal Discount, decimal Taxable, decimal TaxPercent,
    decimal Cgst, decimal Sgst, decimal Igst, decimal Tax, decimal Net);

/// <summary>Result for a whole bill, after bill level discount and round off.</summary>
public sealed record BillResult(
    IReadOnlyList<BillLineResult> Lines,
    decimal SubTotal, decimal Discount, decimal Taxable,
    decimal Cgst, decimal Sgst, decimal Igst, decimal Tax,
    decimal RoundOff, decimal GrandTotal);

/// <summary>Money math for bills. Pure, no database access.</summary>
/// <remarks>
/// A bill level discount is spread over the lines in proportion to each
/// line's discounted amount before tax is worked out.
/// </remarks>
public static class BillCalculator
{
    /// <summary>Rounds to the nearest paise using midpoint-away-from-zero so
    /// 0.005 rounds up to 0.01.</summary>
    private static decimal R2(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);

    /// <summary>Computes a complete bill. GST splits to CGST and SGST for
    /// intra-state, IGST for inter-state; the bill total rounds off to the
    /// nearest rupee.</summary>
    /// <param name="intraState">Same state for company and party (CGST+SGST vs IGST).</param>
    /// <param name="pricesIncludeTax">True when entered rates are tax inclusive.</param>
    /// <param name="chargesTax">False for an exempt bill; no tax is charged then.</param>
    /// <param name="roundOff">False to keep the Grand Total as computed.</param>
    /// <exception cref="ArgumentException">A line has no quantity, a negative rate,
    /// a percent outside 0 to 100, or a discount larger than the amount it discounts.</exception>
    public static BillResult Calculate(
        IReadOnlyList<BillLineInput> lines,
        decimal billDiscountPercent, decimal billDiscountAmount,
        bool intraState, bool pricesIncludeTax, bool chargesTax, bool roundOff = true)
    {
        // Phase 1, per line.
        var gross = new decimal[lines.Count];
        var disc = new decimal[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            var l = lines[i];
            if (l.Quantity <= 0) throw new ArgumentException("Quantity must be greater than zero.");
            if (l.Rate < 0) throw new ArgumentException("Rate cannot be negative.");
            if (l.TaxPercent is < 0 or > 100) throw new ArgumentException("Tax percent must be between 0 and 100.");
            if (l.DiscountPercent is < 0 or > 100) throw new ArgumentException("Discount percent must be between 0 and 100.");
            if (l.DiscountAmount < 0) throw new ArgumentException("Discount cannot be negative.");
            gross[i] = R2(l.Quantity * l.Rate);
            // A positive discount amount wins over the discount percent.
            disc[i] = l.DiscountAmount > 0
                ? l.DiscountAmount
                : R2(gross[i] * l.DiscountPercent / 100);
            if (disc[i] > gross[i]) throw new ArgumentException("A line discount is more than the line amount.");
        }

        // Phase 2, the discount that applies to the whole bill.
        if (billDiscountPercent is < 0 or > 100) throw new ArgumentException("Bill discount percent must be between 0 and 100.");
        if (billDiscountAmount < 0) throw new ArgumentException("Discount cannot be negative.");
        decimal subTotal = gross.Sum() - disc.Sum();
        // A bill discount percent above zero wins over the bill discount amount.
        decimal discount = billDiscountPercent > 0
            ? R2(subTotal * billDiscountPercent / 100)
            : billDiscountAmount;
        if (discount > subTotal) throw new ArgumentException("Bill discount is more than the bill amount.");
        // Spreading is skipped when the sub total is zero, since each share divides by it.
        if (discount > 0 && subTotal > 0)
        {
            decimal applied = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                decimal base0 = gross[i] - disc[i];
                // The last line takes whatever is left, so the shares add up to exactly the bill
                // discount despite rounding; 10.00 over three equal lines gives 3.33, 3.33 and
                // 3.34.
                decimal add = i == lines.Count - 1
                    ? discount - applied
                    : R2(discount * base0 / subTotal);
                // A share is capped at the line's own discounted amount, so a line's total
                // discount never exceeds its gross.
                add = Math.Min(add, base0);
                disc[i] += add;
                applied += add;
            }
        }

        // Phase 3, taxes and totals per line.
        var rows = new List<BillLineResult>(lines.Count);
        for (int i = 0; i < lines.Count; i++)
        {
            // An exempt bill treats every line as 0%, so inclusive rates are not reduced.
            decimal tax = chargesTax ? lines[i].TaxPercent : 0;
            decimal amt = gross[i], d = disc[i];
            if (pricesIncludeTax && tax > 0)
            {
                decimal factor = 1 + tax / 100;
                // For tax inclusive rates, gross and discount are each divided by 1 plus the rate;
                // 118.00 at 18% becomes 100.00.
                amt = R2(gross[i] / factor);
                d = R2(disc[i] / factor);
            }
            decimal taxable = amt - d;
            decimal cgst = intraState ? R2(taxable * (tax / 2) / 100) : 0;
            // SGST copies the rounded CGST, so both halves always match.
            decimal sgst = intraState ? cgst : 0;
            decimal igst = intraState ? 0 : R2(taxable * tax / 100);
            decimal taxAmt = cgst + sgst + igst;
            rows.Add(new BillLineResult(amt, d, taxable, tax, cgst, sgst, igst, taxAmt, taxable + taxAmt));
        }

        decimal preTotal = rows.Sum(l => l.Net);
        // The round off is the signed difference; 1234.50 becomes 1235 with round off 0.50, and
        // 1234.49 becomes 1234 with -0.49.
        decimal grand = roundOff ? Math.Round(preTotal, MidpointRounding.AwayFromZero) : preTotal;
        return new BillResult(
            rows,
            rows.Sum(l => l.Gross), rows.Sum(l => l.Discount), rows.Sum(l => l.Taxable),
            rows.Sum(l => l.Cgst), rows.Sum(l => l.Sgst), rows.Sum(l => l.Igst), rows.Sum(l => l.Tax),
            grand - preTotal, grand);
    }
}
