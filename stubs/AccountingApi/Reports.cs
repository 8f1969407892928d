// Stand-in for the accounting API's report figures (the real server's reporting service), worked out
// from the documents the stand-in stores; Program.cs maps each of Reports.Paths under api/ and the
// insights-data status. What it answers:
// - api/reports: sales and purchase registers and summaries, sales by customer, purchases by vendor,
//   receivable and payable outstanding as on the period's end (days overdue, ageing bucket), party
//   statement (invoices and payments with a running balance), tax summary, GSTR-1 (place of supply: the
//   document's, else the party's state or its GSTIN's), GSTR-3B, the ITC register (posted bills' tax) and
//   RCM register (bills under reverse charge, or from a vendor it applies to; GSTR-3B's reverse-charge ITC
//   too), voucher journal, and live stock and stock summary by warehouse, stock movements, stock alerts and
//   out of stock (the stock balances and transactions that posted documents keep, as Program.cs moves them);
// - api/report-center: the day book and the HSN summary; api/dashboard/charts: the dashboard's
//   business figures; api/bi/data: the count of stored sales and purchase lines of each kind.
// Each takes the dates, search and paging the app sends. Invoices and notes count once posted; drafts and
// cancelled or voided documents are left out.
// Fields read: sales and purchase invoices and notes (documentNo, documentDate, dueDate, documentType,
// source, customerId/vendorId with customerName/vendorName/partyName, billingGstin, placeOfSupply,
// isIntraState, isReverseCharge, taxableAmount, totalCgst, totalSgst, totalIgst, totalCess,
// totalTaxAmount, grandTotal, paidAmount, balanceAmount, postingStatus, documentStatus/status, and lines or
// lineItems: productId, description, hsnSacId or hsnCode, quantity, rate, discountAmount,
// taxableAmount, taxPercentage, cgstAmount, sgstAmount, igstAmount, cessAmount, totalTaxAmount,
// netAmount); payments (documentNo, documentDate, paymentDirection, paymentType, customerId/vendorId,
// amount, notes, invoiceAllocations); vouchers (voucherNo, voucherDate, voucherTypeName, narration, totalDebit,
// totalCredit, lines' debitAmount/creditAmount, documentStatus, postingStatus); products
// (productName, productCode, uomName, hsnSacId, openingStock, reorderLevel, minStockLevel, isService,
// stockTracked); stock balances (productId, warehouseId, currentQuantity, reservedQuantity) and transactions
// (productId, productName, warehouseId, warehouseName, transactionDate, transactionType, quantity, rate, amount,
// referenceDocumentType, referenceDocumentNo); customers and vendors (tradeName, legalName, customerCode/vendorCode,
// gstin, stateName, reverseChargeApplicability); the HSN/SAC (hsnSacCode, description), warehouse (warehouseName) and state
// (stateName, gstStateCode) masters; the company's stateName.
// Where a header total is missing it is the sum of the lines; a tax given only as a total is split
// into CGST+SGST (same state) or IGST.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using GalvoTro.Accounting.Model.DTOs.Intelligence;
using GalvoTro.Accounting.Model.DTOs.Reports;

static class Reports
{
    public static readonly string[] Paths =
    [
        "reports/sales-register", "reports/purchase-register", "reports/sales-summary", "reports/sales-by-customer",
        "reports/purchase-summary", "reports/purchase-by-vendor", "reports/receivable-outstanding", "reports/payable-outstanding",
        "reports/party-statement", "reports/tax-summary", "reports/gst/gstr1", "reports/gst/gstr3b", "reports/gst/itc-register",
        "reports/gst/rcm-register", "reports/voucher-journal",
        "reports/products/live-stock", "reports/stock-summary", "reports/stock-movements", "reports/products/stock-alerts",
        "reports/products/out-of-stock", "report-center/day-book", "report-center/hsn-summary", "dashboard/charts",
    ];

    sealed record Line(int ProductId, string Name, string Hsn, string? HsnText, string? Unit, decimal Qty, decimal Rate,
        decimal Taxable, decimal TaxPct, decimal Cgst, decimal Sgst, decimal Igst, decimal Cess, decimal Net)
    {
        public decimal Tax => Cgst + Sgst + Igst + Cess;
    }

    sealed record Doc(string Type, int Id, string No, DateOnly Date, DateOnly? Due, int PartyId, string Party, string? Gstin, string Pos,
        bool Intra, bool Rcm, decimal Taxable, decimal Cgst, decimal Sgst, decimal Igst, decimal Cess, decimal Total, decimal Paid,
        decimal Balance, string Status, List<Line> Lines)
    {
        public decimal Tax => Cgst + Sgst + Igst + Cess;
        // A document kept without lines counts as one line of its header totals.
        public List<Line> Taxed => Lines.Count > 0 ? Lines
            : [new Line(0, "", "", null, null, 0, 0, Taxable, Taxable == 0 ? 0 : Math.Round(Tax / Taxable * 100, 2), Cgst, Sgst, Igst, Cess, Total)];
    }

    sealed record Pay(int Id, string No, DateOnly Date, bool Inward, int PartyId, string Party, decimal Amount, string? Mode, string? Notes);

    public static object Answer(string path, Func<string, List<JsonObject>> docs, JsonObject? company, IQueryCollection q)
    {
        var from = Day(q, "fromDate", "from") ?? DateOnly.MinValue;
        var to = Day(q, "toDate", "to") ?? DateOnly.MaxValue;
        bool In(DateOnly d) => d >= from && d <= to;
        var sales = Read(docs, "api/sales/invoices", true, company);
        var bills = Read(docs, "api/purchase/invoices", false, company);
        var salesIn = sales.Where(d => In(d.Date)).ToList();
        var billsIn = bills.Where(d => In(d.Date)).ToList();
        switch (path)
        {
            case "reports/sales-register":
                return Page(salesIn.Select(d => new SalesRegisterReportItem
                {
                    Id = d.Id, DocumentType = d.Type, DocumentNo = d.No, DocumentDate = d.Date, CustomerName = d.Party, CustomerGstin = d.Gstin,
                    TaxableAmount = d.Taxable, CgstAmount = d.Cgst, SgstAmount = d.Sgst, IgstAmount = d.Igst, TotalTaxAmount = d.Tax, GrandTotal = d.Total,
                }), q, r => $"{r.DocumentNo} {r.CustomerName} {r.CustomerGstin}");
            case "reports/purchase-register":
                return Page(billsIn.Select(d => new PurchaseRegisterReportItem
                {
                    Id = d.Id, DocumentType = d.Type, DocumentNo = d.No, DocumentDate = d.Date, VendorName = d.Party, VendorGstin = d.Gstin,
                    TaxableAmount = d.Taxable, CgstAmount = d.Cgst, SgstAmount = d.Sgst, IgstAmount = d.Igst, TotalTaxAmount = d.Tax, GrandTotal = d.Total,
                }), q, r => $"{r.DocumentNo} {r.VendorName} {r.VendorGstin}");
            case "reports/sales-summary":
                return Page(salesIn.Select(d => new SalesSummaryReportItem
                {
                    Id = d.Id, DocumentType = d.Type, DocumentNo = d.No, DocumentDate = d.Date, CustomerName = d.Party,
                    TaxableAmount = d.Taxable, TaxAmount = d.Tax, GrandTotal = d.Total, DocumentStatus = d.Status,
                }), q, r => $"{r.DocumentNo} {r.CustomerName}");
            case "reports/purchase-summary":
                return Page(billsIn.Select(d => new PurchaseSummaryReportItem
                {
                    Id = d.Id, DocumentType = d.Type, DocumentNo = d.No, DocumentDate = d.Date, VendorName = d.Party,
                    TaxableAmount = d.Taxable, TaxAmount = d.Tax, GrandTotal = d.Total, DocumentStatus = d.Status,
                }), q, r => $"{r.DocumentNo} {r.VendorName}");
            case "reports/sales-by-customer":
                return Page(salesIn.GroupBy(d => (d.PartyId, d.Party)).Select(g => new SalesByCustomerReportItem
                {
                    CustomerId = g.Key.PartyId, CustomerName = g.Key.Party, InvoiceCount = g.Count(),
                    TaxableAmount = g.Sum(d => d.Taxable), TaxAmount = g.Sum(d => d.Tax), GrandTotal = g.Sum(d => d.Total),
                }).OrderByDescending(r => r.GrandTotal), q, r => r.CustomerName);
            case "reports/purchase-by-vendor":
                return Page(billsIn.GroupBy(d => (d.PartyId, d.Party)).Select(g => new PurchaseByVendorReportItem
                {
                    VendorId = g.Key.PartyId, VendorName = g.Key.Party, InvoiceCount = g.Count(),
                    TaxableAmount = g.Sum(d => d.Taxable), TaxAmount = g.Sum(d => d.Tax), GrandTotal = g.Sum(d => d.Total),
                }).OrderByDescending(r => r.GrandTotal), q, r => r.VendorName);
            case "reports/receivable-outstanding" or "reports/payable-outstanding":
                var asOn = DateOnly.FromDateTime(DateTime.Today);
                if (to < asOn) asOn = to;
                // What payments dated after the period's end settled was still outstanding on it.
                var later = Allocated(docs("api/payments").Where(p => Open(p) && Day(p["documentDate"]) > to));
                // Outstanding as on the period's end (days overdue too): every document dated up to it, not only those inside the period.
                return Page((path.Contains("receivable") ? sales : bills).Where(d => d.Date <= to && d.Balance + later[d.Id].Sum() > 0).Select(d =>
                {
                    var late = Math.Max(0, asOn.DayNumber - (d.Due ?? d.Date).DayNumber);
                    return new OutstandingReportItem
                    {
                        PartyId = d.PartyId, PartyName = d.Party, DocumentType = d.Type, DocumentNo = d.No, DocumentDate = d.Date, DueDate = d.Due,
                        DocumentAmount = d.Total, PaidAmount = d.Paid - later[d.Id].Sum(), OutstandingAmount = d.Balance + later[d.Id].Sum(), DaysOverdue = late,
                        AgeingBucket = late == 0 ? "Not due" : late <= 30 ? "1-30 days" : late <= 60 ? "31-60 days" : late <= 90 ? "61-90 days" : "Over 90 days",
                    };
                }), q, r => $"{r.DocumentNo} {r.PartyName}");
            case "reports/party-statement":
                return Statement(docs, q, sales, bills, from, to);
            case "reports/tax-summary":
                return Page(salesIn.Select(d => (Month: new DateOnly(d.Date.Year, d.Date.Month, 1), Out: (Doc?)d, In: (Doc?)null))
                    .Concat(billsIn.Select(d => (Month: new DateOnly(d.Date.Year, d.Date.Month, 1), Out: (Doc?)null, In: (Doc?)d)))
                    .GroupBy(x => x.Month).OrderBy(g => g.Key).Select(g => new TaxSummaryReportItem
                    {
                        Period = g.Key.ToString("MMM yyyy", CultureInfo.InvariantCulture),
                        OutputTaxableAmount = g.Sum(x => x.Out?.Taxable ?? 0), OutputTaxAmount = g.Sum(x => x.Out?.Tax ?? 0),
                        InputTaxableAmount = g.Sum(x => x.In?.Taxable ?? 0), InputTaxAmount = g.Sum(x => x.In?.Tax ?? 0),
                        NetTaxPayable = g.Sum(x => (x.Out?.Tax ?? 0) - (x.In?.Tax ?? 0)),
                    }), q, r => r.Period);
            case "reports/gst/gstr1":
                return Gstr1(salesIn, docs, from, to);
            case "reports/gst/gstr3b":
                decimal NoteTax(string p, bool side) => Read(docs, p, side, company).Where(d => In(d.Date)).Sum(d => d.Tax);
                List<Line> Taxed(IEnumerable<Doc> ds) => ds.SelectMany(d => d.Taxed).ToList();
                Gstr3bTaxLine Part(IEnumerable<Line> ls) => new()
                {
                    TaxableValue = ls.Sum(l => l.Taxable), IgstAmount = ls.Sum(l => l.Igst), CgstAmount = ls.Sum(l => l.Cgst),
                    SgstAmount = ls.Sum(l => l.Sgst), CessAmount = ls.Sum(l => l.Cess),
                };
                return new Gstr3bResponse
                {
                    FromDate = from, ToDate = to,
                    OutwardTaxableSupplies = Part(Taxed(salesIn).Where(l => l.Tax != 0)),
                    OutwardNilExemptValue = Taxed(salesIn).Where(l => l.Tax == 0).Sum(l => l.Taxable),
                    InwardReverseChargeSupplies = Part(Taxed(billsIn.Where(d => d.Rcm))),
                    ItcAvailable = new Gstr3bItcAvailable { InwardReverseCharge = billsIn.Where(d => d.Rcm).Sum(d => d.Tax), AllOtherItc = billsIn.Where(d => !d.Rcm).Sum(d => d.Tax) },
                    InwardNilExemptValue = Taxed(billsIn).Where(l => l.Tax == 0).Sum(l => l.Taxable),
                    OutwardCreditNoteTax = NoteTax("api/sales/credit-notes", true), OutwardDebitNoteTax = NoteTax("api/sales/debit-notes", true),
                    ItcCreditNotes = NoteTax("api/purchase/credit-notes", false), ItcDebitNotes = NoteTax("api/purchase/debit-notes", false),
                };
            case "reports/gst/itc-register":
                return Page(billsIn.Select(d => new ItcRegisterItem
                {
                    Id = d.Id, InvoiceNo = d.No, InvoiceDate = d.Date, VendorName = d.Party, VendorGstin = d.Gstin ?? "", TaxableAmount = d.Taxable,
                    TotalTaxAmount = d.Tax, IsItcEligible = true, ItcClaimAmount = d.Tax, NetItcAvailable = d.Tax,
                }), q, r => $"{r.InvoiceNo} {r.VendorName} {r.VendorGstin}");
            case "reports/gst/rcm-register":
                return Page(billsIn.Where(d => d.Rcm).Select(d => new RcmRegisterItem
                {
                    Id = d.Id, InvoiceNo = d.No, InvoiceDate = d.Date, VendorName = d.Party, VendorGstin = d.Gstin ?? "", TaxableAmount = d.Taxable,
                    IgstAmount = d.Igst, CgstAmount = d.Cgst, SgstAmount = d.Sgst, CessAmount = d.Cess, TotalTaxAmount = d.Tax,
                }), q, r => $"{r.InvoiceNo} {r.VendorName} {r.VendorGstin}");
            case "reports/voucher-journal":
                return Page(docs("api/vouchers").Where(v => Day(v["voucherDate"]) is { } d && In(d)).OrderBy(v => Day(v["voucherDate"])).Select(v =>
                {
                    var lines = (v["lines"] as JsonArray ?? []).OfType<JsonObject>().ToList();
                    return new VoucherJournalReportItem
                    {
                        Id = Id(v["id"]), VoucherNo = Text(v, "voucherNo"), VoucherDate = Day(v["voucherDate"])!.Value,
                        VoucherTypeName = Text(v, "voucherTypeName"), Narration = Text(v, "narration"),
                        TotalDebit = v["totalDebit"] is { } dr ? Amount(dr) : lines.Sum(l => Amount(l["debitAmount"])),
                        TotalCredit = v["totalCredit"] is { } cr ? Amount(cr) : lines.Sum(l => Amount(l["creditAmount"])),
                        DocumentStatus = Text(v, "documentStatus", "status"), PostingStatus = Text(v, "postingStatus"),
                    };
                }), q, r => $"{r.VoucherNo} {r.VoucherTypeName} {r.Narration}");
            case "reports/stock-movements":
                return Page(docs("api/inventory/stock-transactions").Where(t => Day(t["transactionDate"]) is { } d && In(d)).OrderBy(t => Day(t["transactionDate"]))
                    .Select(t => new StockMovementReportItem
                    {
                        Id = Id(t["id"]), TransactionDate = Day(t["transactionDate"])!.Value.ToDateTime(TimeOnly.MinValue), TransactionType = Text(t, "referenceDocumentType"),
                        ProductName = Text(t, "productName"), WarehouseName = Text(t, "warehouseName"), ReferenceDocumentNo = Text(t, "referenceDocumentNo"),
                        Quantity = (Text(t, "transactionType") == "IN" ? 1 : -1) * Amount(t["quantity"]), Rate = Amount(t["rate"]), Amount = Amount(t["amount"]),
                    }), q, r => $"{r.ProductName} {r.ReferenceDocumentNo}");
            case "report-center/day-book":
                var rows = salesIn.Select(d => (Date: d.Date, Type: d.Type, No: d.No, Party: d.Party, Debit: d.Total, Credit: 0m))
                    .Concat(billsIn.Select(d => (d.Date, Type: "Purchase Invoice", d.No, d.Party, Debit: 0m, Credit: d.Total)))
                    .Concat(Payments(docs).Where(p => In(p.Date)).Select(p => (p.Date, Type: p.Inward ? "Receipt" : "Payment", p.No, p.Party,
                        Debit: p.Inward ? 0m : p.Amount, Credit: p.Inward ? p.Amount : 0m)))
                    .Concat(docs("api/vouchers").Where(v => Day(v["voucherDate"]) is { } d && In(d)).Select(v => (Date: Day(v["voucherDate"])!.Value,
                        Type: Text(v, "voucherTypeName") ?? "Voucher", No: Text(v, "voucherNo") ?? "", Party: Text(v, "narration") ?? "",
                        Debit: Amount(v["totalDebit"]), Credit: Amount(v["totalCredit"]))))
                    .OrderBy(r => r.Date).ToList();
                return new
                {
                    fromDate = from, toDate = to, entryCount = rows.Count,
                    rows = rows.Select(r => new { date = r.Date, voucherType = r.Type, documentNo = r.No, particulars = r.Party, debit = r.Debit, credit = r.Credit }),
                    totals = new { debit = rows.Sum(r => r.Debit), credit = rows.Sum(r => r.Credit) },
                };
            case "report-center/hsn-summary":
                var hsn = Gstr1(salesIn, docs, from, to).HsnSummary;
                return new
                {
                    fromDate = from, toDate = to, rows = hsn,
                    totals = new
                    {
                        totalQuantity = hsn.Sum(h => h.TotalQuantity), totalValue = hsn.Sum(h => h.TotalValue), taxableValue = hsn.Sum(h => h.TaxableValue),
                        igstAmount = hsn.Sum(h => h.IgstAmount), cgstAmount = hsn.Sum(h => h.CgstAmount), sgstAmount = hsn.Sum(h => h.SgstAmount),
                        cessAmount = hsn.Sum(h => h.CessAmount),
                    },
                };
            case "dashboard/charts":
                return Dashboard(docs, q, sales, bills, Day(q, "from"), Day(q, "to"));
            default:
                return Stock(path, docs, q, to);
        }
    }

    // The stock of each stocked product by warehouse as on the last date asked: its stock balances (kept by the
    // stock transactions posted documents record, the opening stock in the first warehouse's) less the transactions
    // dated after it, valued at the last rate bought at; a product with no balance yet has its opening stock in the
    // first warehouse.
    static object Stock(string path, Func<string, List<JsonObject>> docs, IQueryCollection q, DateOnly to)
    {
        var warehouses = docs("api/commercialmasters/warehouses");
        var first = warehouses.Select(w => Id(w["id"])).FirstOrDefault();
        string? WarehouseName(int id) => Text(warehouses.FirstOrDefault(w => Id(w["id"]) == id), "warehouseName");
        int Place(JsonNode? warehouse) => Id(warehouse) is var w && w > 0 ? w : first;
        var moves = docs("api/inventory/stock-transactions").Select(t => (Product: Id(t["productId"]), Warehouse: Place(t["warehouseId"]),
            Date: Day(t["transactionDate"]) ?? DateOnly.MinValue, Qty: (Text(t, "transactionType") == "IN" ? 1 : -1) * Amount(t["quantity"]),
            Rate: Text(t, "referenceDocumentType") is "PurchaseInvoice" or "GoodsReceipt" ? Amount(t["rate"]) : 0))
            .ToLookup(m => m.Product);
        var balances = docs("api/inventory/stock-balances").ToLookup(b => Id(b["productId"]));
        var stock = docs("api/commercialmasters/products")
            .Where(p => !Flag(p, "isService") && p["stockTracked"]?.GetValueKind() != JsonValueKind.False)
            .Select(p =>
            {
                var id = Id(p["id"]);
                var past = moves[id].Where(m => m.Date <= to).ToList();
                var places = balances[id].Select(b => (Warehouse: Place(b["warehouseId"]), Qty: Amount(b["currentQuantity"]), Reserved: Amount(b["reservedQuantity"])))
                    .DefaultIfEmpty((Warehouse: first, Qty: Amount(p["openingStock"]), Reserved: 0m))
                    .Select(w => w with { Qty = w.Qty - moves[id].Where(m => m.Warehouse == w.Warehouse && m.Date > to).Sum(m => m.Qty) }).ToList();
                return (P: p, Id: id, Name: Text(p, "productName") ?? "", Code: Text(p, "productCode"), Qty: places.Sum(x => x.Qty),
                    Rate: past.Where(m => m.Rate > 0).OrderBy(m => m.Date).Select(m => m.Rate).LastOrDefault(),
                    Last: past.Select(m => (DateOnly?)m.Date).Max(), Places: places);
            }).ToList();
        return path switch
        {
            "reports/products/live-stock" => Page(stock.SelectMany(s => s.Places.Select(w => new LiveStockReportItem
            {
                ProductId = s.Id, ProductCode = s.Code, ProductName = s.Name, WarehouseId = w.Warehouse, WarehouseName = WarehouseName(w.Warehouse),
                UomName = Text(s.P, "uomName"), CurrentQuantity = w.Qty, AvailableQuantity = w.Qty - w.Reserved, StockValue = Math.Round(w.Qty * s.Rate, 2),
            })), q, r => $"{r.ProductName} {r.ProductCode} {r.WarehouseName}"),
            "reports/stock-summary" => Page(stock.SelectMany(s => s.Places.Select(w => new StockSummaryReportItem
            {
                ProductId = s.Id, ProductName = s.Name, WarehouseId = w.Warehouse, WarehouseName = WarehouseName(w.Warehouse),
                CurrentQuantity = w.Qty, AvailableQuantity = w.Qty - w.Reserved,
            })), q, r => $"{r.ProductName} {r.WarehouseName}"),
            "reports/products/stock-alerts" => Page(stock.Where(s => Amount(s.P["reorderLevel"]) > 0 && s.Qty <= Amount(s.P["reorderLevel"]) || s.Qty <= 0)
                .Select(s => new StockAlertReportItem
                {
                    ProductId = s.Id, ProductCode = s.Code, ProductName = s.Name, CurrentQuantity = s.Qty, ReorderLevel = Amount(s.P["reorderLevel"]),
                    MinStockLevel = s.P["minStockLevel"] is { } min ? Amount(min) : null,
                    ShortfallQuantity = Math.Max(0, Amount(s.P["reorderLevel"]) - s.Qty), AlertType = s.Qty <= 0 ? "Out of stock" : "At or below reorder level",
                }), q, r => $"{r.ProductName} {r.ProductCode}"),
            _ => Page(stock.Where(s => s.Qty <= 0).Select(s => new OutOfStockReportItem
            {
                ProductId = s.Id, ProductCode = s.Code, ProductName = s.Name, CurrentQuantity = s.Qty, LastMovementDate = s.Last,
            }), q, r => $"{r.ProductName} {r.ProductCode}"),
        };
    }

    // A customer's (or vendor's) invoices and payments in date order, with the balance after each.
    static PartyStatementResponse Statement(Func<string, List<JsonObject>> docs, IQueryCollection q, List<Doc> sales, List<Doc> bills, DateOnly from, DateOnly to)
    {
        var customer = !"Vendor".Equals($"{q["PartyType"]}", StringComparison.OrdinalIgnoreCase);
        var id = Id(Num(q["PartyId"]));
        var party = docs(customer ? "api/customer" : "api/vendor").FirstOrDefault(p => Id(p["id"]) == id);
        // For a customer an invoice is a debit and a receipt a credit; for a vendor the other way round.
        var sign = customer ? 1 : -1;
        var entries = (customer ? sales : bills).Where(d => d.PartyId == id)
            .Select(d => (d.Date, Type: d.Type, d.No, Particulars: customer ? "Sales" : "Purchase", Notes: (string?)null, Amount: sign * d.Total))
            .Concat(Payments(docs).Where(p => p.PartyId == id)
                .Select(p => (p.Date, Type: p.Inward ? "Receipt" : "Payment", p.No, Particulars: p.Mode ?? "", p.Notes, Amount: p.Inward ? -p.Amount : p.Amount)))
            .OrderBy(e => e.Date).ToList();
        var opening = sign * entries.Where(e => e.Date < from).Sum(e => e.Amount);
        var balance = opening;
        var period = entries.Where(e => e.Date >= from && e.Date <= to).Select(e => new LedgerStatementReportItem
        {
            Date = e.Date, VoucherType = e.Type, VoucherNo = e.No, Particulars = e.Particulars, Narration = e.Notes,
            Debit = Math.Max(0, e.Amount), Credit = Math.Max(0, -e.Amount), Balance = balance += sign * e.Amount,
        }).ToList();
        var page = Math.Max(1, Id(Num(q["Page"])));
        var size = Id(Num(q["PageSize"])) is var n && n > 0 ? n : 50;
        return new PartyStatementResponse
        {
            PartyType = customer ? "Customer" : "Vendor", PartyId = id, PartyCode = Text(party, customer ? "customerCode" : "vendorCode"),
            PartyName = Text(party, "tradeName", "legalName") ?? "", FromDate = from == DateOnly.MinValue ? null : from, ToDate = to == DateOnly.MaxValue ? null : to,
            OpeningBalance = opening, PeriodDr = period.Sum(e => e.Debit), PeriodCr = period.Sum(e => e.Credit), ClosingBalance = balance,
            CurrentPage = page, TotalCount = period.Count, TotalPages = (period.Count + size - 1) / size,
            Entries = period.Skip((page - 1) * size).Take(size).ToList(),
        };
    }

    static Gstr1Response Gstr1(List<Doc> sales, Func<string, List<JsonObject>> docs, DateOnly from, DateOnly to)
    {
        var b2b = sales.Where(d => !string.IsNullOrWhiteSpace(d.Gstin)).ToList();
        var b2cl = sales.Except(b2b).Where(d => !d.Intra && d.Total > 100000).ToList();
        var lines = sales.SelectMany(d => d.Taxed.Select(l => (d, l))).ToList();
        return new Gstr1Response
        {
            FromDate = from, ToDate = to,
            B2B = b2b.Select(d => new Gstr1B2BItem
            {
                InvoiceNo = d.No, InvoiceDate = d.Date, CustomerGstin = d.Gstin!, CustomerName = d.Party, PlaceOfSupply = d.Pos, IsReverseCharge = d.Rcm,
                InvoiceValue = d.Total, TaxableValue = d.Taxable, IgstAmount = d.Igst, CgstAmount = d.Cgst, SgstAmount = d.Sgst, CessAmount = d.Cess,
            }).ToList(),
            B2CLarge = b2cl.Select(d => new Gstr1B2CLItem
            {
                InvoiceNo = d.No, InvoiceDate = d.Date, PlaceOfSupply = d.Pos, InvoiceValue = d.Total, TaxableValue = d.Taxable, IgstAmount = d.Igst, CessAmount = d.Cess,
            }).ToList(),
            B2CSmall = lines.Where(x => !b2b.Contains(x.d) && !b2cl.Contains(x.d) && x.l.Tax != 0).GroupBy(x => (x.d.Pos, x.l.TaxPct)).Select(g => new Gstr1B2CSItem
            {
                PlaceOfSupply = g.Key.Pos, TaxRate = g.Key.TaxPct, TaxableValue = g.Sum(x => x.l.Taxable), IgstAmount = g.Sum(x => x.l.Igst),
                CgstAmount = g.Sum(x => x.l.Cgst), SgstAmount = g.Sum(x => x.l.Sgst), CessAmount = g.Sum(x => x.l.Cess),
            }).ToList(),
            HsnSummary = lines.GroupBy(x => (x.l.Hsn, x.l.TaxPct)).Select(g => new Gstr1HsnItem
            {
                HsnCode = g.Key.Hsn == "" ? "Not given" : g.Key.Hsn, Description = g.Select(x => x.l.HsnText).FirstOrDefault(t => t != null),
                Uqc = g.Select(x => x.l.Unit).FirstOrDefault(u => u != null), TotalQuantity = g.Sum(x => x.l.Qty), TaxRate = g.Key.TaxPct,
                TotalValue = g.Sum(x => x.l.Net), TaxableValue = g.Sum(x => x.l.Taxable), IgstAmount = g.Sum(x => x.l.Igst),
                CgstAmount = g.Sum(x => x.l.Cgst), SgstAmount = g.Sum(x => x.l.Sgst), CessAmount = g.Sum(x => x.l.Cess),
            }).OrderBy(h => h.HsnCode).ToList(),
            NilExempt = new Gstr1NilExemptSummary { NilRated = lines.Where(x => x.l.Tax == 0).Sum(x => x.l.Taxable) },
            TotalTaxableValue = sales.Sum(d => d.Taxable), TotalTaxAmount = sales.Sum(d => d.Tax), TotalInvoiceValue = sales.Sum(d => d.Total),
        };
    }

    // The dashboard: the period's sales, purchases, money received and paid against the period before
    // it, sales and purchases by day (or month), and what is due; area "sales": top customers and products.
    static DashboardChartsResponse Dashboard(Func<string, List<JsonObject>> docs, IQueryCollection q, List<Doc> sales, List<Doc> bills, DateOnly? from, DateOnly? to)
    {
        bool In(DateOnly d, DateOnly? f, DateOnly? t) => (f is null || d >= f) && (t is null || d <= t);
        ChartDto Top(string title, IEnumerable<(string Name, decimal Value)> rows) => new()
        {
            Title = title, Subtitle = "By amount", Labels = rows.OrderByDescending(r => r.Value).Take(5).Select(r => r.Name).ToList(),
            Series = [new ChartSeriesDto { Name = "Amount", Values = rows.OrderByDescending(r => r.Value).Take(5).Select(r => r.Value).ToList() }],
        };
        var soldIn = sales.Where(d => In(d.Date, from, to)).ToList();
        if ($"{q["area"]}" == "sales")
            return new DashboardChartsResponse
            {
                Charts =
                [
                    Top("Top customers", soldIn.GroupBy(d => d.Party).Select(g => (g.Key, g.Sum(d => d.Total)))),
                    Top("Top products sold", soldIn.SelectMany(d => d.Lines).Where(l => l.Name != "").GroupBy(l => l.Name).Select(g => (g.Key, g.Sum(l => l.Net)))),
                ],
            };
        var pays = Payments(docs);
        var days = from is { } f0 && to is { } t0 ? t0.DayNumber - f0.DayNumber + 1 : 0;
        KpiValue Kpi(string key, string label, string icon, Func<DateOnly?, DateOnly?, decimal> value)
        {
            var now = value(from, to);
            decimal? before = days > 0 ? value(from!.Value.AddDays(-days), from.Value.AddDays(-1)) : null;
            return new KpiValue
            {
                Key = key, Label = label, Icon = icon, Value = now, Previous = before,
                ChangePct = before is { } b && b != 0 ? Math.Round((now - b) / Math.Abs(b) * 100, 1) : null,
            };
        }
        // At most 14 columns (the chart's limit): by day over two weeks, by week over three months, else by month.
        var step = days is > 0 and <= 14 ? "day" : days is > 0 and <= 98 ? "week" : "month";
        DateOnly Start(DateOnly d) => step == "day" ? d : step == "week" ? from!.Value.AddDays((d.DayNumber - from.Value.DayNumber) / 7 * 7) : new DateOnly(d.Year, d.Month, 1);
        var dated = sales.Concat(bills).Where(d => In(d.Date, from, to)).Select(d => d.Date).ToList();
        var buckets = new List<DateOnly>();
        if (dated.Count > 0)
            for (var b = Start(from ?? dated.Min()); b <= (to ?? dated.Max()); b = step == "day" ? b.AddDays(1) : step == "week" ? b.AddDays(7) : b.AddMonths(1))
                buckets.Add(b);
        string Label(DateOnly d) => d.ToString(step == "month" ? "MMM yy" : "dd", CultureInfo.InvariantCulture);
        decimal Bucket(List<Doc> ds, DateOnly b) => ds.Where(d => In(d.Date, from, to) && Start(d.Date) == b).Sum(d => d.Total);
        return new DashboardChartsResponse
        {
            Kpis =
            [
                Kpi("sales", "Sales", "trending-up", (f, t) => sales.Where(d => In(d.Date, f, t)).Sum(d => d.Total)),
                Kpi("purchases", "Purchases", "cart", (f, t) => bills.Where(d => In(d.Date, f, t)).Sum(d => d.Total)),
                Kpi("received", "Received", "wallet", (f, t) => pays.Where(p => p.Inward && In(p.Date, f, t)).Sum(p => p.Amount)),
                Kpi("paid", "Paid", "dollar", (f, t) => pays.Where(p => !p.Inward && In(p.Date, f, t)).Sum(p => p.Amount)),
            ],
            Charts =
            [
                new ChartDto
                {
                    Title = "Sales and purchases", Subtitle = "By " + step, Labels = buckets.Select(Label).ToList(),
                    Series =
                    [
                        new ChartSeriesDto { Name = "Sales", Values = buckets.Select(b => Bucket(sales, b)).ToList() },
                        new ChartSeriesDto { Name = "Purchases", Values = buckets.Select(b => Bucket(bills, b)).ToList() },
                    ],
                },
                new ChartDto
                {
                    Title = "Money due", Subtitle = "Open balances", Labels = ["To receive", "To pay"],
                    Series = [new ChartSeriesDto { Name = "Due", Values = [sales.Sum(d => Math.Max(0, d.Balance)), bills.Sum(d => Math.Max(0, d.Balance))] }],
                },
            ],
        };
    }

    // Insights data: the stored lines of each kind of sales and purchase document, with their first and last dates.
    public static BiDataStatus BiData(Func<string, List<JsonObject>> docs)
    {
        (string Kind, string Path)[] kinds =
        [
            ("SALE", "api/sales/invoices"), ("PURCHASE", "api/purchase/invoices"), ("SALE_CREDIT_NOTE", "api/sales/credit-notes"),
            ("SALE_DEBIT_NOTE", "api/sales/debit-notes"), ("PURCHASE_CREDIT_NOTE", "api/purchase/credit-notes"),
            ("PURCHASE_DEBIT_NOTE", "api/purchase/debit-notes"), ("SALES_ORDER", "api/sales/orders"),
            ("PURCHASE_ORDER", "api/purchase/orders"), ("QUOTATION", "api/quotation"),
        ];
        var rows = kinds.Select(k =>
        {
            var open = docs(k.Path).Where(d => Open(d) && LinesOf(d).Count > 0).ToList();
            var dates = open.Select(d => Day(d["documentDate"])).OfType<DateOnly>().ToList();
            return new BiDataKind("Business", k.Kind, "LIVE", open.Sum(d => LinesOf(d).Count),
                dates.Count > 0 ? dates.Min() : null, dates.Count > 0 ? dates.Max() : null);
        }).Where(k => k.Rows > 0).ToList();
        return new BiDataStatus
        {
            LiveRows = rows.Sum(k => k.Rows), FirstDate = rows.Min(k => k.FirstDate), LastDate = rows.Max(k => k.LastDate), Kinds = rows,
        };
    }

    static List<Doc> Read(Func<string, List<JsonObject>> docs, string path, bool sales, JsonObject? company)
    {
        var parties = docs(sales ? "api/customer" : "api/vendor");
        var products = docs("api/commercialmasters/products");
        var hsn = docs("api/taxmasters/hsn-sac");
        var states = docs("api/organization/states");
        var side = sales ? "customer" : "vendor";
        return docs(path).Where(d => Open(d) && Text(d, "postingStatus", "documentStatus") == "Posted" && Day(d["documentDate"]) is not null).Select(d =>
        {
            var intra = d["isIntraState"]?.GetValueKind() != JsonValueKind.False;
            var lines = LinesOf(d).Select(l =>
            {
                var product = products.FirstOrDefault(p => Id(p["id"]) == Id(l["productId"]));
                var code = hsn.FirstOrDefault(h => Id(h["id"]) == Id(l["hsnSacId"] ?? product?["hsnSacId"]));
                var qty = Amount(l["quantity"]);
                var taxable = l["taxableAmount"] is { } ta ? Amount(ta) : qty * Amount(l["rate"]) - Amount(l["discountAmount"]);
                var cess = Amount(l["cessAmount"]);
                var (c, s, i) = Split(Amount(l["cgstAmount"]), Amount(l["sgstAmount"]), Amount(l["igstAmount"]), Amount(l["totalTaxAmount"]) - cess, intra);
                return new Line(Id(l["productId"]), Text(product, "productName") ?? Text(l, "productName", "description") ?? "",
                    Text(l, "hsnCode") ?? Text(code, "hsnSacCode") ?? "", Text(code, "description"), Text(product, "uomName"), qty, Amount(l["rate"]), taxable,
                    l["taxPercentage"] is { } pct ? Amount(pct) : taxable == 0 ? 0 : Math.Round((c + s + i) / taxable * 100, 2),
                    c, s, i, cess, l["netAmount"] is { } net ? Amount(net) : taxable + c + s + i + cess);
            }).ToList();
            decimal Head(string name, Func<Line, decimal> sum) => d[name] is { } v ? Amount(v) : lines.Sum(sum);
            var total = Amount(d["grandTotal"]);
            var tax = Head("totalTaxAmount", l => l.Tax);
            var cess = Head("totalCess", l => l.Cess);
            var (c, s, i) = Split(Head("totalCgst", l => l.Cgst), Head("totalSgst", l => l.Sgst), Head("totalIgst", l => l.Igst), tax - cess, intra);
            var party = parties.FirstOrDefault(p => Id(p["id"]) == Id(d[side + "Id"]));
            var gstin = Text(d, "billingGstin", side + "Gstin") ?? Text(party, "gstin");
            return new Doc(
                Text(d, "documentType") ?? (Text(d, "source") == "POS" ? "POS Bill" : sales ? "Sales Invoice" : "Purchase Invoice"),
                Id(d["id"]), Text(d, "documentNo") ?? "", Day(d["documentDate"])!.Value, Day(d["dueDate"]), Id(d[side + "Id"]),
                Text(d, side + "Name", "partyName") ?? Text(party, "tradeName", "legalName") ?? (sales ? "Walk-in customer" : ""),
                gstin,
                // Where the document names no place of supply: the party's state, else the state of its GSTIN.
                Text(d, "placeOfSupply", "placeOfSupplyName") ?? Text(party, "stateName")
                ?? Text(states.FirstOrDefault(st => Text(st, "gstStateCode") is { } code && gstin?.StartsWith(code) == true), "stateName")
                ?? (intra ? Text(company, "stateName", "state") ?? "Same state" : "Other state"),
                intra, Flag(d, "isReverseCharge") || Flag(party ?? [], "reverseChargeApplicability"),
                d["taxableAmount"] is { } t ? Amount(t) : lines.Count > 0 ? lines.Sum(l => l.Taxable) : total - tax,
                c, s, i, cess, total, Amount(d["paidAmount"]), d["balanceAmount"] is { } b ? Amount(b) : total - Amount(d["paidAmount"]),
                Text(d, "documentStatus", "status") ?? "Draft", lines);
        }).OrderBy(d => d.Date).ThenBy(d => d.Id).ToList();
    }

    static List<Pay> Payments(Func<string, List<JsonObject>> docs)
    {
        var customers = docs("api/customer");
        var vendors = docs("api/vendor");
        var allocated = Allocated(docs("api/payments"));
        return docs("api/payments").Where(p => Open(p) && Day(p["documentDate"]) is not null).Select(p =>
        {
            var inward = Text(p, "paymentDirection") != "Outward";
            var id = Id(p["customerId"] ?? p["vendorId"]);
            var party = (Text(p, "partyType") == "Vendor" ? vendors : customers).FirstOrDefault(x => Id(x["id"]) == id);
            return new Pay(Id(p["id"]), Text(p, "documentNo") ?? "", Day(p["documentDate"])!.Value, inward, id,
                Text(p, "partyName", "customerName", "vendorName") ?? Text(party, "tradeName", "legalName") ?? "",
                Amount(p["amount"]), Text(p, "paymentType"), Text(p, "notes"));
        }).Concat(WithBill("api/sales/invoices", true)).Concat(WithBill("api/purchase/invoices", false)).OrderBy(p => p.Date).ToList();
        // What was paid with a bill itself (a POS bill paid at the counter), not by a stored payment, is paid on the bill's date.
        IEnumerable<Pay> WithBill(string path, bool sales) => Read(docs, path, sales, null)
            .Select(d => (d, Paid: d.Paid - allocated[d.Id].Sum())).Where(x => x.Paid > 0)
            .Select(x => new Pay(x.d.Id, x.d.No, x.d.Date, sales, x.d.PartyId, x.d.Party, x.Paid, "Paid with the bill", null));
    }

    // The amounts the given payments allocated to each invoice, by the invoice's id.
    static ILookup<int, decimal> Allocated(IEnumerable<JsonObject> payments) =>
        payments.SelectMany(p => p["invoiceAllocations"] as JsonArray ?? []).OfType<JsonObject>().ToLookup(a => Id(a["invoiceId"]), a => Amount(a["amount"]));

    // One page of the rows whose text holds the search, in the page envelope the app reads.
    static object Page<T>(IEnumerable<T> rows, IQueryCollection q, Func<T, string?> text)
    {
        var term = $"{q["search"]}".Trim();
        var all = rows.Where(r => term == "" || (text(r) ?? "").Contains(term, StringComparison.OrdinalIgnoreCase)).ToList();
        var page = Math.Max(1, Id(Num(q["page"])));
        var size = Id(Num(q["pageSize"])) is var n && n > 0 ? n : 20;
        var pages = (all.Count + size - 1) / size;
        return new
        {
            data = all.Skip((page - 1) * size).Take(size).ToList(), currentPage = page, pageSize = size,
            totalCount = all.Count, totalPages = pages, hasPrevious = page > 1, hasNext = page < pages,
        };
    }

    static (decimal C, decimal S, decimal I) Split(decimal c, decimal s, decimal i, decimal tax, bool intra) =>
        c + s + i != 0 || tax == 0 ? (c, s, i) : intra ? (Math.Round(tax / 2, 2), tax - Math.Round(tax / 2, 2), 0) : (0, 0, tax);

    static List<JsonObject> LinesOf(JsonObject d) => (d["lines"] as JsonArray ?? d["lineItems"] as JsonArray ?? []).OfType<JsonObject>().ToList();

    static bool Open(JsonObject d) => !new[] { "documentStatus", "status" }.Any(f => Text(d, f) is "Cancelled" or "Voided");

    static bool Flag(JsonObject d, string name) => d[name]?.GetValueKind() == JsonValueKind.True;

    internal static string? Text(JsonObject? d, params string[] names) =>
        names.Select(n => d?[n] is JsonValue v ? v.ToString() : null).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));

    static int Id(JsonNode? n) => (int)Amount(n);

    static JsonNode? Num(string? s) => decimal.TryParse(s, CultureInfo.InvariantCulture, out var v) ? JsonValue.Create(v) : null;

    static decimal Amount(JsonNode? n) =>
        decimal.TryParse(n?.ToJsonString().Trim('"'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0m;

    static DateOnly? Day(JsonNode? n) =>
        n is JsonValue v && v.ToJsonString().Trim('"') is { Length: >= 10 } s
        && DateOnly.TryParseExact(s[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    static DateOnly? Day(IQueryCollection q, params string[] names) =>
        names.Select(n => Day(JsonValue.Create($"{q[n]}"))).FirstOrDefault(d => d is not null);
}
