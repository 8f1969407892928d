using System;
using System.Globalization;
using System.Linq;
using System.Text;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Model.Pos;

/// <summary>
/// Sharing a bill as a WhatsApp message: the purchase in plain text, then the same payment a
/// printed bill carries — the amount due and its UPI link, which WhatsApp turns into a tap-to-pay
/// chip. Display only, nothing is fetched and nothing is sent to anyone.
/// </summary>
public static class PosShare
{
    /// <summary>
    /// Lines past this count are summed up in one "more items" line instead of listed.
    /// </summary>
    private const int MaxLines = 25;

    /// <summary>
    /// A phone number as WhatsApp reads it — digits only, with the country code, no plus:
    /// a bare ten-digit mobile gets 91 in front. Null when there is no usable number.
    /// </summary>
    public static string? WhatsAppNumber(string? phone)
    {
        // Separators and leading zeros go first. A number typed with a leading 0 and ten digits
        // after it becomes ten digits and gains 91. Fewer than ten, or more than fifteen, digits
        // give null.
        var digits = new string((phone ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
        return digits.Length switch
        {
            10 => "91" + digits,             // a bare Indian mobile
            >= 11 and <= 15 => digits,       // already carries its country code
            _ => null,
        };
    }

    /// <summary>
    /// The bill as a WhatsApp message: the purchase in plain text, then the same payment a printed
    /// bill carries — the amount due and its UPI link, which WhatsApp turns into a tap-to-pay chip.
    /// </summary>
    public static string Text(PosBillResponse b)
    {
        // The invariant culture keeps a dot as the decimal separator whatever the server locale.
        string N(decimal v) => v.ToString("0.00", CultureInfo.InvariantCulture);
        var t = new StringBuilder();
        t.AppendLine($"*{b.CompanyName}*");
        // Title prints TAX INVOICE for any bill kind it does not recognise.
        t.AppendLine($"{PosBillTypes.Title(b.BillType)} {b.BillNo} · {b.BillDate:dd-MM-yyyy HH:mm}");
        t.AppendLine();
        foreach (var l in b.Lines.Take(MaxLines))
            t.AppendLine($"{l.Name}  {l.Quantity:0.###} x {N(l.Rate)} = {N(l.Taxable + l.Tax)}");
        if (b.Lines.Count > MaxLines)
            t.AppendLine($"... and {b.Lines.Count - MaxLines} more items");
        t.AppendLine();
        if (b.Discount > 0)
            t.AppendLine($"Discount: {N(b.Discount)}");
        if (b.TotalTax > 0)
            t.AppendLine($"GST: {N(b.TotalTax)}");
        t.AppendLine($"*Total: Rs {N(b.GrandTotal)}*");
        // The payment part appears only when something is still owed on credit.
        if (b.CreditAmount > 0)
        {
            t.AppendLine($"To pay: Rs {N(b.CreditAmount)}");
            // The bill number rides along as the payment note. Link gives null without a valid UPI
            // id, and then only the amount due is printed.
            var link = PosUpi.Link(b.UpiId, b.UpiName ?? b.CompanyName, b.CreditAmount, b.BillNo);
            if (link != null)
                t.AppendLine(link);
        }
        // There is no newline after the closing line.
        t.Append("Thank you!");
        return t.ToString();
    }

    /// <summary>The wa.me URL that opens a chat with the number and the message already in it.</summary>
    public static string WhatsAppUrl(string? phone, string text) =>
        "https://wa.me/" + WhatsAppNumber(phone) + "?text=" + Uri.EscapeDataString(text);
}
