using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

// Record Money Received / Money Paid and spread it over the invoices the party owes.
//
// A settlement is never edited in place. Cancelling one reverses it, and the cancelled
// entry stays on file.
public sealed class MoneyService
{
    // The kind of entry. A receipt settles sales, a payment settles purchases.
    public const string Receipt = "Receipt";
    public const string Payment = "Payment";

    private readonly MiniDatabase _database;
    private readonly LicenceService _licence;

    public MoneyService(MiniDatabase database, LicenceService licence)
    {
        _database = database;
        _licence = licence;
    }

    // True if this entry is already recorded against the invoice, so a redo skips it.
    // A Money Received settles sales, a Money Paid settles purchases.
    internal static Task<bool> IsAllocatedAsync(MiniDbContext db, string kind, int invoiceId, CancellationToken ct) =>
        db.MoneyAllocations.Join(db.MoneyEntries, a => a.MoneyEntryId, e => e.Id, (a, e) => new { a, e })
            .Where(x => x.a.InvoiceId == invoiceId && x.e.Kind == kind && !x.e.IsCancelled)
            .AnyAsync(x => true, ct);

    // Who has money due from them: one row per customer or supplier with an unpaid
    // balance, with the total due, the number of bills and the oldest bill date.
    // kind is Receipt (owed by customers) or Payment (owed to suppliers).
    public async Task<List<DueParty>> DueAsync(string kind, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        if (kind == Receipt)
        {
            var sales = await db.SalesInvoices.AsNoTracking()
                .Include(i => i.Customer)
                .Where(i => i.DocumentStatus == "Posted" && i.BalanceAmount > 0)
                .ToListAsync(ct);
            // Grouping runs in memory after the load. Name and phone come from the first bill of
            // each party, and the largest total due comes first.
            return sales.GroupBy(i => i.CustomerId).Select(g => new DueParty(
                g.Key, g.First().Customer.LegalName, g.First().Customer.Phone,
                g.Sum(i => i.BalanceAmount), g.Count(), g.Min(i => i.DocumentDate))).OrderByDescending(d => d.Balance).ToList();
        }

        var purchases = await db.PurchaseInvoices.AsNoTracking()
            .Include(i => i.Vendor)
            .Where(i => i.DocumentStatus == "Posted" && i.BalanceAmount > 0)
            .ToListAsync(ct);
        return purchases.GroupBy(i => i.VendorId).Select(g => new DueParty(
            g.Key, g.First().Vendor.LegalName, g.First().Vendor.Phone,
            g.Sum(i => i.BalanceAmount), g.Count(), g.Min(i => i.DocumentDate))).OrderByDescending(d => d.Balance).ToList();
    }

    // Record one Money Received or one Money Paid and spread it over the unpaid
    // invoices for kind, oldest bill date first, writing each spread piece.
    // kind is Receipt (sales invoices) or Payment (purchase invoices). mode is Cash, UPI
    // or Bank, the reference is a cheque no or a UPI txn for a UPI or Bank.
    // One SaveChanges, so the headline paid amount and the balance move together.
    public async Task<int> AddAsync(string kind, int partyId, decimal amount, string mode, string reference, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        // Rounding comes before the checks, so 0.004 becomes 0 and is refused, and 10.005 becomes
        // 10.01 before it is compared with the balances.
        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);

        if (kind != Receipt && kind != Payment) throw new ArgumentException("Unknown entry.");
        if (amount <= 0) throw new ArgumentException("Enter the amount.");
        if (mode != "Cash" && mode != "UPI" && mode != "Bank") throw new ArgumentException("Choose how the money moved.");

        await using var db = await _database.OpenAsync(ct);
        // Reading the balances and writing the new ones share one transaction, so the due check
        // and the spread see the same figures.
        await using var transaction = await db.Database.BeginTransactionAsync(ct);

        var entry = new MoneyEntry
        {
            Kind = kind,
            PartyId = partyId,
            Amount = amount,
            Mode = mode,
            InstrumentNo = Codes.Clean(reference),
            EntryDate = DateOnly.FromDateTime(DateTime.Today)
        };
        var left = amount;

        if (kind == Receipt)
        {
            var invoices = await db.SalesInvoices
                .Where(i => i.CustomerId == partyId && i.DocumentStatus == "Posted" && i.BalanceAmount > 0)
                .OrderBy(i => i.DocumentDate).ThenBy(i => i.Id)
                .ToListAsync(ct);
            // This check runs before any bill is touched, so an amount over the total due fails
            // with nothing changed. Only posted bills with a balance above zero count towards the
            // total.
            if (amount > invoices.Sum(i => i.BalanceAmount)) throw new ArgumentException($"Only {invoices.Sum(i => i.BalanceAmount):0.00} is due.");
            foreach (var invoice in invoices)
            {
                // Because the amount is at most the total due, left reaches exactly zero and the
                // remaining bills are skipped.
                if (left <= 0) break;
                // A piece never exceeds the bill's balance, so no balance goes below zero. For
                // example, 500 over bills due 300 and 400 takes 300, then 200, and leaves the
                // second bill with 200 due.
                var take = Math.Min(left, invoice.BalanceAmount);
                invoice.PaidAmount += take;
                invoice.BalanceAmount -= take;
                invoice.ModifiedOn = DateTime.UtcNow;
                left -= take;
                entry.Allocations.Add(new MoneyAllocation { InvoiceId = invoice.Id, Amount = take });
            }
        }
        else
        {
            var invoices = await db.PurchaseInvoices
                .Where(i => i.VendorId == partyId && i.DocumentStatus == "Posted" && i.BalanceAmount > 0)
                .OrderBy(i => i.DocumentDate).ThenBy(i => i.Id)
                .ToListAsync(ct);
            if (amount > invoices.Sum(i => i.BalanceAmount)) throw new ArgumentException($"Only {invoices.Sum(i => i.BalanceAmount):0.00} is due.");
            foreach (var invoice in invoices)
            {
                if (left <= 0) break;
                var take = Math.Min(left, invoice.BalanceAmount);
                invoice.PaidAmount += take;
                invoice.BalanceAmount -= take;
                invoice.ModifiedOn = DateTime.UtcNow;
                left -= take;
                entry.Allocations.Add(new MoneyAllocation { InvoiceId = invoice.Id, Amount = take });
            }
        }

        db.MoneyEntries.Add(entry);
        await db.SaveChangesAsync(ct);
        await transaction.CommitAsync(ct);
        // The Id is only set by the save, so it is read after the commit.
        return entry.Id;
    }

    // Cancel a settlement: increase each invoice's balance back, then flag the entry.
    public async Task CancelAsync(int id, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        await using var db = await _database.OpenAsync(ct);
        await using var transaction = await db.Database.BeginTransactionAsync(ct);

        var entry = await db.MoneyEntries.Include(e => e.Allocations).FirstOrDefaultAsync(e => e.Id == id, ct)
            ?? throw new KeyNotFoundException("Entry not found.");
        // Without this check, a second cancel would add the same pieces back to the balances
        // again.
        if (entry.IsCancelled) throw new InvalidOperationException("This entry is already removed.");

        foreach (var allocation in entry.Allocations)
        {
            if (entry.Kind == Receipt)
            {
                var invoice = await db.SalesInvoices.FindAsync(new object[] { allocation.InvoiceId }, ct);
                // A bill that is no longer on file is skipped, and the other pieces are still
                // restored.
                if (invoice is not null)
                {
                    invoice.PaidAmount -= allocation.Amount;
                    invoice.BalanceAmount += allocation.Amount;
                }
            }
            else if (entry.Kind == Payment)
            {
                var invoice = await db.PurchaseInvoices.FindAsync(new object[] { allocation.InvoiceId }, ct);
                if (invoice is not null)
                {
                    invoice.PaidAmount -= allocation.Amount;
                    invoice.BalanceAmount += allocation.Amount;
                }
            }
        }

        // The entry is only flagged, never deleted, so it stays in the money book.
        entry.IsCancelled = true;
        entry.ModifiedOn = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
        await transaction.CommitAsync(ct);
    }

    // The money book: every entry on file, newest first, with the party's name.
    public async Task<List<MoneyListItem>> ListAsync(string kind, int take = 100, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        // Cancelled entries are listed too. Take limits the rows, and the highest Id is treated as
        // newest.
        var entries = await db.MoneyEntries.AsNoTracking()
            .Where(e => e.Kind == kind)
            .OrderByDescending(e => e.Id)
            .Take(take)
            .ToListAsync(ct);

        // All names are fetched in one query instead of one query per row.
        var ids = entries.Select(e => e.PartyId).Distinct().ToList();
        Dictionary<int, string> names;
        if (kind == Receipt)
            names = await db.Customers.AsNoTracking().Where(c => ids.Contains(c.Id)).ToDictionaryAsync(c => c.Id, c => c.LegalName, ct);
        else
            names = await db.Vendors.AsNoTracking().Where(v => ids.Contains(v.Id)).ToDictionaryAsync(v => v.Id, v => v.LegalName, ct);

        // A party with no matching record shows as "?".
        return entries.Select(e => new MoneyListItem(e.Id, e.EntryDate,
            names.GetValueOrDefault(e.PartyId, "?"), e.Amount, e.Mode, e.InstrumentNo, e.IsCancelled)).ToList();
    }
}
