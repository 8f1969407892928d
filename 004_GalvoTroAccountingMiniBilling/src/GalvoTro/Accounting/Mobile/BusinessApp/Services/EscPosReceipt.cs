/*
 * Turns bill, return, cash-entry and shift-summary data into complete ESC/POS byte streams for a
 * receipt printer with a given column width. Each public builder creates its own W buffer and
 * writes Init, plus an optional drawer pulse for the sale, return and entry slips. It then
 * alternates raw control bytes with text lines laid out by LR and Wrap, and ends with blank lines
 * and a cut. All text passes through Clean, so only printable ASCII reaches the printer and every
 * width is counted as one column per character. Bold and double size stay on until switched off,
 * so each On is followed by its Off, while alignment is simply switched where it is needed.
 */
using System.Text;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

// ---------------------------------------------------------------------------
// ESC/POS builders for the Mini Billing desk app.
//
// Layout rule: a fixed-pitch font advances exactly one character cell per
// column, so a line that fits `Cols` columns always fits the paper.
// ---------------------------------------------------------------------------
public static class EscPosReceipt
{
    private static readonly byte[] Init = { 0x1B, 0x40, 0x1B, 0x74, 0x00 };              // reset, code page 437
    private static readonly byte[] AlignLeft = { 0x1B, 0x61, 0x00 };
    private static readonly byte[] AlignCenter = { 0x1B, 0x61, 0x01 };
    private static readonly byte[] AlignRight = { 0x1B, 0x61, 0x02 };
    private static readonly byte[] BoldOn = { 0x1B, 0x45, 0x01 };
    private static readonly byte[] BoldOff = { 0x1B, 0x45, 0x00 };
    private static readonly byte[] DoubleOn = { 0x1D, 0x21, 0x11 };                       // double width+height
    private static readonly byte[] DoubleOff = { 0x1D, 0x21, 0x00 };
    private static readonly byte[] Cut = { 0x1D, 0x56, 0x42, 0x00 };                     // partial cut + feed

    /// <summary>ESC p - pulse the cash drawer.</summary>
    public static byte[] DrawerKick() => new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA };

    // ------------------------------------------------------------------
    // Sales bill
    // ------------------------------------------------------------------
    public static byte[] Bill(PosBillResponse b, int cols, string footer, bool kickDrawer)
    {
        var w = new W(cols);
        // Init goes first so that states left on by an earlier job do not carry into this receipt,
        // and the drawer pulse is sent before any text.
        w.Raw(Init);
        if (kickDrawer) w.Raw(DrawerKick());

        w.Raw(AlignCenter);
        w.Raw(BoldOn);
        // The company name is upper-cased with the invariant culture and wrapped, so a long name
        // spans several centred bold lines instead of being clipped.
        foreach (var l in Wrap(b.CompanyName.ToUpperInvariant(), cols)) w.Line(l);
        w.Raw(BoldOff);
        if (!string.IsNullOrWhiteSpace(b.CompanyAddress))
            foreach (var l in Wrap(b.CompanyAddress, cols)) w.Line(l);
        if (!string.IsNullOrWhiteSpace(b.CompanyPhone)) w.Line("Ph: " + b.CompanyPhone);
        if (!string.IsNullOrWhiteSpace(b.CompanyGstin)) w.Line("GSTIN: " + b.CompanyGstin);

        w.Raw(BoldOn);
        // A Voided status wins over Offline, and Offline wins over the bill type's own title.
        // Duplicate is not a title but an extra line underneath it, so a duplicate copy still
        // shows its normal type.
        w.Line(b.Status == "Voided" ? "*** VOID ***" : b.Status == "Offline" ? "PROVISIONAL BILL" : PosBillTypes.Title(b.BillType));
        w.Raw(BoldOff);
        if (b.Status == "Duplicate") w.Line("(DUPLICATE)");

        var decl = PosBillTypes.Declaration(b.BillType);
        // When Declaration yields null, nothing is printed here.
        if (decl != null) foreach (var l in Wrap(decl, cols)) w.Line(l);

        w.Raw(AlignLeft);
        w.Rule();
        // The date format always gives 14 characters, so on 32 columns the left part gets at most
        // 32 - 14 - 1 = 17 columns, and a long bill number is trimmed.
        w.Line(LR("Bill: " + b.BillNo, b.BillDate.ToString("dd-MM-yy HH:mm"), cols));
        if (!string.IsNullOrWhiteSpace(b.CounterCode))
            w.Line(LR("Counter: " + b.CounterCode, Cut14(b.CashierName), cols));
        // Walk-in bills print no customer line, and the phone is appended only when it is present.
        if (!b.IsWalkIn)
            w.Line("Customer: " + Clean(b.CustomerName) + (string.IsNullOrWhiteSpace(b.CustomerPhone) ? "" : " " + b.CustomerPhone));
        w.Rule();

        foreach (var ln in b.Lines)
        {
            // Item names wrap in full on their own lines; only the quantity and rate line below is
            // squeezed by LR.
            foreach (var l in Wrap(ln.Name, cols)) w.Line(l);
            // Quantity and percent drop trailing zeros, giving for example "2 x 45.00 (18%)" or
            // "1.5 x 60.00 (2.5%)". A zero tax rate prints no bracket.
            var rate = "  " + Qty(ln.Quantity) + " x " + Money(ln.Rate) + (ln.TaxPercent > 0 ? $" ({ln.TaxPercent:0.##}%)" : "");
            // The right column is the line total, tax included.
            w.Line(LR(rate, Money(ln.Taxable + ln.Tax), cols));
            if (ln.Discount > 0) w.Line(LR("  Discount", "-" + Money(ln.Discount), cols));
        }
        w.Rule();

        // Items counts bill lines, while Qty adds their quantities, so two lines of 2 and 0.5
        // print "Items 2  Qty 2.5".
        var qty = b.Lines.Sum(x => x.Quantity);
        w.Line(LR($"Items {b.Lines.Count}  Qty {Qty(qty)}", "", cols));
        w.Line(LR("Sub total", Money(b.SubTotal), cols));
        if (b.Discount > 0) w.Line(LR("Discount", "-" + Money(b.Discount), cols));
        // Taxable appears only for bill types that charge tax, and each GST part and cess appears
        // only when it is above zero.
        if (PosBillTypes.ChargesTax(b.BillType)) w.Line(LR("Taxable", Money(b.Taxable), cols));
        if (b.Cgst > 0) w.Line(LR("CGST", Money(b.Cgst), cols));
        if (b.Sgst > 0) w.Line(LR("SGST", Money(b.Sgst), cols));
        if (b.Igst > 0) w.Line(LR("IGST", Money(b.Igst), cols));
        if (b.Cess > 0) w.Line(LR("Cess", Money(b.Cess), cols));
        // Round off prints for either sign, so a downward adjustment shows as, for example, -0.40.
        if (b.RoundOff != 0) w.Line(LR("Round off", Money(b.RoundOff), cols));
        w.Rule();

        w.Raw(BoldOn); w.Raw(DoubleOn);
        // In double width each character takes two columns, so LR gets cols / 2 to span the same
        // paper: 48 columns give a 24-character TOTAL line.
        w.Line(LR("TOTAL", Money(b.GrandTotal), cols / 2));
        w.Raw(DoubleOff); w.Raw(BoldOff);

        w.Rule();
        foreach (var p in b.Payments)
        {
            // For cash with a tendered amount, the slip shows what was handed over rather than the
            // amount applied, and the Change line follows it.
            var tend = p.Mode == "Cash" && p.Tendered.HasValue ? p.Tendered.Value : p.Amount;
            w.Line(LR(p.Mode + (string.IsNullOrWhiteSpace(p.ReferenceNo) ? "" : " " + p.ReferenceNo), Money(tend), cols));
        }
        if (b.ChangeReturned > 0) { w.Raw(BoldOn); w.Line(LR("Change", Money(b.ChangeReturned), cols)); w.Raw(BoldOff); }
        if (b.CreditAmount > 0) w.Line(LR("On account", Money(b.CreditAmount), cols));

        // A UPI QR is printed only when part of the bill is left on account, and only for that
        // amount. An offline bill passes no bill number because its number is not final yet, and a
        // null link skips the whole block.
        if (b.CreditAmount > 0)
        {
            var pay = PosUpi.Link(b.UpiId, b.UpiName ?? b.CompanyName, b.CreditAmount,
                                  b.Status == "Offline" ? null : b.BillNo);
            if (pay != null)
            {
                w.Rule();
                w.Raw(AlignCenter);
                w.Line("Scan to pay " + Money(b.CreditAmount));
                // QrCode ends with its own line feed, so the UPI id prints below the symbol.
                w.Raw(QrCode(pay));
                w.Line(b.UpiId!);
                w.Raw(AlignLeft);
            }
        }

        // The footer and the offline notice stay centred up to the cut; the next job's Init resets
        // the alignment.
        if (!string.IsNullOrWhiteSpace(footer))
        {
            w.Rule();
            w.Raw(AlignCenter);
            foreach (var l in Wrap(footer, cols)) w.Line(l);
        }
        if (b.Status == "Offline")
        {
            w.Rule();
            w.Raw(AlignCenter);
            foreach (var l in Wrap("Printed while offline. The final bill number is issued when the bill syncs; keep this slip.", cols))
                w.Line(l);
        }

        w.Line(""); w.Line("");
        w.Raw(Cut);
        return w.ToArray();
    }

    // ------------------------------------------------------------------
    // Sales return / credit note.
    // ------------------------------------------------------------------
    public static byte[] ReturnSlip(PosReturnResponse r, int cols, bool kickDrawer)
    {
        var w = new W(cols);
        w.Raw(Init);
        if (kickDrawer) w.Raw(DrawerKick());

        w.Raw(AlignCenter);
        w.Raw(BoldOn);
        foreach (var l in Wrap(r.CompanyName.ToUpperInvariant(), cols)) w.Line(l);
        w.Raw(BoldOff);
        if (!string.IsNullOrWhiteSpace(r.CompanyAddress))
            foreach (var l in Wrap(r.CompanyAddress, cols)) w.Line(l);
        if (!string.IsNullOrWhiteSpace(r.CompanyGstin)) w.Line("GSTIN: " + r.CompanyGstin);
        w.Raw(BoldOn);
        // IsVoid only picks the heading; a whole-bill void and a partial return both print as a
        // credit note.
        w.Line(r.IsVoid ? "BILL VOID / CREDIT NOTE" : "SALES RETURN / CREDIT NOTE");
        w.Raw(BoldOff);

        w.Raw(AlignLeft);
        w.Rule();
        w.Line(LR("Note: " + r.ReturnNo, r.ReturnDate.ToString("dd-MM-yy HH:mm"), cols));
        // "Ctr " is printed even when the counter code is empty, and unlike on bills the customer
        // line is always printed.
        w.Line(LR("Against: " + r.BillNo, "Ctr " + r.CounterCode, cols));
        w.Line("Customer: " + Clean(r.CustomerName));
        if (!string.IsNullOrWhiteSpace(r.Reason)) foreach (var l in Wrap("Reason: " + r.Reason, cols)) w.Line(l);
        w.Rule();

        foreach (var ln in r.Lines)
        {
            foreach (var l in Wrap(ln.Name, cols)) w.Line(l);
            // The right column is each line's Net amount, unlike bills, which print taxable plus
            // tax.
            w.Line(LR("  " + Qty(ln.Quantity) + " x " + Money(ln.Rate), Money(ln.Net), cols));
        }
        w.Rule();
        w.Line(LR("Taxable", Money(r.Taxable), cols));
        w.Line(LR("GST", Money(r.Tax), cols));
        w.Raw(BoldOn);
        w.Line(LR("CREDIT NOTE", Money(r.Amount), cols));
        w.Raw(BoldOff);
        // One line is printed per refund mode. When nothing was refunded but the note has a value,
        // that value is shown as kept as credit.
        foreach (var m in r.Refunds) w.Line(LR("Refund " + m.Mode, Money(m.Amount), cols));
        if (r.RefundAmount == 0 && r.Amount > 0) w.Line(LR("Kept as credit", Money(r.Amount), cols));

        w.Line(""); w.Line("");
        w.Raw(Cut);
        return w.ToArray();
    }

    // ------------------------------------------------------------------
    // QR code (GS ( k): model 2, module size 6, error correction M.
    // ------------------------------------------------------------------
    private static byte[] QrCode(string text)
    {
        var data = Encoding.ASCII.GetBytes(text);
        // The two length bytes count the three bytes that follow them in the store command plus
        // the data, low byte first. A 60-byte link gives 63, written as 63, 0, and a 300-byte link
        // gives 303, written as 47, 1.
        int len = data.Length + 3;
        using var ms = new MemoryStream();
        // Model, module size and error correction are set before the data is stored, and the
        // symbol is printed only after the store.
        ms.Write(new byte[] { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00 });   // model 2
        ms.Write(new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x06 });         // module size
        ms.Write(new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x31 });         // error correction
        ms.Write(new byte[] { 0x1D, 0x28, 0x6B, (byte)(len & 0xFF), (byte)(len >> 8), 0x31, 0x50, 0x30 }); // store data
        ms.Write(data);
        ms.Write(new byte[] { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 });         // print symbol
        ms.WriteByte(0x0A);
        return ms.ToArray();
    }

    // ------------------------------------------------------------------
    // Cash entry slip.
    // ------------------------------------------------------------------
    public static byte[] EntrySlip(PosShiftEntryDto e, int cols, bool kickDrawer)
    {
        var w = new W(cols);
        w.Raw(Init);
        if (kickDrawer) w.Raw(DrawerKick());

        w.Raw(AlignCenter);
        w.Raw(BoldOn);
        foreach (var l in Wrap(e.CompanyName.ToUpperInvariant(), cols)) w.Line(l);
        w.Raw(BoldOff);
        if (!string.IsNullOrWhiteSpace(e.CompanyPhone)) w.Line("Ph: " + e.CompanyPhone);
        w.Raw(BoldOn);
        // Any entry type other than Due or CashIn is titled CASH OUT.
        w.Line(e.EntryType == "Due" ? "PAYMENT RECEIVED" : e.EntryType == "CashIn" ? "CASH IN" : "CASH OUT");
        w.Raw(BoldOff);

        w.Raw(AlignLeft);
        w.Rule();
        w.Line(LR($"Counter {e.CounterCode}", e.CreatedOn.ToString("dd-MM-yy HH:mm"), cols));
        // The customer name is checked only for null, so an empty name still prints "From: ".
        if (e.CustomerName != null)
            foreach (var l in Wrap("From: " + e.CustomerName, cols)) w.Line(l);
        if (!string.IsNullOrWhiteSpace(e.Description))
            foreach (var l in Wrap(e.Description, cols)) w.Line(l);
        w.Raw(BoldOn);
        w.Line(LR(e.Mode, Money(e.Amount), cols));
        w.Raw(BoldOff);
        // Still due prints whenever a balance is supplied, including a zero balance.
        if (e.BalanceAfter is { } bal) w.Line(LR("Still due", Money(bal), cols));

        w.Line("");
        w.Line("Signature: ______________");
        w.Line(""); w.Line("");
        w.Raw(Cut);
        return w.ToArray();
    }

    // ------------------------------------------------------------------
    // Shift report - X (so far) or Z (closed).
    // ------------------------------------------------------------------
    public static byte[] ShiftReport(PosSessionSummaryDto z, int cols, bool closed)
    {
        // Shift reports never pulse the drawer, and closed chooses between the Z and X headings.
        var w = new W(cols);
        w.Raw(Init);
        w.Raw(AlignCenter);
        w.Raw(BoldOn);
        w.Line(closed ? "Z REPORT - SHIFT CLOSED" : "X REPORT - SHIFT SO FAR");
        w.Raw(BoldOff);
        w.Raw(AlignLeft);
        w.Rule();

        var s = z.Session;
        w.Line(LR("Counter " + s.CounterCode, Cut14(s.CashierName), cols));
        // Session times go through ToLocalTime before formatting, while bill and entry dates print
        // as they are stored.
        w.Line(LR("Opened", s.OpenedOn.ToLocalTime().ToString("dd-MM-yy HH:mm"), cols));
        if (s.ClosedOn is { } c) w.Line(LR("Closed", c.ToLocalTime().ToString("dd-MM-yy HH:mm"), cols));
        w.Rule();

        w.Line(LR("Bills", z.BillCount.ToString(), cols));
        if (z.VoidCount > 0) w.Line(LR("Voids", $"{z.VoidCount} / {Money(z.VoidAmount)}", cols));
        w.Line(LR("Gross sales", Money(z.GrossSales), cols));
        w.Line(LR("Discount", "-" + Money(z.DiscountTotal), cols));
        w.Line(LR("Tax", Money(z.TaxTotal), cols));
        w.Raw(BoldOn);
        w.Line(LR("NET SALES", Money(z.NetSales), cols));
        w.Raw(BoldOff);
        w.Rule();

        foreach (var m in z.ByMode)
            w.Line(LR($"{m.Mode} ({m.Count})", Money(m.Amount), cols));

        w.Rule();
        w.Line(LR("Opening cash", Money(z.OpeningCash), cols));
        w.Line(LR("Cash sales (net)", Money(z.CashSales), cols));
        if (z.DueCash > 0) w.Line(LR("Dues received in cash", Money(z.DueCash), cols));
        if (z.DueOther > 0) w.Line(LR("Dues by UPI / card", Money(z.DueOther), cols));
        // Due entries are skipped here because the two Dues lines already total them. Cash-in
        // lines print unsigned and cash-out lines with a leading minus.
        foreach (var ln in z.Entries.Where(x => x.EntryType != "Due"))
            w.Line(LR((ln.EntryType == "CashIn" ? "In: " : "Out: ") + ln.Description,
                      (ln.EntryType == "CashIn" ? "" : "-") + Money(ln.Amount), cols));
        // Returns and voids share one line with a combined amount, printed whenever either count
        // is non-zero.
        if (z.ReturnCount + z.VoidCount > 0)
            w.Line(LR($"Returns {z.ReturnCount} / voids {z.VoidCount}", Money(z.ReturnAmount + z.VoidAmount), cols));
        w.Line(LR("Expected cash", Money(z.ExpectedCash), cols));
        // This block appears only once cash has been counted, and the amount prints unsigned, so a
        // difference of -25 reads "SHORT 25.00". A null difference fails both comparisons and
        // prints "DIFFERENCE 0.00".
        if (s.CountedCash is { } counted)
        {
            w.Line(LR("Counted cash", Money(counted), cols));
            w.Raw(BoldOn);
            w.Line(LR(s.CashDifference < 0 ? "SHORT" : s.CashDifference > 0 ? "EXCESS" : "DIFFERENCE",
                      Money(Math.Abs(s.CashDifference.GetValueOrDefault())), cols));
            w.Raw(BoldOff);
        }
        if (z.FirstBillNo != null) w.Line(LR("Bills", z.FirstBillNo + " .. " + z.LastBillNo, cols));

        w.Line(""); w.Line("");
        w.Raw(Cut);
        return w.ToArray();
    }

    // ------------------------------------------------------------------
    // Line composition - everything below assumes a fixed-pitch font.
    // ------------------------------------------------------------------
    private static string Money(decimal v) => v.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// Whole quantities print with no decimals (3, not 3.000), and others keep up to three decimals
    /// in the invariant culture, for example 1.125.
    /// </summary>
    private static string Qty(decimal v) => v == Math.Truncate(v) ? ((long)v).ToString() : v.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Clean runs before the length check, so the 14 characters counted are ones that will print;
    /// null becomes an empty string.
    /// </summary>
    private static string Cut14(string s) => Clean(s ?? "").Length <= 14 ? Clean(s ?? "") : Clean(s)[..14];

    /// <summary>
    /// Pads between left and right so the line is cols wide, trimming only the left part and always
    /// leaving at least one space. With 32 columns, "Sub total" (9) and "123.45" (6) get 17 spaces,
    /// and a 30-character left part beside a 6-character right part is cut to 25.
    /// </summary>
    private static string LR(string left, string right, int cols)
    {
        left = Clean(left); right = Clean(right);
        // When the right part leaves no room at all, the left part becomes empty.
        if (left.Length > cols - right.Length - 1) left = (cols - right.Length - 1) > 0 ? left[..(cols - right.Length - 1)] : "";
        return left + new string(' ', Math.Max(1, cols - left.Length - right.Length)) + right;
    }

    /// <summary>Break on spaces so words are not chopped across lines where possible.</summary>
    private static IEnumerable<string> Wrap(string text, int cols)
    {
        text = Clean(text);
        // Empty or fully stripped text still yields one blank line.
        if (text.Length == 0) { yield return ""; yield break; }
        while (text.Length > cols)
        {
            // Searches backwards from index cols-1 over the first cols characters for a space.
            // With cols 10 and "ALPHA BETA GAMMA", the space is at 5, so "ALPHA" is emitted and
            // "BETA GAMMA" (10 characters) fits on the next line.
            var cut = text.LastIndexOf(' ', cols - 1, cols);
            // With no usable space (none, or only at index 0), the text is cut hard at exactly
            // cols characters.
            if (cut <= 0) cut = cols;
            yield return text[..cut].TrimEnd();
            // TrimStart drops the break space and any run of spaces, so the next line does not
            // start indented.
            text = text[cut..].TrimStart();
        }
        yield return text;
    }

    // The printer code page has no Malayalam glyphs. Anything outside printable
    // ASCII would come out as "?", so it is stripped here; the rupee sign is
    // written as "Rs" and a tab as a space.
    private static string Clean(string s)
    {
        // Line breaks and other control characters below 0x20 are dropped too, so text split over
        // several lines joins up with no separator before Wrap breaks it again.
        var sb = new StringBuilder(s.Length);
        foreach (var c in s)
        {
            // The rupee sign expands to two characters, so the cleaned text can be longer than the
            // input.
            if (c == '₹') { sb.Append("Rs"); continue; }
            if (c >= 0x20 && c < 0x7F) sb.Append(c);
            else if (c == '\t') sb.Append(' ');
            // everything else (Malayalam, emoji) is dropped - never a stray '?'.
        }
        return sb.ToString();
    }

    // ------------------------------------------------------------------
    // Writer wrapper around a byte buffer.
    // ------------------------------------------------------------------
    private sealed class W(int cols)
    {
        /// <summary>
        /// pb keeps the column count so that Rule draws dashes across the full width.
        /// </summary>
        int pb = cols;   // printable columns
        private readonly MemoryStream _ms = new();
        public void Raw(byte[] bytes) => _ms.Write(bytes);
        /// <summary>
        /// Line cleans again, so even text passed in directly is printable ASCII before encoding,
        /// and each line ends with one LF byte.
        /// </summary>
        public void Line(string s) { var b = Encoding.ASCII.GetBytes(Clean(s)); _ms.Write(b); _ms.WriteByte(0x0A); }
        public void Rule() => Line(new string('-', pb));
        public byte[] ToArray() => _ms.ToArray();
    }
}
