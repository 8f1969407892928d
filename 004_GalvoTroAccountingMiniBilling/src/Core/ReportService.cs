/*
 * Builds printable report tables for a shop's accounts from the database, looking each report up
 * by key in All and returning its definition, column headings, text rows and one totals row.
 * RunAsync opens a database context and branches on the key: money due comes from MoneyService,
 * stock from products plus recorded movements, the purchase register from posted purchase
 * invoices, and every other report from the posted sales bills in the inclusive date range and
 * their lines. Every cell is already text, formatted by the small M, Q and D helpers, so amounts
 * render the same whatever the machine's culture.
 */
using System.Globalization;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// <para>The tax-ready reports a small shop needs before the accountant arrives.</para>
/// <para>Every total adds up from the posted bills and purchase invoices.</para>
/// <list type="bullet">
/// <item><description>day-wise, bill-wise, item-wise, customer-wise and payment-mode sales</description></item>
/// <item><description>sales by gst rate</description></item>
/// <item><description>sales by hsn code</description></item>
/// <item><description>the purchase register</description></item>
/// <item><description>who owes and who is owed, oldest bill first</description></item>
/// <item><description>stock on hand and its value at cost</description></item>
/// </list>
/// </summary>
public sealed class ReportService
{
    /// <summary>
    /// Each entry is key, title, group, description and a flag; the flag is false for exactly the
    /// three reports whose branches in RunAsync ignore from and to. Keys must match the strings
    /// RunAsync tests, and any key not caught earlier falls to the gst-hsn branch.
    /// </summary>
    public static readonly ReportDef[] All =
    {
        new("daily", "Day-wise sale", "Sales", "Bills and sale for each day", true),
        new("bills", "Bill register", "Sales", "Every bill with its tax", true),
        new("items", "Item-wise sale", "Sales", "Quantity and value sold per item", true),
        new("customers", "Customer-wise sale", "Sales", "What each customer bought", true),
        new("modes", "Payment mode", "Sales", "Cash, UPI, card and credit", true),
        new("gst-rate", "GST by rate", "Tax", "Taxable value and tax per GST rate", true),
        new("gst-hsn", "GST by HSN", "Tax", "Quantity and tax per HSN code", true),
        new("purchases", "Purchase register", "Purchase", "Every purchase from vendors", true),
        new("stock", "Stock in hand", "Stock", "Quantity and value on hand now", false),
        new("receivable", "Money to receive", "Money", "Customers who owe, oldest first", false),
        new("payable", "Money to pay", "Money", "Vendors you owe", false),
    };

    private readonly MiniDatabase db;
    private readonly SettingsService settings;
    private readonly MoneyService money;

    public ReportService(MiniDatabase database, SettingsService settingsService, MoneyService money)
    {
        db = database;
        this.settings = settingsService;
        this.money = money;
    }

    /// <summary>
    /// Money is shown with exactly two decimals and a dot, so 1234.5 becomes "1234.50".
    /// </summary>
    private static string M(decimal v) => v.ToString("0.00", CultureInfo.InvariantCulture);
    /// <summary>
    /// Quantities keep up to three decimals and drop trailing zeros: 2.500 prints "2.5" and 3
    /// prints "3".
    /// </summary>
    private static string Q(decimal v) => v.ToString("0.###", CultureInfo.InvariantCulture);
    private static string D(DateOnly d) => d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);

    /// <summary>
    /// A leading '#' on a title is stripped and turned into the column's flag, so "#Bills" gives a
    /// column titled "Bills" with the flag set; in this file only numeric columns carry it.
    /// </summary>
    private static ReportColumn[] Cols(params string[] titles)
        => titles.Select(t => new ReportColumn(t.TrimStart('#'), t.StartsWith('#'))).ToArray();

    /// <summary>
    /// Returns a table whose rows and totals row hold one cell per column, in the order passed to
    /// Cols.
    /// </summary>
    public async Task<ReportTable> RunAsync(string key, DateOnly from, DateOnly to, CancellationToken ct = default)
    {
        // First throws when the key is not in All, so an unknown key fails here rather than
        // reaching the gst-hsn default.
        var def = All.First(r => r.Key == key);
        await using var ctx = await db.OpenAsync(ct);

        if (key == "receivable" || key == "payable")
        {
            // "Receipt" asks for what customers owe and "Payment" for what is owed to vendors.
            var parties = await money.DueAsync(key == "receivable" ? "Receipt" : "Payment", ct);
            // Sorting by the oldest unpaid bill puts the longest-waiting party first.
            var rows = parties.OrderBy(d => d.Oldest).ToList();
            return new(def, Cols("Name", "Mobile", "#Bills", "Oldest bill", "#Days", $"#Balance"),
                rows.Select(d => new[] { d.Name, d.Phone ?? "", d.Bills.ToString(), D(d.Oldest), d.AgeDays.ToString(), M(d.Balance) }).ToList(),
                new[] { "Total", "", rows.Sum(d => d.Bills).ToString(), "", "", M(rows.Sum(d => d.Balance)) });
        }

        if (key == "stock")
        {
            var s = await settings.GetAsync(ct);
            var products = await ctx.Products.AsNoTracking().Where(p => !p.IsDeleted && p.StockTracked).OrderBy(p => p.ProductName).ToListAsync(ct);
            // When stock keeping is switched off, movements are treated as empty and each item's
            // stock is just its opening stock.
            var moved = s.StockEnabled
                ? await ProductService.StockAsync(ctx, products.Select(p => p.Id).ToList(), ct)
                : new Dictionary<int, decimal>();
            // A product with no recorded movement gets zero from GetValueOrDefault, so opening
            // stock 10 with no movement shows 10.
            var list = products.Select(p => (Product: p, Stock: p.OpeningStock + moved.GetValueOrDefault(p.Id))).ToList();
            // Negative stock is shown as it is but valued at zero, and a missing cost price counts
            // as zero: stock -2 at cost 10 gives value 0.00, and the total adds those same clipped
            // values.
            return new(def, Cols("Code", "Item", "#Stock", $"#Cost rate", $"#Value"),
                list.Select(r => new[] { r.Product.ProductCode, r.Product.ProductName, Q(r.Stock), M(r.Product.CostPrice ?? 0), M(Math.Max(0, r.Stock) * (r.Product.CostPrice ?? 0)) }).ToList(),
                new[] { "", "Total", "", "", M(list.Sum(r => Math.Max(0, r.Stock) * (r.Product.CostPrice ?? 0))) });
        }

        if (key == "purchases")
        {
            // Sorting by date and then Id happens in memory after the query, so invoices sharing a
            // date keep a fixed order.
            var invoices = (await ctx.PurchaseInvoices.AsNoTracking().Include(p => p.Vendor)
                .Where(p => p.DocumentStatus == "Posted" && p.DocumentDate >= from && p.DocumentDate <= to)
                .ToListAsync(ct)).OrderBy(p => p.DocumentDate).ThenBy(p => p.Id).ToList();
            return new(def, Cols("Date", "Number", "Vendor", "Vendor bill", "#Taxable", "#Tax", "#Total", "#Balance"),
                invoices.Select(p => new[] { D(p.DocumentDate), p.DocumentNo, p.Vendor.LegalName, p.VendorInvoiceNo ?? "",
                    M(p.TaxableAmount), M(p.TotalTaxAmount), M(p.GrandTotal), M(p.BalanceAmount) }).ToList(),
                new[] { "Total", "", "", "", M(invoices.Sum(p => p.TaxableAmount)), M(invoices.Sum(p => p.TotalTaxAmount)), M(invoices.Sum(p => p.GrandTotal)), M(invoices.Sum(p => p.BalanceAmount)) });
        }

        // Everything below is about what was sold in the period.
        var bills = (await ctx.SalesInvoices.AsNoTracking().Include(i => i.Customer).Include(i => i.Lines)
            .Where(i => i.DocumentStatus == "Posted" && i.DocumentDate >= from && i.DocumentDate <= to)
            .ToListAsync(ct)).OrderBy(i => i.DocumentDate).ThenBy(i => i.Id).ToList();
        // All lines of the chosen bills, in bill order, feed the item and GST reports.
        var lines = bills.SelectMany(b => b.Lines).ToList();

        switch (key)
        {
            // GroupBy keeps the order in which keys first appear, and bills are sorted by date, so
            // days come out oldest first; days without a bill get no row.
            case "daily":
                return new(def, Cols("Date", "#Bills", "#Taxable", "#Tax", $"#Sale"),
                    bills.GroupBy(b => b.DocumentDate).Select(g => new[]
                    {
                        D(g.Key), g.Count().ToString(), M(g.Sum(b => b.TaxableAmount)),
                        M(g.Sum(b => b.TotalTaxAmount)), M(g.Sum(b => b.GrandTotal))
                    }).ToList(),
                    new[] { "Total", bills.Count.ToString(), M(bills.Sum(b => b.TaxableAmount)),
                        M(bills.Sum(b => b.TotalTaxAmount)), M(bills.Sum(b => b.GrandTotal)) });

            // A guest name on the bill takes the place of the customer's legal name, while the
            // GSTIN always comes from the customer record.
            case "bills":
                return new(def, Cols("Date", "Bill", "Customer", "GSTIN", "Paid by", "#Taxable", "#CGST", "#SGST", "#IGST", "#Total"),
                    bills.Select(b => new[] { D(b.DocumentDate), b.DocumentNo, b.GuestName ?? b.Customer.LegalName, b.Customer.Gstin ?? "",
                        b.PaymentMode, M(b.TaxableAmount), M(b.TotalCgst), M(b.TotalSgst), M(b.TotalIgst), M(b.GrandTotal) }).ToList(),
                    new[] { "Total", "", "", "", "", M(bills.Sum(b => b.TaxableAmount)), M(bills.Sum(b => b.TotalCgst)),
                        M(bills.Sum(b => b.TotalSgst)), M(bills.Sum(b => b.TotalIgst)), M(bills.Sum(b => b.GrandTotal)) });

            // Items are ranked by net value sold, highest first; the name comes from the last line
            // in the group, which falls on the latest bill for that item. The Bills column counts
            // distinct bills, which is why its total cell stays blank: one bill can hold several
            // items.
            case "items":
                return new(def, Cols("Item", "#Quantity", "#Bills", "#Taxable", "#Value"),
                    lines.GroupBy(l => l.ProductId).OrderByDescending(g => g.Sum(l => l.NetAmount)).Select(g => new[]
                    {
                        g.Last().Description, Q(g.Sum(l => l.Quantity)), g.Select(l => l.SalesInvoiceId).Distinct().Count().ToString(),
                        M(g.Sum(l => l.TaxableAmount)), M(g.Sum(l => l.NetAmount))
                    }).ToList(),
                    new[] { "Total", Q(lines.Sum(l => l.Quantity)), "", M(lines.Sum(l => l.TaxableAmount)), M(lines.Sum(l => l.NetAmount)) });

            // Grouping is by customer id, so guest bills under one customer land in one row under
            // that customer's legal name.
            case "customers":
                return new(def, Cols("Customer", "#Bills", "#Sale", "#Still due"),
                    bills.GroupBy(b => b.CustomerId).OrderByDescending(g => g.Sum(b => b.GrandTotal)).Select(g => new[]
                    {
                        g.First().Customer.LegalName, g.Count().ToString(), M(g.Sum(b => b.GrandTotal)), M(g.Sum(b => b.BalanceAmount))
                    }).ToList(),
                    new[] { "Total", bills.Count.ToString(), M(bills.Sum(b => b.GrandTotal)), M(bills.Sum(b => b.BalanceAmount)) });

            // Modes are grouped by their exact text, so differently written values make separate
            // rows.
            case "modes":
                return new(def, Cols("Paid by", "#Bills", "#Amount"),
                    bills.GroupBy(b => b.PaymentMode).OrderByDescending(g => g.Sum(b => b.GrandTotal)).Select(g => new[]
                    {
                        g.Key, g.Count().ToString(), M(g.Sum(b => b.GrandTotal))
                    }).ToList(),
                    new[] { "Total", bills.Count.ToString(), M(bills.Sum(b => b.GrandTotal)) });

            // Rates run lowest first, and total tax is CGST plus SGST plus IGST for each line.
            case "gst-rate":
                return new(def, Cols("#GST %", "#Taxable", "#CGST", "#SGST", "#IGST", "#Total tax"),
                    lines.GroupBy(l => l.TaxPercentage).OrderBy(g => g.Key).Select(g => new[]
                    {
                        Q(g.Key), M(g.Sum(l => l.TaxableAmount)), M(g.Sum(l => l.CgstAmount)), M(g.Sum(l => l.SgstAmount)),
                        M(g.Sum(l => l.IgstAmount)), M(g.Sum(l => l.CgstAmount + l.SgstAmount + l.IgstAmount))
                    }).ToList(),
                    new[] { "Total", M(lines.Sum(l => l.TaxableAmount)), M(lines.Sum(l => l.CgstAmount)), M(lines.Sum(l => l.SgstAmount)),
                        M(lines.Sum(l => l.IgstAmount)), M(lines.Sum(l => l.CgstAmount + l.SgstAmount + l.IgstAmount)) });

            // Lines without an HSN code are grouped under "(none)"; because the key pairs HSN with
            // rate, one HSN sold at two rates gives two rows, which OrderBy leaves in the order
            // they first appear.
            default:  // gst-hsn
                return new(def, Cols("HSN", "#GST %", "#Quantity", "#Taxable", "#Tax"),
                    lines.GroupBy(l => new { Hsn = l.HsnCode ?? "(none)", l.TaxPercentage }).OrderBy(g => g.Key.Hsn).Select(g => new[]
                    {
                        g.Key.Hsn, Q(g.Key.TaxPercentage), Q(g.Sum(l => l.Quantity)), M(g.Sum(l => l.TaxableAmount)),
                        M(g.Sum(l => l.CgstAmount + l.SgstAmount + l.IgstAmount))
                    }).ToList(),
                    new[] { "Total", "", Q(lines.Sum(l => l.Quantity)), M(lines.Sum(l => l.TaxableAmount)),
                        M(lines.Sum(l => l.CgstAmount + l.SgstAmount + l.IgstAmount)) });
        }
    }
}
