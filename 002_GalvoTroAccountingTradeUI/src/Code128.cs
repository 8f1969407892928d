using System.Globalization;
using System.Text;

namespace GalvoTro.Accounting.Trade.UI;

/// <summary>
/// Code 128 barcodes in code set B (printable ASCII, space to ~), drawn as SVG for the label
/// sheet. Start B, one symbol a character (its code less 32), the check symbol
/// (104 + the sum of position × value, mod 103) and the stop symbol.
/// </summary>
public static class Code128
{
    /// <summary>Bar and space widths, in modules, of the symbol values 0-106 (106 is the stop).</summary>
    static readonly string[] Patterns =
    [
        "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
        "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
        "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
        "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
        "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
        "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
        "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
        "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
        "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
        "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
        "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
    ];

    const int StartB = 104;
    const int Stop = 106;

    /// <summary>Modules of blank space each side, so a scanner finds the edges.</summary>
    const int Quiet = 10;

    /// <summary>True for a non-empty text of printable ASCII only.</summary>
    public static bool CanEncode(string? text)
        => !string.IsNullOrEmpty(text) && text.All(c => c >= ' ' && c <= '~');

    /// <summary>The symbol values of a text: start B, the characters, the check symbol, stop.</summary>
    static List<int> Values(string text)
    {
        if (!CanEncode(text))
            throw new ArgumentException("Code 128 set B takes printable ASCII only.", nameof(text));

        var values = new List<int> { StartB };
        int sum = StartB;
        for (int i = 0; i < text.Length; i++)
        {
            int value = text[i] - 32;
            values.Add(value);
            sum += (i + 1) * value;
        }
        values.Add(sum % 103);
        values.Add(Stop);
        return values;
    }

    /// <summary>
    /// The barcode as an SVG of black bars on white, <paramref name="height"/> pixels tall and
    /// two pixels a module wide.
    /// </summary>
    public static string Svg(string text, int height)
    {
        var bars = new StringBuilder();
        int x = Quiet;
        foreach (int value in Values(text))
        {
            string widths = Patterns[value];
            for (int i = 0; i < widths.Length; i++)
            {
                int w = widths[i] - '0';
                // Even positions are bars, odd ones the spaces between them.
                if (i % 2 == 0)
                    bars.Append(CultureInfo.InvariantCulture, $"<rect x=\"{x}\" width=\"{w}\" height=\"{height}\"/>");
                x += w;
            }
        }
        int width = x + Quiet;
        return $"<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"tr-barcode\" width=\"{width * 2}\" height=\"{height}\" " +
               $"viewBox=\"0 0 {width} {height}\" preserveAspectRatio=\"none\" shape-rendering=\"crispEdges\">" +
               $"<rect width=\"{width}\" height=\"{height}\" fill=\"#fff\"/>{bars}</svg>";
    }
}
