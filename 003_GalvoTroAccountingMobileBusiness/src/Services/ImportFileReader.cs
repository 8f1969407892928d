/*
 * Turns an uploaded CSV or Excel workbook into sheets of raw text cells, converting only booleans
 * and date-styled numbers. ReadAsync buffers the upload and chooses a parser by file extension.
 * The CSV path sniffs a delimiter and runs a quote-aware scanner that produces one sheet. The xlsx
 * path opens the zip package, loads the shared-string table and the set of date-formatted styles,
 * and then reads each sheet listed in the workbook through its relationship target. Both paths
 * drop blank rows and record each kept row's original number at the same index in RowNumbers.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>One worksheet of raw, unmapped cell values.</summary>
public sealed class ParsedSheet
{
    public string Name { get; set; } = "Sheet1";
    /// <summary>
    /// Rows may differ in length, because an xlsx row stops at its last filled column and a CSV row
    /// at its last delimiter.
    /// </summary>
    public List<string[]> Rows { get; set; } = [];
    /// <summary>Original 1-based row numbers — preserved across blank-row dropping.</summary>
    public List<int> RowNumbers { get; set; } = [];
    /// <summary>
    /// Width of the widest row, or 0 when there are no rows; rows of 3, 5 and 2 cells give 5.
    /// </summary>
    public int ColumnCount => Rows.Count == 0 ? 0 : Rows.Max(r => r.Length);
}

/// <summary>
/// Reads uploaded spreadsheets into raw text cells without any third-party library: CSV (with a
/// delimiter sniffer) and .xlsx (SpreadsheetML archive parsed with System.IO.Compression +
/// System.Xml.Linq — the same parts OpenXML SDK would surface). Legacy .xls binaries are not
/// supported and yield a clear error so the user can re-save as .xlsx.
/// </summary>
public static class ImportFileReader
{
    public static async Task<List<ParsedSheet>> ReadAsync(Stream input, string fileName, CancellationToken ct = default)
    {
        using MemoryStream ms = new();
        await input.CopyToAsync(ms, ct);
        // CopyToAsync leaves the position at the end, so without this rewind both parsers would
        // read nothing.
        ms.Position = 0;

        // Only the lower-cased extension decides the format, so Data.XLSX is accepted. An .xlsm
        // file is read like .xlsx, and .txt or .tsv files go through the CSV path, where the
        // sniffer picks tab for tab-separated text.
        string ext = Path.GetExtension(fileName).ToLowerInvariant();
        if (ext is ".xlsx" or ".xlsm")
            return ReadXlsx(ms);
        if (ext is ".csv" or ".txt" or ".tsv")
            return [ReadCsv(ms)];

        // Any other extension ends here, including .xls or no extension at all; the content is
        // never inspected.
        throw new InvalidOperationException("Unsupported file type. Please upload a .csv or .xlsx file (older .xls must be saved as .xlsx).");
    }

    // ── CSV ──────────────────────────────────────────────────────────────────

    private static ParsedSheet ReadCsv(Stream s)
    {
        using StreamReader reader = new(s, Encoding.UTF8, detectEncodingFromByteOrderMarks: true);
        // A byte order mark selects the encoding; without one, the text is decoded as UTF-8.
        string text = reader.ReadToEnd();
        // Sniff the delimiter from the first line.
        string firstLine = text.Split('\n', 2)[0];
        char[] candidates = [',', ';', '\t', '|'];
        // Picks the candidate seen most often in the first line. For a;b;c,d that is the semicolon
        // (2 against 1). Ties keep the earlier candidate, so a one-column header falls back to
        // comma.
        char delimiter = candidates.OrderByDescending(d => firstLine.Count(c => c == d)).First();

        List<string[]> rows = [];
        List<int> rowNumbers = [];
        // Advances once per ended record, including blank ones, so numbers stay true after blank
        // rows are dropped. Line breaks inside quoted cells do not advance it.
        int lineNo = 1;
        List<string> current = [];
        StringBuilder cell = new();
        bool inQuotes = false;

        void EndRow()
        {
            current.Add(cell.ToString());
            // A row is dropped only when every cell is empty. A cell holding just spaces keeps the
            // row, unlike the xlsx path, which trims.
            if (current.Any(x => x.Length > 0))
            {
                rows.Add(current.ToArray());
                rowNumbers.Add(lineNo);
            }
            lineNo++;
            current = [];
            cell.Clear();
        }

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (inQuotes)
            {
                if (c == '"')
                {
                    // Inside quotes, a doubled quote adds one literal quote; a single quote closes
                    // quoted mode.
                    if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else inQuotes = false;
                }
                else cell.Append(c);
                continue;
            }

            // Any quote outside quoted text starts quoted mode, not only one at the start of a
            // cell, and the quote itself is not kept. For example, a"b,c" becomes the single cell
            // ab,c.
            if (c == '"') { inQuotes = true; continue; }
            if (c == delimiter) { current.Add(cell.ToString()); cell.Clear(); continue; }
            if (c == '\n' || c == '\r')
            {
                // A CR followed by LF counts as one break, and a lone CR also ends a record.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                EndRow();
                continue;
            }
            cell.Append(c);
        }
        // Flushes a last record that has no trailing line break. When the text ends with a break,
        // both cell and current are already empty, so no extra row is added.
        if (cell.Length > 0 || current.Count > 0)
        {
            current.Add(cell.ToString());
            if (current.Any(x => x.Length > 0)) { rows.Add(current.ToArray()); rowNumbers.Add(lineNo); }
        }

        // An empty CSV still returns a sheet with no rows; only the xlsx path throws when there is
        // no data.
        return new ParsedSheet { Name = "File", Rows = rows, RowNumbers = rowNumbers };
    }

    // ── XLSX ─────────────────────────────────────────────────────────────────

    private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    private static readonly XNamespace Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    private static readonly XNamespace PkgRel = "http://schemas.openxmlformats.org/package/2006/relationships";

    private static List<ParsedSheet> ReadXlsx(Stream s)
    {
        using ZipArchive zip = new(s, ZipArchiveMode.Read);

        // Shared strings table.
        List<string> shared = [];
        // The shared-string part is optional. All t elements under each si are joined so rich-text
        // runs form one string.
        if (zip.GetEntry("xl/sharedStrings.xml") is { } sstEntry)
        {
            XDocument sst = Load(sstEntry, zip);
            foreach (var si in sst.Root!.Elements(Main + "si"))
                shared.Add(string.Concat(si.Descendants(Main + "t").Select(t => t.Value)));
        }

        HashSet<int> dateStyles = LoadDateStyles(zip);
        XDocument wb = Load(GetEntry(zip, "xl/workbook.xml"), zip);
        XDocument rels = Load(GetEntry(zip, "xl/_rels/workbook.xml.rels"), zip);
        // Maps relationship Id to target path; sheets refer to their worksheet part only through
        // these ids.
        Dictionary<string, string> relMap = rels.Root!.Elements(PkgRel + "Relationship")
            .ToDictionary(r => (string)r.Attribute("Id")!, r => (string)r.Attribute("Target")!);

        List<ParsedSheet> sheets = [];
        foreach (var sheet in wb.Root!.Element(Main + "sheets")!.Elements(Main + "sheet"))
        {
            string? rid = (string?)sheet.Attribute(Rel + "id");
            // Sheets with no relationship id, an unknown id, or a missing part are skipped without
            // error.
            if (rid is null || !relMap.TryGetValue(rid, out string? target)) continue;
            // An absolute target such as /xl/worksheets/sheet1.xml loses its slash, and a relative
            // worksheets/sheet1.xml becomes xl/worksheets/sheet1.xml.
            string part = target.StartsWith('/') ? target.TrimStart('/') : "xl/" + target;
            var entry = zip.GetEntry(part);
            if (entry is null) continue;

            ParsedSheet ps = new() { Name = (string?)sheet.Attribute("name") ?? "Sheet" };
            // Counts row elements and is used only when a row lacks its r attribute.
            int fallbackLine = 0;
            foreach (var row in Load(entry, zip).Root!.Descendants(Main + "row"))
            {
                fallbackLine++;
                Dictionary<int, string> cells = [];
                int maxCol = -1;

                foreach (var cell in row.Elements(Main + "c"))
                {
                    string r = (string?)cell.Attribute("r") ?? "";
                    int col = ColumnIndex(r);
                    if (col < 0) continue;
                    string? type = (string?)cell.Attribute("t");
                    string? v = cell.Element(Main + "v")?.Value;
                    string val;
                    // Anything that fails the checks below falls through to the raw v text. For
                    // example, a shared-string index beyond the table gives the index digits
                    // themselves.
                    if (type == "s" && int.TryParse(v, out int idx) && idx < shared.Count)
                        val = shared[idx];
                    else if (type == "inlineStr")
                        val = string.Concat(cell.Descendants(Main + "t").Select(t => t.Value));
                    else if (type == "b")
                        val = v == "1" ? "true" : "false";
                    else if ((type is null or "n") && v is not null && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double num))
                    {
                        // Numeric serials only get normalised to ISO dates on date-formatted
                        // cells. A bare guess would corrupt plain numbers that happen to fall in
                        // the 1900–2100 serial range (opening balances of 1,000–160,000).
                        int? styleId = (int?)cell.Attribute("s");
                        // Converts only when the cell's style is in dateStyles and the serial lies
                        // strictly between 0 and 2958466. The time fraction is dropped by the
                        // yyyy-MM-dd format. Other numbers keep their exact stored text.
                        val = styleId is { } si && dateStyles.Contains(si) && num > 0 && num < 2958466
                            ? DateTime.FromOADate(num).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                            : v;
                    }
                    else val = v ?? "";
                    cells[col] = val;
                    if (col > maxCol) maxCol = col;
                }

                if (maxCol < 0) continue;
                // Fills gaps so column positions survive; cells at B and D only give four entries,
                // with A and C as empty strings.
                string[] dense = new string[maxCol + 1];
                for (int i = 0; i <= maxCol; i++) dense[i] = cells.TryGetValue(i, out string? x) ? x : "";
                if (dense.Any(x => x.Trim().Length > 0))
                {
                    ps.Rows.Add(dense);
                    // Keeps the worksheet's own row number, so a row in position 7 stays 7 even if
                    // earlier rows were blank or absent.
                    ps.RowNumbers.Add((int?)row.Attribute("r") ?? fallbackLine);
                }
            }

            // Sheets whose rows were all blank are left out of the result.
            if (ps.Rows.Count > 0) sheets.Add(ps);
        }

        if (sheets.Count == 0)
            throw new InvalidOperationException("The workbook has no data.");
        return sheets;
    }

    private static int ColumnIndex(string cellRef)
    {
        int col = 0, i = 0;
        while (i < cellRef.Length && char.IsLetter(cellRef[i]))
        {
            col = col * 26 + (char.ToUpperInvariant(cellRef[i]) - 'A' + 1);
            i++;
        }
        // Letters build a base-26 number from 1, then shift to 0-based. For AB12, A gives 1, then
        // 1*26+2 gives 28, and the method returns 27. A reference with no leading letter gives -1.
        return i == 0 ? -1 : col - 1;
    }

    /// <summary>Style indexes (the xf records in cellXfs) whose number format is a date format.</summary>
    private static HashSet<int> LoadDateStyles(ZipArchive zip)
    {
        HashSet<int> result = [];
        ZipArchiveEntry? entry = zip.GetEntry("xl/styles.xml");
        if (entry is null) return result;
        XDocument doc;
        using (Stream stream = entry.Open()) doc = XDocument.Load(stream);
        Dictionary<int, string> customFormats = [];
        foreach (var numFmt in doc.Root!.Element(Main + "numFmts")?.Elements(Main + "numFmt") ?? [])
            customFormats[(int)numFmt.Attribute("numFmtId")!] = (string?)numFmt.Attribute("formatCode")!;

        // Number format ids in this set are treated as dates without any custom format code being
        // consulted.
        HashSet<int> builtInDateFormats = [14, 15, 16, 17, 18, 19, 20, 21, 22, 45, 46, 47];
        int xfIndex = 0;
        // The position of an xf inside cellXfs is the index that a cell's s attribute points to.
        // Without a styles part, the set stays empty and no number is converted to a date.
        foreach (var xf in doc.Root!.Element(Main + "cellXfs")?.Elements(Main + "xf") ?? [])
        {
            int numFmtId = (int?)xf.Attribute("numFmtId") ?? 0;
            bool isDate = builtInDateFormats.Contains(numFmtId)
                       || (customFormats.TryGetValue(numFmtId, out string? code) && LooksLikeDate(code));
            if (isDate) result.Add(xfIndex);
            xfIndex++;
        }
        return result;
    }

    private static bool LooksLikeDate(string code)
    {
        // Date codes contain y/m/d tokens outside of quoted literals or bracketed modifiers.
        StringBuilder core = new();
        bool inQuotes = false, inBrackets = false;
        foreach (char c in code)
        {
            // A quote toggles literal mode, and brackets hide modifiers, so "[Red]#,##0" reduces
            // to #,##0.
            if (c == '"') inQuotes = !inQuotes;
            else if (c == '[') inBrackets = true;
            else if (c == ']') inBrackets = false;
            else if (!inQuotes && !inBrackets) core.Append(char.ToLowerInvariant(c));
        }
        string s = core.ToString();
        // Any d or y marks a date. An m counts only when there is no 0 or #, so 0.00 is false
        // while mm:ss is true.
        return s.Contains('d') || s.Contains('y') || (s.Contains('m') && !s.Contains('0') && !s.Contains('#'));
    }

    /// <summary>
    /// Required parts throw with the missing path named.
    /// </summary>
    private static ZipArchiveEntry GetEntry(ZipArchive zip, string path) =>
        zip.GetEntry(path) ?? throw new InvalidOperationException($"Invalid XLSX file (missing {path}).");

    private static XDocument Load(ZipArchiveEntry entry, ZipArchive _)
    {
        using Stream stream = entry.Open();
        return XDocument.Load(stream);
    }
}
