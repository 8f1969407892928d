using System.Globalization;
using System.Net;
using System.Text;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.Model.Printing;

/// <summary>
/// The bill, shaped for every supported paper. Layout is decided by the geometry of the
/// media: a roll is a receipt, an A4/A5 sheet is the tax invoice layout with its own tax
/// summary, amount in words and declaration.
/// </summary>
public static class BillHtml
{
    static readonly CultureInfo India = CultureInfo.GetCultureInfo("en-IN");

    static string N(decimal v) => v.ToString("N2", India);
    static string Q(decimal v) => v.ToString("0.###", CultureInfo.InvariantCulture);
    static string E(string? text) => WebUtility.HtmlEncode(text ?? "");
    static string Mm(double v) => v.ToString("0.##", CultureInfo.InvariantCulture) + "mm";

    /// <summary>The @page rule an iframe-printed document is sized by. A roll's height is
    /// at least 40mm.</summary>
    public static string PageRule(PrintPaper paper, double rollHeightMm = 0) =>
        $"@page {{ size: {Mm(paper.WidthMm)} {Mm(paper.IsRoll ? Math.Max(40, rollHeightMm) : paper.HeightMm)}; margin: 0; }}";

    /// <summary>Self-contained document for printing in a hidden window.</summary>
    public static string Document(PosBillResponse bill, PrintPaper paper, string footer)
    {
        var size = paper.IsRoll ? "" : PageRule(paper);
        return
            """
            <!DOCTYPE html><html><head><meta charset="utf-8"><meta name="viewport" content="width=device-width, initial-scale=1">
            """ +
            $"<title>{E(bill.BillNo)}</title><style>html,body{{margin:0;padding:0;background:#fff}}{size}{Css(paper)}</style></head><body>" +
            Body(bill, paper, footer) +
            "</body></html>";
    }

    /// <summary>
    /// Print CSS scoped under .bp. The base point size and the padding depend on the
    /// paper; rolls and sheets then get their own rules.
    /// </summary>
    public static string Css(PrintPaper paper)
    {
        var (pt, padX) = paper.Code switch
        {
            "a4" => (8.5, 9.0),
            "a5" => (7.0, 6.0),
            "a5l" => (7.5, 6.0),
            "110" => (9.0, 3.0),
            "80" => (8.5, 4.0),
            _ => (7.5, 4.0)
        };
        var size = pt.ToString(CultureInfo.InvariantCulture) + "pt";
        var sb = new StringBuilder();
        sb.Append($".bp{{width:{Mm(paper.WidthMm)};box-sizing:border-box;color:#000;background:#fff;font:{size}/1.3 Arial,'Noto Sans',sans-serif;-webkit-print-color-adjust:exact;print-color-adjust:exact;overflow-wrap:anywhere}}");
        // Neutralise host CSS the document is rendered into: every property a cell needs
        // is set explicitly below, and this reaches no further than the children of .bp.
        sb.Append(".bp *{box-sizing:border-box;margin:0;padding:0;color:#000;background:none;font-family:inherit;line-height:inherit;letter-spacing:normal;text-transform:none}");
        sb.Append(".bp b{font-weight:700}.bp .c{text-align:center}.bp .r{text-align:right;white-space:nowrap}.bp .big{font-size:1.25em}.bp img{display:inline-block}");
        sb.Append(".bp table{width:100%;border-collapse:collapse;border-spacing:0;table-layout:fixed;font-size:inherit}.bp th{position:static;font-weight:400;font-size:inherit;text-align:center;vertical-align:middle;white-space:normal}.bp td{vertical-align:top;text-align:left;font-size:inherit}.bp th,.bp td{border:0}.bp .r,.bp td.r{text-align:right}.bp .c{text-align:center}");
        if (paper.IsRoll)
        {
            sb.Append($".bp{{padding:{Mm(2)} {Mm(padX)} {Mm(4)}}}");
            sb.Append(".bp .line{border-top:0.3mm dashed #000;margin:1.2mm 0}.bp .row{display:flex;justify-content:space-between;gap:2mm}.bp .row>span:last-child{text-align:right;white-space:nowrap}");
            sb.Append($".bp .qr{{width:{Mm(Math.Min(36, paper.WidthMm - 24))};height:{Mm(Math.Min(36, paper.WidthMm - 24))};margin:1mm auto;display:block}}");
        }
        else
        {
            // One sheet per page, its min-height pinned to the paper's height less 0.6mm.
            var sh = paper.HeightMm - 0.6;
            sb.Append($".bp-page{{height:auto;min-height:{Mm(sh)};padding:{Mm(padX)};display:flex;flex-direction:column;page-break-after:always;break-after:page}}.bp-page:last-child{{page-break-after:auto;break-after:auto}}");
            sb.Append(".bp .title{text-align:center;font-weight:700;font-size:1.7em;padding-bottom:1.5mm}");
            sb.Append(".bp .box{border:0.2mm solid #000;border-bottom:0}.bp .box.end{border-bottom:0.2mm solid #000}.bp .pad{padding:1mm 1.4mm}");
            sb.Append(".bp .head{display:flex}.bp .head>div{width:50%}.bp .head .parties>div+div{border-top:0.2mm solid #000}.bp .head .meta{border-left:0.2mm solid #000;display:flex;flex-wrap:wrap;align-content:stretch}");
            sb.Append($".bp .meta .cell{{width:50%;text-align:left;border-bottom:0.2mm solid #000;padding:0.6mm 1.2mm;min-height:{Mm(paper.Code == "a4" ? 8 : 6)}}}.bp .meta .cell:nth-child(odd){{border-right:0.2mm solid #000}}.bp .meta .wide{{width:100%;border:0;flex:1}}");
            sb.Append(".bp .items{flex:1;display:flex;flex-direction:column}.bp .items table{flex:1}.bp .items th{border-bottom:0.2mm solid #000;padding:0.8mm}.bp .items th,.bp .items td{border-right:0.2mm solid #000}.bp .items tr>*:last-child{border-right:0}");
            sb.Append(".bp .items td{padding:0.4mm 1.2mm;height:1px}.bp .items tr.fill td{height:100%}.bp .items tr.total td{border-top:0.2mm solid #000;padding:1mm 1.2mm}");
            sb.Append(".bp .tax td,.bp .tax th{border:0.15mm solid #000;padding:0.2mm 1.2mm}.bp .tax{border-left:0.2mm solid #000;border-right:0.2mm solid #000}");
            sb.Append(".bp .sign{display:flex}.bp .sign>div{width:50%}.bp .sign .left{display:flex;flex-direction:column;justify-content:flex-end}.bp .sign .auth{border-top:0.2mm solid #000;border-left:0.2mm solid #000;text-align:right}");
            sb.Append($".bp .sign .gap{{height:{Mm(paper.Code == "a4" ? 10 : 6)}}}.bp .pay{{display:flex;gap:2mm;align-items:center;justify-content:flex-end}}.bp .pay img{{width:{Mm(paper.Code == "a4" ? 26 : 19)};height:{Mm(paper.Code == "a4" ? 26 : 19)}}}");
            sb.Append(".bp .foot{text-align:center;padding-top:1mm}");
            if (paper.Code == "a5l")
            {
                // Landscape A5 puts the two parties side by side and drops the wide meta cell.
                sb.Append(".bp .title{font-size:1.3em;padding-bottom:0.8mm}.bp .head>div.parties{width:66%;display:flex}.bp .head .parties>div{width:50%}.bp .head .parties>div+div{border-top:0;border-left:0.2mm solid #000}.bp .head>div.meta{width:34%}.bp .meta .cell{min-height:0}.bp .meta .wide{display:none}.bp .items th{padding:0.3mm}.bp .items tr.total td{padding:0.5mm 1.2mm}.bp .pad{padding:0.6mm 1.4mm}.bp .sign>div{width:auto;flex:1}.bp .sign .left{flex:1.6}.bp .sign>div:last-child{display:flex}.bp .sign .pay{flex:1}.bp .sign .auth{flex:1;border-top:0;display:flex;flex-direction:column;justify-content:space-between}.bp .sign .gap{height:5mm}.bp .sign>div:last-child{flex:2}.bp .pay img{width:17mm;height:17mm}.bp .foot{padding-top:0.5mm;font-size:0.9em}");
            }
        }
        return sb.ToString();
    }

    public static string Body(PosBillResponse bill, PrintPaper paper, string footer) =>
        paper.IsRoll ? Roll(bill, paper, footer) : Sheet(bill, paper, footer);

    static string Title(PosBillResponse b) =>
        (b.Status == "Voided" ? "CANCELLED " : "") + PosBillTypes.Title(b.BillType).ToUpperInvariant() +
        (b.Status == "Duplicate" ? " (DUPLICATE)" : "");

    static string? UpiLink(PosBillResponse b) =>
        b.CreditAmount > 0 && b.Status != "Voided"
            ? PosUpi.Link(b.UpiId, b.UpiName ?? b.CompanyName, b.CreditAmount, b.BillNo)
            : null;

    static string Roll(PosBillResponse b, PrintPaper paper, string footer)
    {
        var h = new StringBuilder($"<div class=\"bp bp-roll bp-{paper.Code}\">");
        void Row(string left, string right, string css = "") =>
            h.Append($"<div class=\"row {css}\"><span>{E(left)}</span><span>{E(right)}</span></div>");
        h.Append($"<div class=\"c\"><b class=\"big\">{E(b.CompanyName)}</b>");
        if (!string.IsNullOrWhiteSpace(b.CompanyAddress)) h.Append($"<div>{E(b.CompanyAddress)}</div>");
        if (!string.IsNullOrWhiteSpace(b.CompanyPhone)) h.Append($"<div>Ph: {E(b.CompanyPhone)}</div>");
        if (!string.IsNullOrWhiteSpace(b.CompanyGstin)) h.Append($"<div>GSTIN: {E(b.CompanyGstin)}</div>");
        h.Append($"<div><b>{E(Title(b))}</b></div>");
        var declaration = PosBillTypes.Declaration(b.BillType);
        if (declaration != null) h.Append($"<div>{E(declaration)}</div>");
        h.Append("</div><div class=\"line\"></div>");
        h.Append($"<div class=\"row\"><span>No: {E(b.BillNo)}</span><span>{b.BillDate.ToString("dd-MM-yy HH:mm", CultureInfo.InvariantCulture)}</span></div>");
        if (!string.IsNullOrWhiteSpace(b.CounterCode))
            h.Append($"<div class=\"row\"><span>Counter: {E(b.CounterCode)}</span><span>{E(b.CashierName)}</span></div>");
        if (!b.IsWalkIn) h.Append($"<div>{E(b.CustomerName)} {E(b.CustomerPhone)}</div>");
        if (!string.IsNullOrWhiteSpace(b.CustomerGstin))
            h.Append($"<div>Buyer GSTIN: {E(b.CustomerGstin)}</div>");
        h.Append("<div class=\"line\"></div>");

        var taxed = PosBillTypes.ChargesTax(b.BillType) && b.TotalTax > 0;
        foreach (var l in b.Lines)
        {
            h.Append($"<div>{E(l.Name)}</div>");
            var qty = $"\u00A0\u00A0{Q(l.Quantity)} {l.Unit} x {N(l.Rate)}{(taxed && l.TaxPercent > 0 ? " +" + Q(l.TaxPercent) + "%" : "")}";
            Row(qty, N(l.Net), "");
            if (l.Discount > 0) Row("\u00A0\u00A0Discount", "-" + N(l.Discount), "");
        }
        h.Append("<div class=\"line\"></div>");
        if (b.Discount > 0) Row("Discount given", N(b.Discount), "");
        if (taxed) Row("Taxable", N(b.Taxable), "");
        if (b.Cgst > 0) Row("CGST", N(b.Cgst), "");
        if (b.Sgst > 0) Row("SGST", N(b.Sgst), "");
        if (b.Igst > 0) Row("IGST", N(b.Igst), "");
        if (b.Cess > 0) Row("Cess", N(b.Cess), "");
        if (b.RoundOff != 0) Row("Round off", N(b.RoundOff), "");
        h.Append($"<div class=\"row big\"><span><b>TOTAL</b></span><span><b>₹ {N(b.GrandTotal)}</b></span></div>");
        foreach (var p in b.Payments)
            Row(p.Mode, N(p.Mode == "Cash" && p.Tendered is { } t ? t : p.Amount), "");
        if (b.ChangeReturned > 0) Row("Change", N(b.ChangeReturned), "");
        if (b.CreditAmount > 0) Row("Balance due", N(b.CreditAmount), "");
        if (UpiLink(b) is { } upi)
            h.Append($"<div class=\"line\"></div><div class=\"c\">Scan to pay ₹ {N(b.CreditAmount)}" +
                     $"<img class=\"qr\" src=\"{PosUpi.QrImage(upi)}\" alt=\"UPI QR\">{E(b.UpiId)}</div>");
        if (!string.IsNullOrWhiteSpace(footer)) h.Append($"<div class=\"line\"></div><div class=\"c\">{E(footer)}</div>");
        h.Append("</div>");
        return h.ToString();
    }

    /// <summary>Splits the item lines into pages of the sheet (a continuing sheet reprints
    /// the whole table heading). A line's weight is the number of text rows its name wraps
    /// to at the paper's characters per row.</summary>
    public static List<List<PosReceiptLine>> Pages(PosBillResponse b, PrintPaper paper)
    {
        var (rows, wFirst, chars) = paper.Code switch
        {
            "a5" => (22, 38, 26),
            "a5l" => (13, 21, 44),
            _ => (27, 36, 38)
        };
        var taxed = PosBillTypes.ChargesTax(b.BillType) && b.TotalTax > 0;
        int total = 1 + new[] { b.Cgst, b.Sgst, b.Igst, b.Cess, b.RoundOff }.Count(v => v != 0)
            + (taxed ? b.Lines.Select(l => (l.Hsn, l.TaxPercent)).Distinct().Count() : -3)
            + (UpiLink(b) != null && paper.Code != "a5l" ? 3 : 0);
        Func<PosReceiptLine, int> weight = l => Math.Max(1, (l.Name.Length + (l.Discount > 0 ? 14 : 0) + chars - 1) / chars);
        var pages = new List<List<PosReceiptLine>>();
        var rest = b.Lines.ToList();
        while (rest.Count > 1 && rest.Sum(weight) + total > rows)
        {
            var page = new List<PosReceiptLine>();
            int used = 0;
            while (rest.Count > 1 && used + weight(rest[0]) <= wFirst)
            {
                used += weight(rest[0]);
                page.Add(rest[0]);
                rest.RemoveAt(0);
            }
            if (page.Count == 0)
            {
                page.Add(rest[0]);
                rest.RemoveAt(0);
            }
            pages.Add(page);
        }
        pages.Add(rest);
        return pages;
    }

    static string Sheet(PosBillResponse b, PrintPaper paper, string footer)
    {
        var taxed = PosBillTypes.ChargesTax(b.BillType) && b.TotalTax > 0;
        var wide = paper.Code != "a5";
        var hsn = b.Lines.Any(l => !string.IsNullOrWhiteSpace(l.Hsn));
        // One definition shared by the header row and the <col> widths: the same list drives
        // both.
        var fixedCols = new List<(string Label, string Width)>
        {
            ("Sl No.", wide ? "9mm" : "7mm"), ("Description of Goods", "")
        };
        if (hsn) fixedCols.Add(("HSN/SAC", wide ? "18mm" : "14mm"));
        if (taxed) fixedCols.Add(("GST", wide ? "11mm" : "9mm"));
        fixedCols.Add(("Quantity", wide ? "21mm" : "16mm"));
        if (taxed && wide) fixedCols.Add(("Rate (Incl. of Tax)", "19mm"));
        fixedCols.Add(("Rate", wide ? "19mm" : "15mm"));
        if (wide) fixedCols.Add(("per", "10mm"));
        fixedCols.Add(("Amount", wide ? "26mm" : "20mm"));
        var pages = Pages(b, paper);

        var h = new StringBuilder($"<div class=\"bp bp-sheet bp-{paper.Code}\">");
        int sl = 0;
        for (int page = 0; page < pages.Count; page++)
        {
            var lastPage = page == pages.Count - 1;
            h.Append($"<div class=\"bp-page\"><div class=\"title\">{E(Title(b))}</div>");

            // ---- letterhead + parties ----
            h.Append("<div class=\"box head\"><div class=\"parties\"><div class=\"pad\">");
            h.Append($"<b class=\"big\">{E(b.CompanyName)}</b>");
            if (!string.IsNullOrWhiteSpace(b.CompanyAddress)) h.Append($"<div>{E(b.CompanyAddress)}</div>");
            if (!string.IsNullOrWhiteSpace(b.CompanyGstin)) h.Append($"<div>GSTIN/UIN: {E(b.CompanyGstin)}</div>");
            if (!string.IsNullOrWhiteSpace(b.CompanyState)) h.Append($"<div>State Name : {E(b.CompanyState)}</div>");
            if (!string.IsNullOrWhiteSpace(b.CompanyPhone)) h.Append($"<div>Ph : {E(b.CompanyPhone)}</div>");
            h.Append("</div><div class=\"pad\"><div>Buyer (Bill to)</div>");
            h.Append($"<b>{E(b.IsWalkIn ? "Cash" : b.CustomerName)}</b>");
            if (!string.IsNullOrWhiteSpace(b.CustomerAddress)) h.Append($"<div>{E(b.CustomerAddress)}</div>");
            if (!b.IsWalkIn && !string.IsNullOrWhiteSpace(b.CustomerPhone)) h.Append($"<div>Ph : {E(b.CustomerPhone)}</div>");
            if (!string.IsNullOrWhiteSpace(b.CustomerGstin)) h.Append($"<div>GSTIN/UIN : {E(b.CustomerGstin)}</div>");
            h.Append("</div></div>");

            // ---- document meta grid ----
            h.Append("<div class=\"meta\">");
            var modeLabel = b.CreditAmount > 0 ? (b.PaidAmount > 0 ? "Part paid" : "Credit")
                : string.Join(", ", b.Payments.Select(x => x.Mode).Distinct());
            void Cell(string label, string? value) => h.Append($"<div class=\"cell\">{E(label)}<br><b>{E(value)}</b></div>");
            Cell("Invoice No.", b.BillNo);
            Cell("Dated", b.BillDate.ToString("dd-MMM-yy", CultureInfo.InvariantCulture));
            Cell("Delivery Note", null);
            Cell("Mode/Terms of Payment", modeLabel);
            if (paper.Code != "a5l")
            {
                Cell("Reference No.", string.IsNullOrWhiteSpace(b.CounterCode) ? null : $"Counter {b.CounterCode}");
                Cell("Time", b.BillDate.ToString("HH:mm", CultureInfo.InvariantCulture));
            }
            if (paper.Code == "a4")
            {
                Cell("Dispatch Doc No.", null);
                Cell("Destination", null);
                Cell("Dispatched through", null);
                Cell("Buyer's Order No.", null);
            }
            h.Append($"<div class=\"cell wide\">{E(PosBillTypes.Declaration(b.BillType) ?? "Terms of Delivery")}</div></div></div>");

            // ---- item table ----
            h.Append("<div class=\"box items\"><table><colgroup>");
            foreach (var (_, cw) in fixedCols)
                h.Append(cw.Length == 0 ? "<col>" : "<col style=\"width:" + cw + "\">");
            h.Append("</colgroup><tr>");
            foreach (var (head, _) in fixedCols) h.Append($"<th>{E(head)}</th>");
            h.Append("</tr>");
            void ItemRow(string n, string name, string code, string gst, string qty, string incl, string rate, string unit, string amount, string css = "")
            {
                h.Append($"<tr class=\"{css}\"><td>{n}</td><td{(css == "extra" || css == "total" ? " class=\"r\"" : "")}>{(name.Length > 0 ? "<b>" + E(name) + "</b>" : "")}</td>");
                if (hsn) h.Append($"<td>{E(code)}</td>");
                if (taxed) h.Append($"<td class=\"r\">{E(gst)}</td>");
                h.Append($"<td class=\"r\"><b>{E(qty)}</b></td>");
                if (taxed && wide) h.Append($"<td class=\"r\">{E(incl)}</td>");
                h.Append($"<td class=\"r\">{E(rate)}</td>");
                if (wide) h.Append($"<td>{E(unit)}</td>");
                h.Append($"<td class=\"r\"><b>{E(amount)}</b></td></tr>");
            }
            foreach (var l in pages[page])
            {
                ItemRow((++sl).ToString(CultureInfo.InvariantCulture), l.Name + (l.Discount > 0 ? " (less " + N(l.Discount) + ")" : ""),
                    l.Hsn ?? "", l.TaxPercent > 0 ? Q(l.TaxPercent) + "%" : "",
                    (Q(l.Quantity) + " " + l.Unit).Trim(), N(Math.Round(l.Rate * (1m + l.TaxPercent / 100), 2)), N(l.Rate), l.Unit ?? "",
                    N(taxed ? l.Taxable : l.Net));
            }
            if (lastPage)
            {
                // Tax and round-off are listed as their own lines under the items.
                void ExtraRow(string label, decimal value)
                {
                    if (value != 0) ItemRow("", label, "", "", "", "", "", "", N(value), "extra");
                }
                ItemRow("", "", "", "", "", "", "", "",
                    N(b.Lines.Sum(l => taxed ? l.Taxable : l.Net)), "sub");
                if (taxed)
                {
                    ExtraRow("CGST", b.Cgst);
                    ExtraRow("SGST", b.Sgst);
                    ExtraRow("IGST", b.Igst);
                    ExtraRow("CESS", b.Cess);
                }
                ExtraRow("Round Off", b.RoundOff);
            }
            ItemRow("", "", "", "", "", "", "", "", "", "fill");
            ItemRow("", lastPage ? "Total" : "continued on the next page", "", "", "", "", "", "", lastPage ? "₹ " + N(b.GrandTotal) : "", "total");
            h.Append("</table></div>");

            if (lastPage)
            {
                // ---- amount in words / amount due ----
                var words = E(AmountWords.Rupees(b.GrandTotal));
                h.Append(paper.Code == "a5l"
                    ? $"<div class=\"box pad\">Amount in words : <b>{words}</b></div>"
                    : $"<div class=\"box pad\"><div style=\"display:flex;justify-content:space-between\"><span>Amount Chargeable (in words)</span><i>E. &amp; O.E</i></div><b>{words}</b></div>");

                if (taxed)
                {
                    TaxSummary(h, b);
                    if (paper.Code != "a5l")
                        h.Append($"<div class=\"box pad\">Tax Amount (in words) : <b>{E(AmountWords.Rupees(b.TotalTax))}</b></div>");
                }

                // ---- bottom strip ----
                h.Append("<div class=\"box end sign\"><div class=\"left pad\">");
                if (b.CreditAmount > 0) h.Append($"<div><b>Balance due: ₹ {N(b.CreditAmount)}</b></div>");
                h.Append("<div><u>Declaration</u></div><div>We declare that this invoice shows the actual price of the goods described and that all particulars are true and correct.</div></div><div>");
                if (UpiLink(b) is { } upi)
                    h.Append($"<div class=\"pay pad\"><div class=\"r\">Scan to pay<br><b>₹ {N(b.CreditAmount)}</b><br>{E(b.UpiId)}</div><img src=\"{PosUpi.QrImage(upi)}\" alt=\"UPI QR\"></div>");
                h.Append($"<div class=\"auth pad\"><b>for {E(b.CompanyName)}</b><div class=\"gap\"></div>Authorised Signatory</div></div></div>");
            }
            else h.Append("<div class=\"box end\"></div>");
            h.Append("<div class=\"foot\">");
            if (lastPage && !string.IsNullOrWhiteSpace(footer)) h.Append($"<div>{E(footer)}</div>");
            h.Append($"This is a Computer Generated Invoice · Page {page + 1} of {pages.Count}</div></div>");
        }
        h.Append("</div>");
        return h.ToString();
    }

    // HSN-wise summary: taxable value with central and state tax, or with IGST.
    static void TaxSummary(StringBuilder h, PosBillResponse b)
    {
        void Tr(string css, params string[] values)
        {
            h.Append($"<tr><td>{css}{E(values[0])}{(css.Length > 0 ? "</b>" : "")}</td>");
            foreach (var v in values.Skip(1))
                h.Append($"<td class=\"r\">{css}{E(v)}{(css.Length > 0 ? "</b>" : "")}</td>");
            h.Append("</tr>");
        }
        var intra = b.Igst <= 0;
        var byRate = b.Lines.Where(l => l.Tax != 0)
            .GroupBy(l => (Hsn: l.Hsn ?? "", l.TaxPercent))
            .Select(g => (Hsn: g.Key.Hsn, Rate: g.Key.TaxPercent,
                          Taxable: g.Sum(l => l.Taxable), Tax: g.Sum(l => l.Tax))).ToList();
        h.Append("<div class=\"tax\"><table><tr><th style=\"width:26%\"><b>HSN/SAC</b></th><th><b>Taxable Value</b></th>");
        h.Append(intra ? "<th><b>CGST Rate</b></th><th><b>CGST Amount</b></th><th><b>SGST Rate</b></th><th><b>SGST Amount</b></th>"
            : "<th><b>IGST Rate</b></th><th><b>IGST Amount</b></th>");
        h.Append("<th><b>Total Tax Amount</b></th></tr>");
        foreach (var g in byRate)
        {
            var half = Math.Round(g.Tax / 2, 2);
            if (intra)
                Tr("", g.Hsn, N(g.Taxable), Q(g.Rate / 2) + "%", N(half), Q(g.Rate / 2) + "%", N(g.Tax - half), N(g.Tax));
            else
                Tr("", g.Hsn, N(g.Taxable), Q(g.Rate) + "%", N(g.Tax), N(g.Tax));
        }
        if (intra)
            Tr("<b>", "Total", N(byRate.Sum(g => g.Taxable)), "", N(b.Cgst), "", N(b.Sgst), N(byRate.Sum(g => g.Tax)));
        else
            Tr("<b>", "Total", N(byRate.Sum(g => g.Taxable)), "", N(b.Igst), N(byRate.Sum(g => g.Tax)));
        h.Append("</table></div>");
    }
}
