/*
 * Checks ImportFileReader on CSV text and on hand-built XLSX bytes, the field definitions in
 * ImportCatalog, and ReportCatalog loading through the report services over the fake Api. The
 * reader returns ParsedSheet objects. Their Rows keep the header at index 0, and RowNumbers give
 * the source row of each kept row, so blank or missing rows leave gaps.
 */
using System.IO.Compression;
using System.Text;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace BusinessApp.Tests;

public class ImportTests
{
    static Task<List<ParsedSheet>> Read(string name, byte[] bytes) => ImportFileReader.ReadAsync(new MemoryStream(bytes), name);

    [Fact]
    public async Task Csv_sniffs_the_delimiter_keeps_quoted_breaks_and_skips_blank_lines()
    {
        // The header is separated by semicolons, and the test expects them to be chosen as the
        // delimiter. Quoted fields keep an inner semicolon and a line break, a doubled quote
        // becomes a single quote, and the ";;" line holds only empty cells.
        var csv = "Name;Amount;Note\r\n\"Shah; Sons\";1200;\"two\nlines\"\r\n;;\r\nRao;\"4\"\"5\";x";
        var sheet = Assert.Single(await Read("ledgers.CSV", Encoding.UTF8.GetBytes(csv)));

        Assert.Equal(3, sheet.Rows.Count);
        Assert.Equal(["Shah; Sons", "1200", "two\nlines"], sheet.Rows[1]);
        Assert.Equal(["Rao", "4\"5", "x"], sheet.Rows[2]);
        // Numbers count records rather than physical lines. The header is 1, the quoted record is
        // 2 even though it spans two lines, the empty ";;" record 3 is dropped, and the last
        // record is 4.
        Assert.Equal([1, 2, 4], sheet.RowNumbers);
        // The old binary .xls extension is expected to throw InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Read("old.xls", [1, 2]));
    }

    [Fact]
    public async Task Xlsx_reads_shared_strings_dates_and_sparse_cells()
    {
        const string ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        // A minimal package. The workbook names the sheet and points to sheet1.xml through rId1.
        // The shared strings include one item split into two rich-text runs. Style index 1 uses
        // numFmtId 14, a built-in date format.
        var parts = new Dictionary<string, string>
        {
            ["xl/workbook.xml"] = $"<workbook xmlns=\"{ns}\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Parties\" r:id=\"rId1\"/></sheets></workbook>",
            ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            ["xl/sharedStrings.xml"] = $"<sst xmlns=\"{ns}\"><si><t>Name</t></si><si><t>Since</t></si><si><r><t>Ac</t></r><r><t>me</t></r></si></sst>",
            ["xl/styles.xml"] = $"<styleSheet xmlns=\"{ns}\"><cellXfs><xf numFmtId=\"0\"/><xf numFmtId=\"14\"/></cellXfs></styleSheet>",
            ["xl/worksheets/sheet1.xml"] = $"<worksheet xmlns=\"{ns}\"><sheetData>" +
                "<row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c></row>" +
                "<row r=\"3\"><c r=\"A3\" t=\"s\"><v>2</v></c><c r=\"C3\"><v>2.5</v></c><c r=\"B3\" s=\"1\"><v>45383</v></c></row>" +
                "</sheetData></worksheet>",
        };
        var zip = new MemoryStream();
        // The archive is disposed before ToArray so that its central directory is written.
        // leaveOpen true keeps the MemoryStream usable after that.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (var (path, xml) in parts)
                using (var w = new StreamWriter(archive.CreateEntry(path).Open())) w.Write(xml);

        var sheet = Assert.Single(await Read("book.xlsx", zip.ToArray()));

        Assert.Equal("Parties", sheet.Name);
        // In row 3, A3 is shared string 2 with its runs "Ac" and "me" joined. B3 is a serial
        // number under the date style, which is expected as a yyyy-MM-dd date. C3 keeps 2.5. The
        // cells are written out of order in the XML but land by their references.
        Assert.Equal(["Acme", "2024-04-01", "2.5"], sheet.Rows[1]);
        // Row 2 is absent from the sheet XML, so only two rows come back and RowNumbers skip from
        // 1 to 3. ColumnCount reaches 3 because of column C.
        Assert.Equal([1, 3], sheet.RowNumbers);
        Assert.Equal(3, sheet.ColumnCount);
    }

    [Fact]
    public void Every_import_kind_names_its_fields_and_finds_by_key()
    {
        Assert.NotEmpty(ImportCatalog.All);
        // Every import kind must have at least one required field.
        Assert.All(ImportCatalog.All, k => Assert.Contains(k.Fields, f => f.Required));
        var first = ImportCatalog.All[0];
        // Find is expected to match a key regardless of letter case, returning the same instance.
        Assert.Same(first, ImportCatalog.Find(first.Key.ToUpperInvariant()));
        Assert.Null(ImportCatalog.Find("nothing"));
        Assert.Contains(ImportCatalog.All.SelectMany(k => k.Fields), f => f.Hint is { Length: > 0 } && f.Aliases.Length > 0);
    }
}

public class ReportCatalogTests
{
    [Fact]
    public async Task A_report_loads_from_its_endpoint_and_non_object_data_is_a_failure()
    {
        var (_, api) = await Device.SignedInAsync();
        var catalog = new ReportCatalog(new ReportsHttpService(api), new IntelligenceHttpService(api), api);
        // The handler answers by query. The April range gets an object with rows, and any other
        // range gets a JSON array, which Load must report as a failure.
        Api.On("GET /api/report-center/day-book", r => r.Query.Contains("from=2025-04-01")
            ? (200, Api.Ok(new { rows = new[] { new { voucherNo = "JV-1" } } }))
            : (200, Api.Ok(new[] { 1, 2 })));

        // The upper-case key DAY-BOOK is expected to find the day-book report.
        var day = catalog.Find("DAY-BOOK")!;
        var ok = await day.Load(new DateRange(new DateOnly(2025, 4, 1), new DateOnly(2025, 4, 30)));
        var bad = await day.Load(new DateRange(new DateOnly(2025, 5, 1), new DateOnly(2025, 5, 31)));

        Assert.True(ok.Success);
        Assert.Equal("JV-1", ok.Data.GetProperty("rows")[0].GetProperty("voucherNo").GetString());
        Assert.False(bad.Success);
        // Every report's group must be one of ReportCatalog.Groups, and no two reports may share a
        // key.
        Assert.All(catalog.All, r => Assert.Contains(r.Group, ReportCatalog.Groups));
        Assert.Equal(catalog.All.Count, catalog.All.Select(r => r.Key).Distinct().Count());
        Assert.Null(catalog.Find("nope"));
    }
}
