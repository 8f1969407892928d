/*
 * Turns amounts, percentages, dates, names, field keys and status strings into display text.
 * Amounts use en-IN lakh-style grouping, or the invariant culture when en-IN cannot be created,
 * with sign and rupee symbol added by hand around the absolute value.
 */
using System.Globalization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public static class Fmt
{
    static readonly CultureInfo Indian = CreateIndian();

    private static CultureInfo CreateIndian()
    {
        try
        {
            return new CultureInfo("en-IN");
        }
        catch
        {
            return CultureInfo.InvariantCulture;
        }
    }

    public static string Money(decimal v, bool symbol = true)
    {
        // Indian grouping (1,00,000)
        var s = Math.Abs(v).ToString("#,##0.00", Indian);
        // Because the absolute value is formatted first and prefixed afterwards, the minus sign
        // comes before the symbol: -1234.5 gives "-₹1,234.50".
        s = (v < 0 ? "-" : "") + (symbol ? "₹" : "") + s;
        return s;
    }

    public static string MoneyNoDec(decimal v) => (v < 0 ? "-₹" : "₹") + Math.Abs(v).ToString("#,##0", Indian);

    /// <summary>₹12.5 L, ₹1.2 Cr, ₹850 — Tally-style magnitudes for the dashboard.</summary>
    public static string Compact(decimal v, bool symbol = true)
    {
        var a = Math.Abs(v);
        string sign = v < 0 ? "-" : "", sym = symbol ? "₹" : "";
        // Thresholds are checked from largest down, so 2,50,00,000 gives "₹2.5 Cr" and 1,50,000
        // gives "₹1.5 L", each with at most two decimals.
        if (a >= 10_000_000m) return $"{sign}{sym}{a / 10_000_000m:0.##} Cr";
        if (a >= 100_000m) return $"{sign}{sym}{a / 100_000m:0.##} L";
        if (a >= 1_000m) return $"{sign}{sym}{a / 1_000m:0.##} K";
        return $"{sign}{sym}{a:0.##}";
    }

    public static string Num(decimal v) => v.ToString("#,##0.##", Indian);
    public static string Pct(decimal v) => v.ToString("0.##", CultureInfo.InvariantCulture) + "%";

    public static string Date(DateOnly? d) => d?.ToString("dd MMM yyyy", CultureInfo.InvariantCulture) ?? "—";
    public static string Date(DateTime? d) => d?.ToString("dd MMM yyyy", CultureInfo.InvariantCulture) ?? "—";

    public static string Initials(string? name)
    {
        if (string.IsNullOrWhiteSpace(name)) return "?";
        var parts = name.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A single word gives its first two letters ("sales" → "SA"), and several words give the
        // first letters of the first and last words ("north zone depot" → "ND").
        return parts.Length == 1
            ? parts[0][..Math.Min(2, parts[0].Length)].ToUpperInvariant()
            : $"{parts[0][0]}{parts[^1][0]}".ToUpperInvariant();
    }

    /// <summary>"InvoiceNo"/"invoice_no" → "Invoice No".</summary>
    public static string Humanize(string key)
    {
        if (string.IsNullOrEmpty(key)) return key;
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < key.Length; i++)
        {
            char c = key[i];
            // A space goes before an uppercase letter only when the previous character is not
            // uppercase, so "GSTNo" stays "GSTNo".
            if (i == 0) sb.Append(char.ToUpperInvariant(c));
            else if (char.IsUpper(c) && !char.IsUpper(key[i - 1])) sb.Append(' ').Append(c);
            else if (c == '_') sb.Append(' ');
            else sb.Append(c);
        }
        // This removes every " Id", so "CustomerId" becomes "Customer Id" and then "Customer".
        return sb.ToString().Replace(" Id", "").Trim();
    }

    /// <summary>Status → chip color class.</summary>
    public static string StatusClass(string? status)
    {
        var s = (status ?? "").ToLowerInvariant();
        if (s == "") return "";
        // Because matching is by substring, order matters: "unpaid" hits warn before the "paid"
        // check, and "inactive" hits bad before "active".
        if (s.Contains("cancel") || s.Contains("reject") || s.Contains("block") || s.Contains("overdue")
            || s.Contains("fail") || s.Contains("bounce") || s.Contains("inactive")) return "bad";
        if (s.Contains("draft") || s.Contains("pending") || s.Contains("partial") || s.Contains("unpaid")
            || s.Contains("open") || s.Contains("prospect") || s.Contains("unposted") || s.Contains("notposted")) return "warn";
        if (s.Contains("post") || s.Contains("paid") || s.Contains("confirm") || s.Contains("approv")
            || s.Contains("active") || s.Contains("complete") || s.Contains("settled") || s.Contains("clear")
            || s.Contains("reconciled")) return "ok";
        return "info";
    }
}
