using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>Describes one of mini billing's read-only reports.</summary>
public sealed record ReportDef(string Key, string Title, string Group, string Description, bool UsesDates = true);

/// <summary>A flat, display-ready result: headers plus string cells. Numbers are
/// pre-formatted so the UI is a simple grid and export is a straight CSV dump.</summary>
public sealed record ReportTable(
    ReportDef Report,
    IReadOnlyList<ReportColumn> Columns,
    IReadOnlyList<string[]> Rows,
    string[]? Totals)
{
    /// <summary>
    /// Writes the header row, the data rows and then the totals row if there is one, with every
    /// cell passed through Sanitize.
    /// </summary>
    public string ToCsv()
    {
        var sb = new StringBuilder();
        sb.AppendLine(string.Join(",", Columns.Select(c => Sanitize(c.Title))));
        foreach (var row in Rows)
        {
            sb.AppendLine(string.Join(",", row.Select(Sanitize)));
        }

        if (Totals is not null)
        {
            sb.AppendLine(string.Join(",", Totals.Select(Sanitize)));
        }

        return sb.ToString();
    }

    /// <summary>Sanitizes exported cells against spreadsheet formula injection. Cell
    /// text that a user controls, a branch name, a customer name, a product
    /// name, opens in Excel, Google Sheets and LibreOffice as a formula when it
    /// starts with `=`, `+`, `-` or `@`: a `-10+SUM(...)` branch name evaluates as
    /// an arithmetic expression. Prefixing `'` makes every reader store the text.
    /// Negative numbers format as `-10` and must stay numeric, hence the parse check.</summary>
    internal static string Sanitize(string v)
    {
        // Empty cells pass through unchanged. A leading tab or carriage return also gets the quote
        // prefix. A leading minus is kept only when the whole cell parses as an invariant-culture
        // number: -1,234.50 stays numeric, while -10+SUM(A1) gets the prefix.
        if (v.Length > 0
            && ("=+@\t\r".Contains(v[0]) || (v[0] == '-' && !decimal.TryParse(v, NumberStyles.Number, CultureInfo.InvariantCulture, out _))))
        {
            v = "'" + v;
        }

        // A cell holding a comma, quote or newline is wrapped in quotes with inner quotes doubled,
        // so a"b becomes "a""b".
        return v.IndexOfAny([',', '"', '\n']) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\"";
    }
}

public sealed record ReportColumn(string Title, bool Numeric = false);
