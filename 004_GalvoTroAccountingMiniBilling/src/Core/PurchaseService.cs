/*
 * Records purchases from vendors and keeps stock and cost prices in step with them. Calculate
 * turns a draft into totals through BillCalculator. CreateAsync validates the draft, numbers it
 * from a yearly series, saves the bill, then writes cost prices and stock movements that point
 * back to the saved bill's Id. CancelAsync later finds those same movements by that Id and
 * reverses them. Every instance method opens its own database context, and the two write methods
 * check the licence before touching it.
 */
using Microsoft.EntityFrameworkCore;
using GalvoTro.Accounting.Model.Billing;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>Recording a purchase from a vendor.</summary>
public sealed class PurchaseService
{
    private readonly MiniDatabase database;
    private readonly LicenceService licence;
    private readonly SettingsService settingsService;

    public PurchaseService(MiniDatabase database, LicenceService licence, SettingsService settingsService)
    {
        this.database = database;
        this.licence = licence;
        this.settingsService = settingsService;
    }

    /// <summary>
    /// Work out what a purchase costs. The engine does the arithmetic; this passes each
    /// purchase line to it with no discounts.
    /// </summary>
    public static BillResult Calculate(PurchaseDraft draft, ShopSettings settings) =>
        BillCalculator.Calculate(draft.Lines.Select(l =>
            new BillLineInput(l.Quantity, l.Rate, l.TaxPercent, 0m, 0m)).ToList(),
            0m, 0m,
            intraState: true,
            pricesIncludeTax: draft.RatesIncludeTax,
            chargesTax: true,
            roundOff: settings.RoundOff);

    /// <summary>
    /// Has this bill already been posted from this vendor? The vendor's bill number is
    /// compared without regard to case or surrounding spaces.
    /// </summary>
    public async Task<bool> VendorBillExistsAsync(int vendorId, string vendorInvoiceNo,
        CancellationToken ct = default)
    {
        await using var db = await database.OpenAsync(ct);
        // Only the entered number is trimmed and uppercased, so " ab-12 " becomes "AB-12" and
        // matches a posted bill stored as "ab-12". Only posted bills count, so a cancelled bill's
        // number can be entered again.
        var no = vendorInvoiceNo.Trim().ToUpper();
        return await db.PurchaseInvoices.AnyAsync(p =>
            p.VendorId == vendorId && p.DocumentStatus == nameof(BillStatus.Posted)
            && p.VendorInvoiceNo != null && p.VendorInvoiceNo.ToUpper() == no, ct);
    }

    /// <summary>
    /// Book a purchase. Posting it raises what the shop owes and - for a stock tracked
    /// product - puts its stock on the shelf.
    /// </summary>
    public async Task<int> CreateAsync(PurchaseDraft draft, CancellationToken ct = default)
    {
        // The licence is checked before settings are read or any database work starts.
        licence.EnsureCanWrite();
        var settings = await settingsService.GetAsync(ct);
        await using var db = await database.OpenAsync(ct);
        // The transaction covers both SaveChangesAsync calls, so the series number, purchase, cost
        // prices and stock rows commit together. If the method returns or throws before
        // CommitAsync, nothing is kept.
        await using var tx = await db.Database.BeginTransactionAsync(ct);

        // Sent again because the first attempt came back as a failure - the purchase is already
        // on the books, so the same one is returned rather than posting the goods a second time.
        var already = await db.PurchaseInvoices.AsNoTracking()
            .Where(p => p.ClientRequestId == draft.ClientRequestId)
            .Select(p => (int?)p.Id)
            .FirstOrDefaultAsync(ct);
        // A retried request gets the earlier Id back without any of the checks below being run
        // again.
        if (already is { } earlier) return earlier;

        // The pattern binds vendorId, which is used later for the purchase. A missing or deleted
        // vendor both give the same error.
        if (!(draft.VendorId is { } vendorId) ||
            !await db.Vendors.AnyAsync(v => v.Id == vendorId && !v.IsDeleted, ct))
            throw new ArgumentException("Choose the vendor.");
        if (draft.Lines.Count == 0) throw new ArgumentException("Add at least one item.");
        if (draft.Date > DateOnly.FromDateTime(DateTime.Today))
            throw new ArgumentException("The purchase date is in the future.");
        if (!OrderService.PaymentModes.Contains(draft.PaymentMode))
            throw new ArgumentException("Choose how it is paid.");

        var ids = draft.Lines.Select(l => l.ProductId).Distinct().ToList();
        var products = await db.Products.Where(p => ids.Contains(p.Id) && !p.IsDeleted)
            .ToDictionaryAsync(p => p.Id, ct);
        // Product ids are made distinct first, so one product repeated on several lines still
        // counts once. A smaller dictionary means some product is missing or deleted.
        if (products.Count != ids.Count) throw new InvalidOperationException("An item on this purchase has been removed.");

        // total.Lines is indexed in the same order as draft.Lines, and the line builder below
        // relies on that alignment through i.
        var total = Calculate(draft, settings);
        var year = OrderService.FinancialYear(draft.Date);
        var series = await db.NumberSeries.FirstOrDefaultAsync(
            s => s.Prefix == "PUR*" && s.FinancialYear == year, ct);
        // When a year has no series yet, a new one is added and tracked, so the increment and save
        // below persist it.
        if (series == null) db.NumberSeries.Add(series = new NumberSeries { Prefix = "PUR*", FinancialYear = year });
        // The new LastNumber is formatted to five digits, so 42 becomes "PUR/<year>/00042".
        series.LastNumber++;

        // With "Credit" the whole grand total stays owing. Any other accepted mode is booked as
        // paid in full.
        var purchase = new PurchaseInvoice
        {
            DocumentNo = $"PUR/{year}/{series.LastNumber:00000}",
            DocumentDate = draft.Date,
            VendorId = vendorId,
            VendorInvoiceNo = Codes.Clean(draft.VendorInvoiceNo),
            TaxableAmount = total.Taxable,
            TotalTaxAmount = total.Tax,
            RoundOff = total.RoundOff,
            GrandTotal = total.GrandTotal,
            PaidAmount = draft.PaymentMode == "Credit" ? 0m : total.GrandTotal,
            BalanceAmount = draft.PaymentMode == "Credit" ? total.GrandTotal : 0m,
            PaymentMode = draft.PaymentMode,
            ClientRequestId = draft.ClientRequestId,
            Lines = draft.Lines.Select((l, i) => new PurchaseInvoiceLine
            {
                SortOrder = i + 1,
                ProductId = l.ProductId,
                Description = products[l.ProductId].ProductName,
                Quantity = l.Quantity,
                Rate = l.Rate,
                TaxPercentage = l.TaxPercent,
                TaxableAmount = total.Lines[i].Taxable,
                TaxAmount = total.Lines[i].Tax,
                NetAmount = total.Lines[i].Net,
            }).ToList(),
        };
        db.PurchaseInvoices.Add(purchase);
        // This first save assigns purchase.Id, which the stock rows below need as their reference.
        await db.SaveChangesAsync(ct);

        // The most recent purchase sets the buying price of each product on it.
        foreach (var line in purchase.Lines.Where(l => l.Quantity > 0))
        {
            // Cost is the taxable amount per unit, rounded to four places, so 1000 over 3 units
            // gives 333.3333. Lines with zero quantity are skipped so there is no division by
            // zero. If a product appears on two lines, the later line's figure is the one kept.
            products[line.ProductId].CostPrice = Math.Round(line.TaxableAmount / line.Quantity, 4);
            products[line.ProductId].ModifiedOn = DateTime.UtcNow;
        }

        // Stock is moved only when the shop has stock turned on and the product is stock tracked.
        // Purchase quantities go in as positive amounts.
        if (settings.StockEnabled)
            db.StockTransactions.AddRange(purchase.Lines.Where(l => products[l.ProductId].StockTracked).Select(l =>
                new StockTransaction
                {
                    ProductId = l.ProductId,
                    TransactionType = nameof(StockTransactionType.Purchase),
                    TransactionDate = draft.Date,
                    ReferenceDocumentId = purchase.Id,
                    Quantity = l.Quantity,
                }));
        await db.SaveChangesAsync(ct);
        await tx.CommitAsync(ct);
        return purchase.Id;
    }

    public async Task CancelAsync(int id, string reason, CancellationToken ct = default)
    {
        licence.EnsureCanWrite();
        // A blank or whitespace-only reason is refused. The trimmed reason is stored in Remarks.
        if (string.IsNullOrWhiteSpace(reason)) throw new ArgumentException("Say why the purchase is cancelled.");
        await using var db = await database.OpenAsync(ct);
        var purchase = await db.PurchaseInvoices.FirstOrDefaultAsync(p => p.Id == id, ct)
            ?? throw new KeyNotFoundException("Purchase not found.");
        // Any status other than Cancelled can be cancelled here.
        if (purchase.DocumentStatus == nameof(BillStatus.Cancelled)) throw new InvalidOperationException("This purchase is already cancelled.");
        // A payment applied to this purchase has to be removed before it can be cancelled.
        if (await MoneyService.IsAllocatedAsync(db, nameof(MoveKind.Payment), id, ct))
            throw new InvalidOperationException("A payment is applied to this purchase. Remove that payment first.");
        purchase.DocumentStatus = nameof(BillStatus.Cancelled);
        purchase.CancelledOn = DateTime.UtcNow;
        purchase.ModifiedOn = DateTime.UtcNow;
        purchase.Remarks = reason.Trim();
        // Zeroing the balance removes the amount from what the shop owes.
        purchase.BalanceAmount = 0m;
        // The original purchase movements are left in place. Each one is offset by a new
        // PurchaseCancel row with the negated quantity, dated today, so a 5 becomes -5. If no
        // movements were recorded, nothing is added.
        var stock = await db.StockTransactions.AsNoTracking()
            .Where(s => s.ReferenceDocumentId == id && s.TransactionType == nameof(StockTransactionType.Purchase) && !s.IsDeleted)
            .ToListAsync(ct);
        db.StockTransactions.AddRange(stock.Select(s => new StockTransaction
        {
            ProductId = s.ProductId,
            TransactionType = nameof(StockTransactionType.PurchaseCancel),
            TransactionDate = DateOnly.FromDateTime(DateTime.Today),
            ReferenceDocumentId = id,
            Quantity = -s.Quantity,
        }));
        // A single save writes both the status change and the reversals, without an explicit
        // transaction.
        await db.SaveChangesAsync(ct);
    }

    public async Task<List<PurchaseListItem>> ListAsync(DateOnly from, DateOnly to, CancellationToken ct = default)
    {
        await using var db = await database.OpenAsync(ct);
        // Both ends of the date range are included. Newest Ids come first, and the result is
        // capped at 2000 rows. Vendor is loaded so its LegalName can be shown.
        var rows = await db.PurchaseInvoices.AsNoTracking().Include(p => p.Vendor)
            .Where(p => p.DocumentDate >= from && p.DocumentDate <= to)
            .OrderByDescending(p => p.Id).Take(2000).ToListAsync(ct);
        return rows.Select(p => new PurchaseListItem(p.Id, p.DocumentNo, p.DocumentDate, p.Vendor.LegalName, p.VendorInvoiceNo,
            p.GrandTotal, p.BalanceAmount, p.DocumentStatus == nameof(BillStatus.Cancelled))).ToList();
    }
}
