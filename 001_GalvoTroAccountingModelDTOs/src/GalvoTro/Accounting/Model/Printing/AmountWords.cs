/*
 * Turns a decimal amount into words for printing: Rupees rounds to two places, splits whole rupees
 * from paise, and hands each part to Words, which peels off crore, lakh, thousand and hundred by
 * recursion.
 */
namespace GalvoTro.Accounting.Model.Printing;

/// <summary>An amount in words, in the Indian system (thousand, lakh, crore).</summary>
public static class AmountWords
{
    /// <summary>
    /// Twenty entries, so 0 to 19 index straight in; entry 0 is empty, so 20 gives "Twenty " and
    /// the Trim drops the space.
    /// </summary>
    private static readonly string[] Ones =
    [
        "", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
        "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen",
    ];
    private static readonly string[] Tens = ["", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety"];

    /// <summary>"INR One Thousand Two Hundred and Fifty Paise Only" for 1200.50.</summary>
    public static string Rupees(decimal amount)
    {
        // Rounding comes first, so 9.995 becomes 10.00 and paise is 0 rather than 100.
        var abs = Math.Round(Math.Abs(amount), 2, MidpointRounding.AwayFromZero);
        var rupees = (long)decimal.Truncate(abs);
        var paise = (int)((abs - rupees) * 100);
        // Words(0) returns an empty string, so zero rupees needs its own word.
        var words = "INR " + (rupees == 0 ? "Zero" : Words(rupees));
        if (paise > 0) words += " and " + Words(paise) + " Paise";
        // The sign comes from the unrounded amount and is added in front of "INR".
        return (amount < 0 ? "Minus " : "") + words + " Only";
    }

    private static string Words(long n)
    {
        var parts = new List<string>();
        // Take changes the captured n, so each later unit sees only the remainder.
        void Take(long unit, string name)
        {
            if (n < unit) return;
            // For 12345678: one Crore, then 23 Lakh, 45 Thousand, 6 Hundred and 78, giving "One
            // Crore Twenty Three Lakh Forty Five Thousand Six Hundred Seventy Eight".
            parts.Add(Words(n / unit) + " " + name);
            n %= unit;
        }
        Take(10_000_000, "Crore");
        Take(100_000, "Lakh");
        Take(1_000, "Thousand");
        Take(100, "Hundred");
        if (n > 0) parts.Add(n < 20 ? Ones[n] : (Tens[n / 10] + " " + Ones[n % 10]).Trim());
        return string.Join(" ", parts);
    }
}
