// Stand-in for the document reader behind the accounting API's document import (the service that
// reads a scanned bill, order or vendor quote). Not a real reader: it takes the text of the file (a
// text PDF through PdfPig, a .txt/.csv as it is; an image carries no text) and finds in it the
// document's number and date, the stored party whose GSTIN or name is printed, and a line for each
// stored product whose name or code is printed with its numbers (quantity × rate = amount where the
// line prints an amount), plus an unmatched line for any other line that prints quantity × rate =
// amount. Totals are worked out with the model library's BillCalculator.
// Its DTOs are used by the document import section of Program.cs too.
global using GalvoTro.Accounting.Model.DTOs.DocumentImport;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GalvoTro.Accounting.Model.Billing;
using UglyToad.PdfPig;

static class DocumentReader
{
    static readonly Regex Gstin = new(@"\b\d{2}[A-Z]{5}\d{4}[A-Z][0-9A-Z]Z[0-9A-Z]\b");
    static readonly Regex Number = new(@"(?<!\w)(?<!\d[.,])\d[\d,]*(?:\.\d+)?(\s*%)?");
    static readonly Regex DocNo = new(@"\b(?:invoice|bill|quotation|quote|order|document|doc|ref(?:erence)?)\s*(?:no\.?|number|#)\s*[:#.\-]?\s*([A-Za-z0-9][A-Za-z0-9/\-]*\d[A-Za-z0-9/\-]*)", RegexOptions.IgnoreCase);
    static readonly Regex Date = new(@"\b(\d{4}-\d{1,2}-\d{1,2}|\d{1,2}[-/.]\d{1,2}[-/.]\d{4}|\d{1,2}[ -][A-Za-z]{3,9}[ ,-]+\d{4})\b");
    static readonly string[] DateFormats = ["yyyy-M-d", "d-M-yyyy", "d/M/yyyy", "d.M.yyyy", "d MMM yyyy", "d-MMM-yyyy", "d MMMM yyyy", "d-MMMM-yyyy", "d MMM, yyyy"];

    /// <summary>The text of a file, line by line; null when it has none to read (an image or another
    /// kind of file).</summary>
    public static string? Text(byte[] file, string name, string? type)
    {
        var ext = Path.GetExtension(name).ToLowerInvariant();
        if (ext is ".txt" or ".csv" || type?.StartsWith("text/") == true) return Encoding.UTF8.GetString(file);
        if (ext != ".pdf" && type != "application/pdf") return null;
        var text = new StringBuilder();
        using var pdf = PdfDocument.Open(file);
        // Words on one baseline make a line, read left to right, lines top to bottom.
        foreach (var page in pdf.GetPages())
            foreach (var line in page.GetWords().GroupBy(w => Math.Round(w.BoundingBox.Bottom / 3)).OrderByDescending(g => g.Key))
                text.AppendLine(string.Join(' ', line.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)));
        return text.ToString();
    }

    /// <summary>Fills the draft from the text: number, date, party and lines, matched to the stored
    /// parties and products.</summary>
    public static void Read(string text, ImportDraft d, IEnumerable<JsonObject> parties, IEnumerable<JsonObject> products, string? companyGstin)
    {
        var lines = text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l != "").ToList();
        d.ExternalDocumentNo = lines.Select(l => DocNo.Match(l)).FirstOrDefault(m => m.Success)?.Groups[1].Value;
        d.ExternalDocumentDate = lines.OrderBy(l => l.Contains("date", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
            .SelectMany(l => Date.Matches(l)).Select(m => ParseDate(m.Value)).FirstOrDefault(x => x is not null);

        var gstins = Gstin.Matches(text).Select(m => m.Value).Where(g => g != companyGstin).ToList();
        var named = parties.Select(p => (p, name: Names(p, "legalName", "tradeName").Where(n => Find(text, n) >= 0).MaxBy(n => n.Length)))
            .Where(x => x.name is not null).OrderByDescending(x => x.name!.Length).FirstOrDefault();
        var party = parties.FirstOrDefault(p => gstins.Contains($"{p["gstin"]}"));
        d.PartyMatchedBy = party is not null ? "GSTIN" : named.p is not null ? "Name" : null;
        party ??= named.p;
        d.PartyId = (int?)party?["id"];
        d.PartyMatchScore = party is null ? 0 : 1;
        d.DetectedPartyGstin = gstins.FirstOrDefault();
        // The name as printed, else the document's first line (where a letterhead names its sender).
        d.DetectedPartyName = named.p is not null && named.p == party ? named.name : lines.FirstOrDefault();

        foreach (var line in lines)
        {
            // The longest product name or code printed on the line is its product.
            var hit = products.SelectMany(p => Names(p, "productName", "productCode").Select(n => (p, n, at: Find(line, n))))
                .Where(x => x.at >= 0).OrderByDescending(x => x.n.Length).FirstOrDefault();
            var from = hit.p is null ? 0 : hit.at + hit.n.Length;
            // GSTINs and dates are blanked out, so their digits are not read as numbers.
            var plain = Date.Replace(Gstin.Replace(line, m => new string(' ', m.Length)), m => new string(' ', m.Length));
            var numbers = Number.Matches(plain).Where(m => m.Index >= from).ToList();
            var amounts = numbers.Where(m => !m.Groups[1].Success).Select(m => (m, v: Value(m.Value))).ToList();
            var pair = QuantityAndRate(amounts.Select(a => a.v).ToList());
            if (pair is null && (hit.p is null || amounts.Count < 2)) continue;
            var (qty, rate) = pair ?? (amounts[0].v, amounts[1].v);
            // A line no product matched is an item only where it prints quantity × rate = amount;
            // its text before the quantity names it.
            var name = hit.p is not null ? hit.n
                : Regex.Replace(Regex.Replace(line[..amounts.First(a => a.v == qty).m.Index].TrimEnd(), @"^\d+[.)]?\s+", ""), @"(\s+[\d.,]+)+$", "").Trim();
            if (name.Length == 0 || !name.Any(char.IsLetter)) continue;
            d.Lines.Add(new ImportDraftLine
            {
                SortOrder = d.Lines.Count + 1, ProductId = (int?)hit.p?["id"], Description = name,
                ItemCode = (string?)hit.p?["productCode"], Quantity = qty, Rate = rate,
                TaxPercentage = numbers.Where(m => m.Groups[1].Success).Select(m => Value(m.Value.TrimEnd('%', ' '))).FirstOrDefault(),
            });
        }
        var total = lines.LastOrDefault(l => Regex.IsMatch(l, @"\btotal\b", RegexOptions.IgnoreCase) && !Regex.IsMatch(l, @"sub\s*-?total", RegexOptions.IgnoreCase));
        d.PrintedGrandTotal = total is null ? 0 : Number.Matches(total).Where(m => !m.Groups[1].Success).Select(m => Value(m.Value)).LastOrDefault();
    }

    /// <summary>Matches the lines to the products again, lists what is missing and works the totals
    /// out; tax is CGST+SGST unless the party's GSTIN is of another state than the company's (or the
    /// draft says Inter).</summary>
    public static void Work(ImportDraft d, IEnumerable<JsonObject> products, string? companyGstin)
    {
        d.Issues.Clear();
        if (!(d.PartyId > 0))
            d.Issues.Add(new("Warning", "party", d.DetectedPartyName is null ? "No party of yours was found in the document." : $"{d.DetectedPartyName} is not in your list of parties."));
        foreach (var l in d.Lines)
        {
            var p = products.FirstOrDefault(x => (int)x["id"]! == l.ProductId)
                ?? (l.ProductId is null ? products.FirstOrDefault(x => Names(x, "productName", "productCode").Any(n => Find(l.Description ?? l.ItemCode ?? "", n) >= 0)) : null);
            l.ProductId = (int?)p?["id"];
            l.ProductName = (string?)p?["productName"];
            l.MatchScore = p is null ? 0 : 1;
            l.MatchStatus = p is null ? "Unmatched" : l.MatchStatus == "Created" ? "Created" : "Matched";
            if (l.Quantity <= 0 || l.Rate < 0 || l.TaxPercentage is < 0 or > 100)
                d.Issues.Add(new("Error", "lines", $"{l.Description}: the quantity or rate could not be read."));
        }
        if (d.Lines.Count == 0) d.Issues.Add(new("Warning", "lines", "No item lines were found in the document."));

        var party = d.PartyGstin ?? d.DetectedPartyGstin;
        d.IsIntraState = d.TaxTypeOverride switch
        {
            "Intra" => true,
            "Inter" => false,
            _ => companyGstin is not { Length: > 2 } || party is not { Length: > 2 } || companyGstin[..2] == party[..2],
        };
        var good = d.Lines.Where(l => l.Quantity > 0 && l.Rate >= 0 && l.TaxPercentage is >= 0 and <= 100).ToList();
        var bill = BillCalculator.Calculate(good.Select(l => new BillLineInput(l.Quantity, l.Rate, l.TaxPercentage, l.DiscountPercentage is >= 0 and <= 100 ? l.DiscountPercentage : 0)).ToList(),
            0, 0, d.IsIntraState, d.PricesIncludeTax, true);
        foreach (var (l, r) in good.Zip(bill.Lines))
            (l.DiscountAmount, l.TaxableAmount, l.CgstAmount, l.SgstAmount, l.IgstAmount, l.NetAmount) = (r.Discount, r.Taxable, r.Cgst, r.Sgst, r.Igst, r.Net);
        (d.SubTotal, d.DiscountAmount, d.TaxableAmount, d.TotalCgst, d.TotalSgst, d.TotalIgst, d.RoundOff, d.GrandTotal) =
            (bill.SubTotal, bill.Discount, bill.Taxable, bill.Cgst, bill.Sgst, bill.Igst, bill.RoundOff, bill.GrandTotal + d.TotalCharges);
        if (d.PrintedGrandTotal > 0 && Math.Abs(d.PrintedGrandTotal - d.GrandTotal) > 1)
            d.Issues.Add(new("Warning", "total", $"The document's total {d.PrintedGrandTotal:0.00} differs from its lines' {d.GrandTotal:0.00}."));
    }

    // The first pair of numbers whose product is a later number on the line (the amount); else none.
    static (decimal, decimal)? QuantityAndRate(List<decimal> n)
    {
        for (var k = 2; k < n.Count; k++)
            for (var i = 0; i < k; i++)
                for (var j = i + 1; j < k; j++)
                    if (n[i] > 0 && Math.Abs(n[i] * n[j] - n[k]) <= Math.Max(0.05m, n[k] * 0.001m)) return (n[i], n[j]);
        return null;
    }

    static IEnumerable<string> Names(JsonObject o, params string[] fields) =>
        fields.Select(f => $"{o[f]}".Trim()).Where(n => n.Length > 1);

    // Where a name stands in the text as whole words (any case, any spacing), or -1.
    static int Find(string text, string name) =>
        Regex.Match(text, @"(?<!\w)" + string.Join(@"\s+", name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Regex.Escape)) + @"(?!\w)", RegexOptions.IgnoreCase) is { Success: true } m ? m.Index : -1;

    static decimal Value(string s) => decimal.TryParse(s.Replace(",", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0;

    static DateOnly? ParseDate(string s) =>
        DateOnly.TryParseExact(Regex.Replace(s, @"\s+", " "), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
}
