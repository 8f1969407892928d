using System.Globalization;

namespace GalvoTro.Accounting.Trade.UI;

/// <summary>How the trade pages write money, quantities and dates.</summary>
public static class TradeFormat
{
    /// <summary>Indian grouping (1,00,000.00); invariant grouping where en-IN is not available.</summary>
    static readonly CultureInfo Indian = CreateIndian();

    static CultureInfo CreateIndian()
    {
        try { return new CultureInfo("en-IN"); }
        catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
    }

    /// <summary>Two decimals with grouping, no currency sign: 1234.5 gives "1,234.50".</summary>
    public static string Money(decimal value) => value.ToString("#,##0.00", Indian);

    /// <summary>Up to three decimals, none when whole: 2.500 gives "2.5", 3 gives "3".</summary>
    public static string Qty(decimal value) => value.ToString("0.###", CultureInfo.InvariantCulture);

    /// <summary>Day, short month and year: "05 Apr 2025".</summary>
    public static string Date(DateOnly value) => value.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
}
