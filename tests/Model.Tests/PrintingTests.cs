/*
 * Tests for the printed bill HTML and its helpers. One sample bill, varied by status, credit and
 * IGST, is rendered by BillHtml for roll and sheet papers. The markup is checked for titles,
 * tenders, tax summaries, amounts in words, QR images and page splits. Paper lookup and the
 * package schema are checked alongside.
 */
using GalvoTro.Accounting.Model.DTOs.CompanySetup;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;
using GalvoTro.Accounting.Model.Printing;

namespace GalvoTro.Accounting.Model.Tests;

public class BillHtmlTests
{
    /// <summary>
    /// A sample bill with one line of 100 plus 18%. Credit is taken off the paid amount, change is
    /// 200 − 118 = 82 only when nothing is on credit, and IGST moves the tax off CGST and SGST. The
    /// grand total of 1200.50 differs from the line, so the words line can be checked on its own.
    /// </summary>
    static PosBillResponse Bill(string status = "Saved", decimal credit = 0, decimal igst = 0) => new()
    {
        BillNo = "B-7", Status = status, CompanyName = "Shop", UpiId = "shop@okaxis", BillDate = new DateTime(2026, 1, 5),
        IsWalkIn = true, CreditAmount = credit, PaidAmount = 118 - credit, ChangeReturned = credit > 0 ? 0 : 82,
        Lines = [new PosReceiptLine { Name = "Tea", Quantity = 1, Rate = 100, Taxable = 100, TaxPercent = 18, Tax = 18, Net = 118, Hsn = "0902", Unit = "Nos" }],
        Taxable = 100, Cgst = igst > 0 ? 0 : 9, Sgst = igst > 0 ? 0 : 9, Igst = igst, TotalTax = 18, GrandTotal = 1200.50m,
        Payments = [new PosReceiptPayment { Mode = "Cash", Amount = 118 - credit, Tendered = 200 }],
    };

    [Fact]
    public void Roll_receipt_shows_tax_tenders_and_a_QR_for_what_is_owed()
    {
        // Document writes no @page rule for roll paper. The tender row shows the 200 handed over,
        // and the 18 on credit appears as balance due with a QR image.
        var html = BillHtml.Document(Bill(credit: 18), PrintPaper.Roll80, "Visit again");
        Assert.DoesNotContain("@page", html);
        Assert.Contains("<b>TAX INVOICE</b>", html);
        Assert.Contains("1 Nos x 100.00 +18%", html);
        Assert.Contains("<span>Cash</span><span>200.00</span>", html);
        Assert.Contains("<span>Balance due</span><span>18.00</span>", html);
        Assert.Contains("data:image/png;base64,", html);
        Assert.Contains("Visit again", html);
    }

    [Theory]
    [InlineData("Voided", "CANCELLED TAX INVOICE")]
    [InlineData("Duplicate", "TAX INVOICE (DUPLICATE)")]
    public void Title_marks_cancelled_and_duplicate_bills(string status, string title)
    {
        // A voided bill loses the UPI QR even with credit owed, while a duplicate keeps it.
        var html = BillHtml.Body(Bill(status, credit: 18), PrintPaper.Roll58, "");
        Assert.Contains(title, html);
        Assert.Equal(status != "Voided", html.Contains("UPI QR"));
    }

    [Fact]
    public void Sheet_invoice_has_amount_in_words_and_tax_summary()
    {
        var html = BillHtml.Document(Bill(), PrintPaper.A4, "");
        Assert.Contains("@page { size: 210mm 297mm; margin: 0; }", html);
        // 1200.50 becomes One Thousand Two Hundred and Fifty Paise after INR, and the tax of 18
        // gets its own words line.
        Assert.Contains("INR One Thousand Two Hundred and Fifty Paise Only", html);
        Assert.Contains("Tax Amount (in words) : <b>INR Eighteen Only</b>", html);
        // The HSN summary row halves the 18% rate to 9% on the taxable 100, giving 9.00.
        Assert.Contains("<td>0902</td><td class=\"r\">100.00</td><td class=\"r\">9%</td><td class=\"r\">9.00</td>", html);
        Assert.Contains("Page 1 of 1", html);
        // An IGST bill shows an IGST rate column instead of the split, here on A5 paper.
        Assert.Contains("IGST Rate", BillHtml.Body(Bill(igst: 18), PrintPaper.A5, ""));
    }

    [Fact]
    public void Composition_sheet_carries_its_declaration_and_no_tax_columns()
    {
        // Switching to composition changes the title, adds the declaration and removes the CGST
        // columns.
        var html = BillHtml.Body(Bill() with { BillType = PosBillTypes.Composition }, PrintPaper.A4, "");
        Assert.Contains("BILL OF SUPPLY", html);
        Assert.Contains("Composition taxable person", html);
        Assert.DoesNotContain("CGST Rate", html);
    }

    [Fact]
    public void Long_sheet_continues_on_the_next_page()
    {
        var bill = Bill() with
        {
            BillType = PosBillTypes.Unregistered,
            Lines = Enumerable.Range(1, 40).Select(i => new PosReceiptLine { Name = "Item " + i, Quantity = 1, Net = 1 }).ToList(),
        };
        // Forty lines on A4 paper fill a first page of 36 and a second page of the remaining 4.
        Assert.Equal([36, 4], BillHtml.Pages(bill, PrintPaper.A4).Select(p => p.Count));
        var html = BillHtml.Body(bill, PrintPaper.A4, "");
        Assert.Contains("continued on the next page", html);
        Assert.Contains("Page 2 of 2", html);
    }

    /// <summary>
    /// A roll page takes its height in millimetres but never goes under 40, so a zero height gives
    /// 40mm.
    /// </summary>
    [Theory]
    [InlineData(0, "80mm 40mm")]
    [InlineData(120.5, "80mm 120.5mm")]
    public void Roll_page_is_at_least_40mm_tall(double height, string size) =>
        Assert.Equal($"@page {{ size: {size}; margin: 0; }}", BillHtml.PageRule(PrintPaper.Roll80, height));
}

public class PrintPaperTests
{
    /// <summary>
    /// Codes match regardless of case, and unknown or null codes fall back to A4.
    /// </summary>
    [Theory]
    [InlineData("A5", "a5")]
    [InlineData("letter", "a4")]
    [InlineData(null, "a4")]
    public void Find_falls_back_to_A4(string? code, string expected) =>
        Assert.Equal(expected, PrintPaper.Find(code).Code);
}

public class PackageSchemaTests
{
    [Fact]
    public void Find_matches_the_lowercase_key_only()
    {
        // Only the lowercase key finds the section; the same word capitalised gives null.
        Assert.Equal("Accounts", PackageSchema.Find("accounts")?.Sheet);
        Assert.Null(PackageSchema.Find("Accounts"));
    }

    [Fact]
    public void Every_sample_row_has_one_value_per_column()
    {
        // Every sample row must give one value per column, so a column added to a section needs a
        // value in each of its samples.
        foreach (var s in PackageSchema.Sections)
            Assert.All(s.SampleRows, row => Assert.Equal(s.Columns.Count, row.Length));
    }
}
