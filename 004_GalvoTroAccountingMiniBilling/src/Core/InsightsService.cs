/*
 * Builds a read-only sales dashboard, a frequent-items list and a customer's last rate from posted
 * invoices. DashboardAsync loads recent posted sales bills with their lines in one query, then
 * computes daily totals, top items, reorder hints and suggestions from that list in memory. Stock
 * figures and dues come from ProductService and MoneyService. Each public method opens its own
 * database context and disposes it on return.
 */
using GalvoTro.Accounting.Model;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Read-only insights over one file: a daily snapshot, the running items, reorder
/// hints where stock tracking is on, and a few suggestions. Purely derived.
/// </summary>
public sealed class InsightsService(MiniDatabase database, SettingsService settingsService, MoneyService money)
{
    /// <summary>
    /// The single look-back length in days: the dashboard's item window, the cap on the reorder
    /// span, the age past which receivables count as overdue, and the frequent-items lookback.
    /// </summary>
    private const int Window = 30;

    // One read pass pulls the recent posted bills (header + lines) once, and the dashboard
    // slices them in memory - SQLite's provider cannot sum or order decimal in SQL, so the
    // working set is small by design.
    public async Task<Dashboard> DashboardAsync(CancellationToken ct = default)
    {
        var settings = await settingsService.GetAsync(ct);
        await using var db = await database.OpenAsync(ct);

        var today = DateOnly.FromDateTime(DateTime.Today);
        var monthStart = new DateOnly(today.Year, today.Month, 1);
        var from = today.AddDays(-Window + 1);
        // Loading from the earlier of month start and window start lets one query serve both
        // month-to-date totals and the 30-day window; on the 5th the window start is earlier, on
        // the 31st the 1st is.
        var first = monthStart < from ? monthStart : from;

        var bills = await db.SalesInvoices.AsNoTracking().Include(i => i.Lines)
            .Where(i => i.DocumentStatus == DocumentStatus.Posted && i.DocumentDate >= first && i.DocumentDate <= today)
            .ToListAsync(ct);

        var buys = await db.PurchaseInvoices.AsNoTracking()
            .Where(p => p.DocumentStatus == DocumentStatus.Posted && p.DocumentDate >= monthStart).ToListAsync(ct);

        // Receipt dues feed the receivable total and the overdue check, Payment dues the payable
        // total.
        var dueIn = await money.DueAsync(VoucherType.Receipt, ct);
        var dueOut = await money.DueAsync(VoucherType.Payment, ct);

        // Fourteen days, oldest first: i = 0 gives today minus 13 and i = 13 gives today, all
        // inside the loaded window, so days with no bills show zero.
        var days = Enumerable.Range(0, 14)
            .Select(i =>
            {
                var d = today.AddDays(i - 13);
                return new DaySale(d, bills.Where(b => b.DocumentDate == d).Sum(b => b.GrandTotal),
                    bills.Count(b => b.DocumentDate == d));
            }).ToList();

        // Keeps only the 30-day window, dropping earlier month-to-date bills that the month total
        // still needs.
        var inWindow = bills.Where(b => b.DocumentDate >= from).SelectMany(b => b.Lines).ToList();

        // The busiest items of the last 30 days, not just this week.
        var top = inWindow.GroupBy(l => l.ProductId)
            .Select(g => new TopItem(g.Key, g.Last().Description, g.Sum(l => l.Quantity), g.Sum(l => l.NetAmount)))
            .OrderByDescending(t => t.Value).Take(6).ToList();

        var reorder = new List<ReorderHint>();
        if (settings.StockEnabled && inWindow.Count > 0)
        {
            // Reorder speed is judged over the period the data actually covers - never
            // past the first bill - then cut to the few worth acting on, so the list and
            // its query stay small.
            var first2 = await db.SalesInvoices.AsNoTracking().OrderBy(i => i.DocumentDate)
                .Select(i => (DateOnly?)i.DocumentDate).FirstOrDefaultAsync(ct);
            // An earliest bill 10 days ago gives a span of 11; one 100 days ago is clamped to 30;
            // the lower bound of 1 keeps the divisor positive.
            var span = Math.Clamp(today.DayNumber - (first2 ?? today).DayNumber + 1, 1, Window);

            var ids = inWindow.Select(l => l.ProductId).Distinct().ToList();
            var products = await db.Products.AsNoTracking()
                .Where(p => ids.Contains(p.Id) && !p.IsDeleted && p.StockTracked)
                .ToListAsync(ct);

            // Movements are added to opening stock; a product with no movements gets 0 from
            // GetValueOrDefault.
            var stock = await ProductService.StockAsync(db, products.Select(p => p.Id).ToList(), ct);
            foreach (var p in products)
            {
                var inStock = p.OpeningStock + stock.GetValueOrDefault(p.Id);
                // Average daily sales: 90 units over a 30-day span gives 3 per day.
                var perDay = inWindow.Where(l => l.ProductId == p.Id).Sum(l => l.Quantity) / span;
                // With 20 in stock and 3 per day, floor(6.67) gives 6 days, under 7, so a hint is
                // added; zero or negative stock always counts as 0 days.
                var daysLeft = inStock <= 0 ? 0 : (int)Math.Floor(inStock / perDay);
                if (daysLeft < 7)
                {
                    reorder.Add(new ReorderHint(p.Id, p.ProductName, inStock, Math.Round(perDay, 2), daysLeft));
                }
            }

            // Most urgent first, faster sellers breaking ties, so reorder[0] is the item named in
            // the suggestion below.
            reorder = reorder.OrderBy(r => r.DaysLeft).ThenByDescending(r => r.PerDay).Take(8).ToList();
        }

        var suggestions = new List<Suggestion>();
        // Shown only when no non-deleted product exists at all.
        if (!await db.Products.AnyAsync(p => !p.IsDeleted, ct))
        {
            suggestions.Add(new Suggestion("package", "info", "Add your first items",
                "A name and a rate are enough to start billing.", "/items", "Add items"));
        }

        if (reorder.Count > 0)
        {
            suggestions.Add(new Suggestion("alert", "warn", $"{reorder.Count} item(s) running out",
                reorder[0].Stock <= 0 ? $"{reorder[0].Name} is out of stock." :
                reorder[0].DaysLeft == 0 ? $"{reorder[0].Name} may finish today." :
                $"{reorder[0].Name} has about {reorder[0].DaysLeft} day(s) left.", "/purchases", "Enter purchase"));
        }

        var overdue = dueIn.Where(d => d.AgeDays > Window).ToList();
        if (overdue.Count > 0)
        {
            suggestions.Add(new Suggestion("rupee", "warn", $"₹ {overdue.Sum(d => d.Balance):N0} older than 30 days",
                $"{overdue.Count} customer(s) to follow up, starting with {overdue[0].Name}.", "/money", "Collect"));
        }

        // Counts non-deleted items that carry GST but have a null HSN code.
        var taxed = await db.Products.AsNoTracking().CountAsync(p => !p.IsDeleted && p.GstPercent > 0 && p.HsnCode == null, ct);
        if (taxed > 0)
        {
            suggestions.Add(new Suggestion("info", "info", $"{taxed} taxed item(s) have no HSN",
                "Add HSN codes so the GST report by HSN is complete.", "/items", "Fix items"));
        }

        var yesterday = today.AddDays(-1);

        // Fields in order: today's sales and bill count, yesterday's sales, month-to-date sales
        // and purchases, then receivable and payable totals.
        return new Dashboard(
            bills.Where(b => b.DocumentDate == today).Sum(b => b.GrandTotal),
            bills.Count(b => b.DocumentDate == today),
            bills.Where(b => b.DocumentDate == yesterday).Sum(b => b.GrandTotal),
            bills.Where(b => b.DocumentDate >= monthStart).Sum(b => b.GrandTotal),
            buys.Sum(p => p.GrandTotal),
            dueIn.Sum(d => d.Balance),
            dueOut.Sum(d => d.Balance),
            days,
            top,
            reorder,
            suggestions);
    }

    public async Task<List<Product>> FrequentItemsAsync(int take = 8, CancellationToken ct = default)
    {
        await using var db = await database.OpenAsync(ct);
        // This counts back 30 days from today, so the range spans 31 dates, one more than the
        // dashboard window.
        var since = DateOnly.FromDateTime(DateTime.Today).AddDays(-Window);

        // Only a fixed few of the most-used items come back - never the whole catalogue.
        var ids = await (from l in db.SalesInvoiceLines
                         join i in db.SalesInvoices on l.SalesInvoiceId equals i.Id
                         where i.DocumentDate >= since && i.DocumentStatus == DocumentStatus.Posted
                         group l by l.ProductId into g
                         orderby g.Count() descending
                         select g.Key)
            .Take(take).ToListAsync(ct);

        // Deleted or inactive products are dropped after ranking, so fewer than take items can
        // come back.
        var products = await db.Products.AsNoTracking()
            .Where(p => ids.Contains(p.Id) && !p.IsDeleted && p.IsActive)
            .ToListAsync(ct);

        // The Contains query returns rows in no set order, so the products are put back into the
        // rank order of ids.
        return products.OrderBy(p => ids.IndexOf(p.Id)).ToList();
    }

    public async Task<decimal?> LastRateAsync(int customerId, int productId, CancellationToken ct = default)
    {
        await using var db = await database.OpenAsync(ct);

        // The highest invoice Id counts as the latest sale; the nullable cast makes the result
        // null rather than zero when no posted line matches.
        return await (from l in db.SalesInvoiceLines
                      join i in db.SalesInvoices on l.SalesInvoiceId equals i.Id
                      where i.CustomerId == customerId && l.ProductId == productId &&
                            i.DocumentStatus == DocumentStatus.Posted
                      orderby i.Id descending
                      select (decimal?)l.Rate).FirstOrDefaultAsync(ct);
    }
}
