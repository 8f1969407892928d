/*
 * Tests for the point-of-sale rules and helpers: rate checks against a floor and an MRP, UPI links
 * and QR images, scale barcodes, exact scan lookup, and bill sharing by WhatsApp. Each static
 * helper is called directly with hand-built products or bills. Expected strings and figures are
 * worked out from the inputs.
 */
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.Model.Tests;

public class PosRulesTests
{
    [Theory]
    [InlineData(0, false, true, "more than zero")]
    [InlineData(100_000_000, false, true, "too large")]
    [InlineData(40, false, true, "lowest allowed rate is 50.00")]
    [InlineData(100, false, true, null)]       // 100 at 18% is 118 against an MRP of 118
    [InlineData(100.004, false, true, null)]   // half a paisa of rounding is no overcharge
    [InlineData(101, false, true, "119.18 is more than the MRP 118.00")]
    [InlineData(118, true, true, null)]        // an inclusive rate is the shelf price
    [InlineData(118, false, false, null)]      // no tax on top when the bill charges none
    public void CheckRate_keeps_the_rate_between_floor_and_MRP(double rate, bool incl, bool charges, string? reason)
    {
        // A product with a floor of 50, an MRP of 118 and 18% tax; every case compares its rate
        // with these limits.
        var tea = new PosProductDto { Name = "Tea", MinRate = 50, Mrp = 118, TaxPercent = 18 };
        // The last two arguments say whether the rate already includes tax and whether the bill
        // charges tax. Tax is added before the MRP check only when the rate is exclusive and tax
        // is charged. For example, 101 × 1.18 = 119.18 exceeds 118.
        var got = PosRules.CheckRate(tea, (decimal)rate, incl, charges);
        if (reason is null) Assert.Null(got);
        else Assert.Contains(reason, got);
    }
}

public class PosUpiTests
{
    [Fact]
    public void Link_carries_payee_amount_and_note()
    {
        // The payee name is trimmed and percent-encoded, the amount is written with two decimals,
        // INR is the currency, and the note goes in tn.
        Assert.Equal("upi://pay?pa=shop@okaxis&pn=My%20Shop&am=12.50&cu=INR&tn=B%201",
            PosUpi.Link("shop@okaxis", " My Shop ", 12.5m, "B 1"));
        // With no name, the payee id is used as the name with its @ encoded as %40. The merchant
        // code and reference add mc and tr.
        Assert.Equal("upi://pay?pa=shop@okaxis&pn=shop%40okaxis&am=5.00&cu=INR&mc=5411&tr=R1",
            PosUpi.Link("shop@okaxis", null, 5, merchantCode: "5411", reference: "R1"));
        // The stand link has no amount and no note.
        Assert.Equal("upi://pay?pa=shop@okaxis&pn=Shop&cu=INR", PosUpi.StandLink("shop@okaxis", "Shop"));
    }

    /// <summary>
    /// Link returns null unless the amount is above zero and the id holds an @ with at least two
    /// characters before it.
    /// </summary>
    [Theory]
    [InlineData("shop@okaxis", 0)]
    [InlineData("shop", 10)]
    [InlineData("s@okaxis", 10)]     // name needs two characters
    [InlineData(null, 10)]
    public void No_link_without_a_valid_id_or_an_amount(string? id, int amount) =>
        Assert.Null(PosUpi.Link(id, "Shop", amount));

    [Fact]
    public void QrImage_is_a_png_data_uri()
    {
        // The link is built first, and its text becomes a QR image returned as a base64 data URI.
        var uri = PosUpi.QrImage(PosUpi.Link("shop@okaxis", "Shop", 10)!);
        const string head = "data:image/png;base64,";
        Assert.StartsWith(head, uri);
        // The payload after the prefix is decoded, and its first four bytes are compared with the
        // PNG file signature.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, Convert.FromBase64String(uri[head.Length..])[..4]);
    }
}

public class PosScaleTests
{
    // Prefix 21, item 00042, value 01250, check digit 9.
    const string Code = "2100042012509";

    /// <summary>
    /// Weight mode reads the value digits 01250 as thousandths (1.250), and price mode reads them
    /// as hundredths (12.50). The item code keeps its leading zeros.
    /// </summary>
    [Theory]
    [InlineData(PosScale.Weight, 1.250, null)]
    [InlineData(PosScale.Price, null, 12.50)]
    public void Read_splits_item_code_and_value(string mode, double? weight, double? amount) =>
        Assert.Equal(new ScaleRead("00042", (decimal?)weight, (decimal?)amount), PosScale.Read(Code, mode, "21"));

    /// <summary>
    /// Null comes back when scale reading is off, the prefix differs, the check digit does not fit,
    /// the length is not thirteen, or the value is zero.
    /// </summary>
    [Theory]
    [InlineData(Code, PosScale.Off, "21")]
    [InlineData(Code, PosScale.Weight, "22")]              // other prefix
    [InlineData("2100042012508", PosScale.Weight, "21")]   // bad check digit
    [InlineData("210004201250", PosScale.Weight, "21")]    // twelve digits
    [InlineData("2100042000001", PosScale.Weight, "21")]   // zero value
    public void Read_gives_null_for_anything_but_a_scale_code(string code, string mode, string prefix) =>
        Assert.Null(PosScale.Read(code, mode, prefix));

    [Fact]
    public void Find_tries_the_padded_code_then_the_bare_one()
    {
        // Item codes are matched against a product's Code or its Sku.
        PosProductDto bare = new() { Code = "42" }, padded = new() { Sku = "00042" }, blank = new();
        // The padded code is tried against every product first, so an Sku of 00042 wins over a
        // Code of 42 even when it comes later. Only when nothing matches is the code retried
        // without its leading zeros.
        Assert.Same(bare, PosScale.Find([blank, bare], "00042"));
        Assert.Same(padded, PosScale.Find([bare, padded], "00042"));
        Assert.Null(PosScale.Find([blank], "00000")); // an all-zero code gets no second try
    }

    /// <summary>
    /// Quantity is amount divided by rate to three decimals, so 50 / 40 = 1.250. A zero rate, or a
    /// result that rounds to 0.000, gives null.
    /// </summary>
    [Theory]
    [InlineData(50, 40, 1.25)]    // 50.00 at a rate of 40 sells 1.250
    [InlineData(50, 0, null)]
    [InlineData(0.0001, 40, null)] // rounds to 0.000
    public void Quantity_of_a_valued_line_is_amount_over_rate(double amount, double rate, double? qty) =>
        Assert.Equal((decimal?)qty, PosScale.Quantity(new ScaleRead("1", null, (decimal)amount), new PosProductDto { Rate = (decimal)rate }));
}

public class PosScanTests
{
    [Fact]
    public void Exact_prefers_products_then_their_options()
    {
        var pack = new PosSaleOption { PackId = 1, Barcode = "222" };
        // This option's barcode is the same as product a's code, which shows which of the two
        // matches wins.
        var clash = new PosSaleOption { PackId = 2, Barcode = "A1" };
        PosProductDto a = new() { Code = "A1", Sku = "SKU-A" }, b = new() { Code = "B1", Options = [clash, pack] };

        // Matching ignores case and takes Code or Sku. Every product is checked before any option,
        // so a wins over b's option even though b is listed first.
        Assert.Equal((a, (PosSaleOption?)null), PosScan.Exact([b, a], "a1"));
        Assert.Equal((a, (PosSaleOption?)null), PosScan.Exact([b, a], "sku-a"));
        // A code found only on an option returns that option's product together with the option.
        Assert.Equal((b, pack), PosScan.Exact([a, b], "222"));
        Assert.Null(PosScan.Exact([a, b], "999"));
    }
}

public class PosShareTests
{
    /// <summary>
    /// Non-digits are dropped. A ten-digit mobile gets 91 in front, and an eleven-digit one
    /// starting with 0 loses the 0 first. A number with its own country code is kept, and a
    /// too-short number gives null.
    /// </summary>
    [Theory]
    [InlineData("98765 43210", "919876543210")]
    [InlineData("09876543210", "919876543210")]
    [InlineData("+1 415-555-0100", "14155550100")]
    [InlineData("12345", null)]
    public void WhatsAppNumber_adds_91_to_a_bare_mobile(string? phone, string? expected) =>
        Assert.Equal(expected, PosShare.WhatsAppNumber(phone));

    /// <summary>
    /// Builds a composition bill with the given number of identical lines of 2 at 5.00. A credit
    /// above zero leaves an amount still to pay.
    /// </summary>
    static PosBillResponse Bill(int lines, decimal credit) => new()
    {
        CompanyName = "Shop", BillNo = "B-7", BillDate = new DateTime(2026, 1, 5, 10, 30, 0), BillType = PosBillTypes.Composition,
        UpiId = "shop@okaxis", GrandTotal = 20, CreditAmount = credit,
        Lines = Enumerable.Range(1, lines).Select(i => new PosReceiptLine { Name = "Tea", Quantity = 2, Rate = 5, Taxable = 10 }).ToList(),
    };

    [Fact]
    public void Text_lists_the_bill_and_the_UPI_link_for_what_is_owed()
    {
        var t = PosShare.Text(Bill(2, 20));
        // The company name is bolded and the title follows the bill type, then the date as
        // day-month-year with a 24-hour time. ReplaceLineEndings gives the expected text the
        // platform's newline.
        Assert.StartsWith("*Shop*\r\nBILL OF SUPPLY B-7 · 05-01-2026 10:30".ReplaceLineEndings(), t);
        Assert.Contains("Tea  2 x 5.00 = 10.00", t);
        Assert.Contains("*Total: Rs 20.00*", t);
        // The owed credit adds a To pay line, followed by a UPI link for that amount with the bill
        // number as its note.
        Assert.Contains("To pay: Rs 20.00" + Environment.NewLine + "upi://pay?pa=shop@okaxis&pn=Shop&am=20.00&cu=INR&tn=B-7", t);
        Assert.EndsWith("Thank you!", t);
        // The wa.me link gets the same 91 prefix and a percent-encoded message.
        Assert.Equal("https://wa.me/919876543210?text=Hi%20there", PosShare.WhatsAppUrl("9876543210", "Hi there"));
    }

    [Fact]
    public void Text_sums_up_long_bills_and_leaves_out_payment_when_paid()
    {
        var t = PosShare.Text(Bill(27, 0));
        // Of the 27 lines, 25 are listed, and the other 27 − 25 = 2 are summed up in one line.
        Assert.Contains("... and 2 more items", t);
        // Splitting on the line prefix gives one more piece than there are listed lines.
        Assert.Equal(25, t.Split("Tea  ").Length - 1);
        Assert.DoesNotContain("To pay", t);
    }
}
