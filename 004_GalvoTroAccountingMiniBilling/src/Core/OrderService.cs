/*
 * Handles point-of-sale bills from draft to receipt. Totals always come from BillCalculator
 * through Calculate, so the preview and the saved bill use the same figures. CreateAsync validates
 * the draft, numbers the bill and stores the bill with its stock rows in one transaction.
 * CancelAsync voids a bill and writes back its stock, ListAsync and GetBillAsync read bills back,
 * and MarkPrintedAsync raises the print count that GetBillAsync turns into "Duplicate". Each
 * method opens its own context from MiniDatabase and shares no state between calls.
 */
using GalvoTro.Accounting.Model;
using GalvoTro.Accounting.Model.Billing;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>Creates a bill and turns it into the one receipt the whole POS shows.</summary>
public sealed class OrderService(MiniDatabase database, LicenceService licence, SettingsService settingsService)
{
    private readonly MiniDatabase _database = database;
    private readonly LicenceService _licence = licence;
    private readonly SettingsService _settings = settingsService;

    /// <summary>
    /// CreateAsync rejects any other mode. The match is exact and case-sensitive, and "Credit" is
    /// the only mode that leaves money owing.
    /// </summary>
    public static readonly string[] PaymentModes = ["Cash", "UPI", "Credit"];

    /// <summary>Indian financial year. April–March.</summary>
    public static string FinancialYear(DateOnly date)
    {
        // Months from January to March belong to the year that began the previous April. For
        // example, 15 March 2025 gives a start year of 2024, while 1 April 2025 gives 2025.
        int startYear = date.Month >= 4 ? date.Year : date.Year - 1;
        // Both years are reduced to two digits, so a start year of 2024 gives "24-25" and 2099
        // gives "99-00".
        return $"{startYear % 100:00}-{(startYear + 1) % 100:00}";
    }

    /// <summary>Same state, or a state not known, means CGST and SGST instead of IGST.</summary>
    public static bool IsIntraState(int? shopState, int? customerState) =>
        shopState == null || customerState == null || shopState == customerState;

    /// <summary>
    /// Draft lines keep their order, so total.Lines[i] lines up with draft.Lines[i], which
    /// CreateAsync relies on when it builds invoice lines. When discounts are switched off, both
    /// line and bill discounts become 0, whatever the draft holds.
    /// </summary>
    public static BillResult Calculate(OrderDraft draft, Company company, ShopSettings settings)
    {
        var lines = draft.Lines.Select(l => new BillLineInput(
            l.Quantity, l.Rate, l.TaxPercent,
            settings.DiscountEnabled ? l.DiscountPercent : 0,
            0)).ToList();
        return BillCalculator.Calculate(
            lines,
            0,
            settings.DiscountEnabled ? draft.BillDiscountAmount : 0,
            IsIntraState(company.StateId, draft.CustomerStateId),
            settings.PricesIncludeTax,
            PosBillTypes.ChargesTax(company.BillType),
            settings.RoundOff);
    }

    /// <summary>
    /// Validates the draft, checks stock, takes the next number and saves the bill, its stock rows
    /// and the removal of the stored draft, then returns the new bill id. The now parameter fixes
    /// the billing time, and the local clock is used when it is null.
    /// </summary>
    public async Task<int> CreateAsync(OrderDraft draft, DateTime? now = null, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        var billedAt = now ?? DateTime.Now;
        var date = DateOnly.FromDateTime(billedAt);
        var settings = await _settings.GetAsync(ct);
        await using var db = await _database.OpenAsync(ct);
        // Everything up to CommitAsync runs inside this transaction. Any exception that follows,
        // including a full number series, disposes it uncommitted, so the series increment and the
        // first save are rolled back.
        await using var transaction = await db.Database.BeginTransactionAsync(ct);

        // The cashier may retry the same save because the connection blinked.
        int? already = await db.SalesInvoices.AsNoTracking()
            .Where(i => i.ClientRequestId == draft.ClientRequestId)
            .Select(i => (int?)i.Id).FirstOrDefaultAsync(ct);
        // This lookup runs before any validation. A repeated request id therefore returns the
        // earlier bill even if the same draft would now fail a check.
        if (already != null) return already.Value;

        if (draft.Lines.Count == 0) throw new ArgumentException("Add at least one item.");
        if (!PaymentModes.Contains(draft.PaymentMode)) throw new ArgumentException("Choose how the bill is paid.");

        // The first company row is taken without any ordering.
        Company company = await db.Companies.AsNoTracking().FirstOrDefaultAsync(ct)
            ?? throw new InvalidOperationException("Finish the shop setup first.");
        // An explicit customer must exist and not be deleted. With no customer, the walk-in row
        // coded "CASH" is used, and FirstAsync throws if that row is absent.
        Customer customer = draft.CustomerId is { } id
            ? await db.Customers.FirstOrDefaultAsync(c => c.Id == id && !c.IsDeleted, ct)
              ?? throw new KeyNotFoundException("Customer not found.")
            : await db.Customers.FirstAsync(c => c.CustomerCode == "CASH", ct);
        if (draft.PaymentMode == "Credit" && customer.CustomerCode == "CASH")
            throw new InvalidOperationException("Credit needs a customer. Choose or add one.");
        // Overwrites the caller's draft with the saved customer's state, so Calculate below works
        // out CGST/SGST or IGST from the stored customer and not from the state the client sent.
        draft.CustomerStateId = customer.StateId;
        bool intra = IsIntraState(company.StateId, customer.StateId);
        if (!intra && company.BillType == "Composition")
            throw new InvalidOperationException("A composition dealer cannot sell to another state.");

        // Ids are made distinct first, so two lines for one product still count once when compared
        // with the loaded products.
        List<int> ids = draft.Lines.Select(l => l.ProductId).Distinct().ToList();
        Dictionary<int, Product> products = await db.Products
            .Where(p => ids.Contains(p.Id) && !p.IsDeleted)
            .ToDictionaryAsync(p => p.Id, ct);
        // A smaller count means at least one product id is missing or soft-deleted.
        if (products.Count != ids.Count)
            throw new InvalidOperationException("An item on this order has been removed. Delete its line and try again.");

        // A day going back would file a bill into a month already reported.
        DateOnly? last = await db.SalesInvoices.AsNoTracking().OrderByDescending(i => i.DocumentDate)
            .Select(i => (DateOnly?)i.DocumentDate).FirstOrDefaultAsync(ct);
        // A bill on the same day as the latest one is allowed. Only an earlier date is refused.
        if (last is { } l && date < l)
            throw new InvalidOperationException($"The computer's date ({date:dd-MM-yyyy}) is before the last bill ({l:dd-MM-yyyy}). Correct the date.");

        BillResult total = Calculate(draft, company, settings);

        // This check runs only when stock is tracked and negative stock is not allowed. Lines for
        // the same product are added together before the comparison. For example, lines of 3 and 4
        // against an opening stock of 5 with -1 in movements give 7 > 4, and the sale is refused.
        if (settings.StockEnabled && !settings.AllowNegativeStock)
        {
            var stock = await ProductService.StockAsync(db, ids, ct);
            foreach (var line in draft.Lines.GroupBy(l => l.ProductId))
            {
                Product p = products[line.Key];
                if (!p.StockTracked) continue;
                // A product with no movement rows counts as 0 beyond its opening stock.
                decimal onHand = p.OpeningStock + stock.GetValueOrDefault(p.Id);
                if (line.Sum(l => l.Quantity) > onHand)
                    throw new InvalidOperationException($"'{p.ProductName}': only {onHand:0.###} in stock.");
            }
        }

        string year = FinancialYear(date);
        // Each prefix has its own series per financial year, so numbering starts over when the
        // year changes or the prefix is edited.
        NumberSeries? series = await db.NumberSeries.FirstOrDefaultAsync(
            s => s.Prefix == settings.NumberPrefix && s.FinancialYear == year, ct);
        if (series == null)
        {
            series = new NumberSeries { Prefix = settings.NumberPrefix, FinancialYear = year };
            db.NumberSeries.Add(series);
        }
        series.LastNumber++;
        // The check runs after the increment, and the exception rolls back the transaction, so the
        // number is not used up.
        if (series.LastNumber > 99_999)
            throw new InvalidOperationException("This bill series is full. Change the prefix in Settings.");

        bool credit = draft.PaymentMode == "Credit";
        // DocumentNo joins prefix, year and a five-digit number. For example, prefix "INV", year
        // "24-25" and number 7 give "INV/24-25/00007".
        var invoice = new SalesInvoice
        {
            DocumentNo = $"{series.Prefix}/{year}/{series.LastNumber:00000}",
            DocumentDate = date,
            BilledAt = billedAt,
            DocumentType = company.BillType,
            CustomerId = customer.Id,
            GuestName = Codes.Clean(draft.GuestName),
            GuestPhone = Codes.Clean(draft.GuestPhone),
            IsIntraState = intra,
            PricesIncludeTax = settings.PricesIncludeTax,
            SubTotal = total.SubTotal,
            DiscountAmount = total.Discount,
            TaxableAmount = total.Taxable,
            TotalCgst = total.Cgst,
            TotalSgst = total.Sgst,
            TotalIgst = total.Igst,
            TotalTaxAmount = total.Tax,
            RoundOff = total.RoundOff,
            GrandTotal = total.GrandTotal,
            PaidAmount = credit ? 0 : total.GrandTotal,
            BalanceAmount = credit ? total.GrandTotal : 0,
            PaymentMode = draft.PaymentMode,
            ClientRequestId = draft.ClientRequestId,
            Lines = draft.Lines.Select((l, i) =>
            {
                Product p = products[l.ProductId];
                // The index matches because Calculate kept the draft's line order.
                BillLineResult r = total.Lines[i];
                return new SalesInvoiceLine
                {
                    SortOrder = i + 1,
                    ProductId = p.Id,
                    Description = p.ProductName,
                    Unit = p.Unit,
                    HsnCode = p.HsnCode,
                    Quantity = l.Quantity,
                    Rate = l.Rate,
                    GrossAmount = r.Gross,
                    DiscountAmount = r.Discount,
                    TaxableAmount = r.Taxable,
                    TaxPercentage = r.TaxPercent,
                    CgstAmount = r.Cgst,
                    SgstAmount = r.Sgst,
                    IgstAmount = r.Igst,
                    NetAmount = r.Net,
                };
            }).ToList(),
        };
        db.SalesInvoices.Add(invoice);
        // This first save gives the invoice its Id, which the stock rows below reference. It stays
        // uncommitted until CommitAsync.
        await db.SaveChangesAsync(ct);   // id for the stock rows

        // Sale rows are written whenever stock is enabled, even when negative stock is allowed.
        // Each tracked line gets one row with a negative quantity.
        if (settings.StockEnabled)
            db.StockTransactions.AddRange(invoice.Lines.Where(l => products[l.ProductId].StockTracked)
                .Select(l => new StockTransaction
                {
                    ProductId = l.ProductId,
                    TransactionType = "Sale",
                    TransactionDate = date,
                    ReferenceDocumentId = invoice.Id,
                    Quantity = -l.Quantity,
                }));

        // The stored row keyed "draft" is removed in the same save as the stock rows.
        var draftRow = await db.AppValues.FindAsync(["draft"], ct);
        if (draftRow != null) db.AppValues.Remove(draftRow);

        await db.SaveChangesAsync(ct);
        await transaction.CommitAsync(ct);
        return invoice.Id;
    }

    /// <summary>
    /// Void. Keeps the row — a missing number on the printed book is a question nothing answers, so
    /// the number stays and the money becomes zero. Money already received against it blocks this.
    /// </summary>
    public async Task CancelAsync(int id, string reason, CancellationToken ct = default)
    {
        // There is no explicit transaction here. The status change and the reversal rows go out in
        // the single SaveChangesAsync at the end.
        _licence.EnsureCanWrite();
        if (string.IsNullOrWhiteSpace(reason))
            throw new ArgumentException("Say why the bill is cancelled.");

        await using var db = await _database.OpenAsync(ct);
        SalesInvoice invoice = await db.SalesInvoices.FirstOrDefaultAsync(i => i.Id == id, ct)
            ?? throw new KeyNotFoundException("Bill not found.");
        // This guard keeps a second cancel from reversing the stock again.
        if (invoice.DocumentStatus == "Cancelled") throw new InvalidOperationException("This bill is already cancelled.");
        if (await MoneyService.IsAllocatedAsync(db, "Receipt", id, ct))
            throw new InvalidOperationException("Money received is applied to this bill. Remove that receipt first.");

        invoice.DocumentStatus = "Cancelled";
        invoice.CancelledOn = DateTime.UtcNow;
        invoice.ModifiedOn = DateTime.UtcNow;
        invoice.Remarks = reason.Trim();
        // Only the balance is cleared. Totals and PaidAmount stay on the row as they were.
        invoice.BalanceAmount = 0;

        // Reads the bill's non-deleted Sale rows and adds one "SaleCancel" row with the opposite
        // sign for each, dated today by the local clock. For example, a sale row of -3 gets +3. No
        // rows are added when the bill had no stock rows.
        var stock = await db.StockTransactions.AsNoTracking()
            .Where(s => s.ReferenceDocumentId == id && s.TransactionType == "Sale" && !s.IsDeleted)
            .ToListAsync(ct);
        db.StockTransactions.AddRange(stock.Select(s => new StockTransaction
        {
            ProductId = s.ProductId,
            TransactionType = "SaleCancel",
            TransactionDate = DateOnly.FromDateTime(DateTime.Now),
            ReferenceDocumentId = id,
            Quantity = -s.Quantity,
        }));
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Both dates are inclusive. Results are the newest 2000 by Id, and name and phone fall back
    /// from the guest fields to the customer.
    /// </summary>
    public async Task<List<OrderListItem>> ListAsync(DateOnly from, DateOnly to, string? search = null, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        var q = db.SalesInvoices.AsNoTracking().Include(i => i.Customer)
            .Where(i => i.DocumentDate >= from && i.DocumentDate <= to);
        if (Codes.Clean(search) is { } s)
        {
            // Removes % and _ so that typed text cannot act as wildcards. For example, "A_1%"
            // becomes the pattern "%A1%".
            string like = "%" + s.Replace("%", "").Replace("_", "") + "%";
            q = q.Where(i => EF.Functions.Like(i.DocumentNo, like)
                || EF.Functions.Like(i.Customer.LegalName, like)
                || (i.GuestName != null && EF.Functions.Like(i.GuestName, like))
                || (i.GuestPhone != null && EF.Functions.Like(i.GuestPhone, like)));
        }
        var rows = await q.OrderByDescending(i => i.Id).Take(2000).ToListAsync(ct);
        return rows.Select(i => new OrderListItem(i.Id, i.DocumentNo, i.BilledAt,
            i.GuestName ?? i.Customer.LegalName, i.GuestPhone ?? i.Customer.Phone,
            i.PaymentMode, i.GrandTotal, i.BalanceAmount, i.DocumentStatus == "Cancelled")).ToList();
    }

    public async Task<PosBillResponse?> GetBillAsync(int id, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        SalesInvoice invoice = await db.SalesInvoices.AsNoTracking()
            .Include(i => i.Customer).Include(i => i.Lines)
            .FirstOrDefaultAsync(i => i.Id == id, ct) ?? throw new KeyNotFoundException("Bill not found.");
        Company company = await db.Companies.AsNoTracking().FirstAsync(ct);
        // Customer GSTIN and address are left off for the walk-in customer. IsWalkIn is also false
        // when a guest name or phone was entered.
        bool walkIn = invoice.Customer.CustomerCode == "CASH";
        string? upi = await db.AppValues.AsNoTracking().Where(v => v.Key == "upi").Select(v => v.Value).FirstOrDefaultAsync(ct);
        var upiSettings = upi == null ? null : System.Text.Json.JsonSerializer.Deserialize<UpiSettings>(upi);

        // Status is "Voided" for a cancelled bill, "Duplicate" once PrintCount is above zero, and
        // "Completed" otherwise.
        return new PosBillResponse
        {
            SalesInvoiceId = invoice.Id,
            BillNo = invoice.DocumentNo,
            BillDate = invoice.BilledAt,
            BillType = invoice.DocumentType,
            Status = invoice.DocumentStatus == "Cancelled" ? "Voided"
                   : invoice.PrintCount > 0 ? "Duplicate" : "Completed",

            CompanyName = company.CompanyName,
            CompanyPhone = company.Phone,
            CompanyGstin = company.Gstin,
            CompanyState = GstStates.All.Where(s => s.Item1 == company.StateId).Select(s => $"{s.Item2}, Code : {s.Item1:00}").FirstOrDefault(),
            CompanyAddress = string.Join(", ", new[] { company.AddressLine1, company.City, company.PinCode }.Where(s => !string.IsNullOrWhiteSpace(s))),

            CustomerId = invoice.CustomerId,
            CustomerName = invoice.GuestName ?? invoice.Customer.LegalName,
            CustomerPhone = invoice.GuestPhone ?? invoice.Customer.Phone,
            CustomerGstin = walkIn ? null : invoice.Customer.Gstin,
            CustomerAddress = walkIn ? null : invoice.Customer.Address,
            IsWalkIn = walkIn && invoice.GuestName == null && invoice.GuestPhone == null,

            Lines = invoice.Lines.OrderBy(l => l.SortOrder).Select(l => new PosReceiptLine
            {
                LineNo = l.SortOrder,
                ProductId = l.ProductId,
                Name = l.Description,
                Hsn = l.HsnCode,
                Unit = l.Unit,
                Quantity = l.Quantity,
                Rate = l.Quantity == 0 ? 0 : Math.Round((l.TaxableAmount + l.DiscountAmount) / l.Quantity, 2),
                Discount = l.DiscountAmount,
                Taxable = l.TaxableAmount,
                TaxPercent = l.TaxPercentage,
                Tax = l.CgstAmount + l.SgstAmount + l.IgstAmount,
                Net = l.NetAmount,
            }).ToList(),

            SubTotal = invoice.SubTotal,
            Discount = invoice.DiscountAmount,
            Taxable = invoice.TaxableAmount,
            Cgst = invoice.TotalCgst,
            Sgst = invoice.TotalSgst,
            Igst = invoice.TotalIgst,
            TotalTax = invoice.TotalTaxAmount,
            RoundOff = invoice.RoundOff,
            GrandTotal = invoice.GrandTotal,

            PaidAmount = invoice.PaidAmount,
            CreditAmount = invoice.BalanceAmount,
            Payments = invoice.PaymentMode == "Credit" ? Array.Empty<PosReceiptPayment>()
                : [new PosReceiptPayment { Mode = invoice.PaymentMode, Amount = invoice.PaidAmount }],

            VoidReason = invoice.Remarks,
            UpiId = upiSettings?.PrintOnDueBills == true && invoice.BalanceAmount > 0 ? upiSettings.UpiId : null,
            UpiName = upiSettings?.PayeeName,
        };
    }

    /// <summary>Counts a print; a bill printed before comes out as a duplicate.</summary>
    public async Task MarkPrintedAsync(int id, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        // A single SQL update raises the count in the database without loading the row. An unknown
        // id updates nothing and raises no error.
        await db.SalesInvoices.Where(i => i.Id == id)
            .ExecuteUpdateAsync(s => s.SetProperty(i => i.PrintCount, i => i.PrintCount + 1), ct);
    }
}
