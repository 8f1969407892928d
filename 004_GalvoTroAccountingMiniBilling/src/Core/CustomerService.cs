/*
 * Reads and writes customers through a fresh database context per call, opened from MiniDatabase
 * and disposed when the call ends. Writes check LicenceService.EnsureCanWrite before touching
 * anything. Deleting only marks the row, and search then leaves it out.
 */
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>Customers: search, save and delete.</summary>
public sealed class CustomerService
{
    private readonly MiniDatabase _database;
    private readonly LicenceService _licence;

    public CustomerService(MiniDatabase database, LicenceService licence)
    {
        _database = database;
        _licence = licence;
    }

    public async Task<List<Customer>> SearchAsync(string? text = null, int take = 200, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        // Read without tracking because results are only returned, and soft-deleted rows are
        // dropped here.
        IQueryable<Customer> query = db.Customers.AsNoTracking().Where(c => !c.IsDeleted);
        var term = Codes.Clean(text);
        if (term is not null)
        {
            // Removing % and _ stops typed text from acting as LIKE wildcards, and the surrounding
            // % makes it a contains match: "ab_c" searches "%abc%".
            var like = $"%{term.Replace("%", "").Replace("_", "")}%";
            // Phone is checked for null so customers without one can still match on name.
            query = query.Where(c =>
                EF.Functions.Like(c.LegalName, like) ||
                (c.Phone != null && EF.Functions.Like(c.Phone, like)));
        }
        // Ordered by name and cut at take rows, 200 unless the caller says otherwise.
        return await query.OrderBy(c => c.LegalName).Take(take).ToListAsync(ct);
    }

    public async Task<Customer> SaveAsync(Customer customer, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        // A null name becomes empty, so the length check below reports it instead of failing on
        // null.
        customer.LegalName = (customer.LegalName ?? "").Trim();
        customer.Phone = Codes.Clean(customer.Phone);
        customer.Address = Codes.Clean(customer.Address);
        // Upper-cased before validation, so a lower-case GSTIN is accepted and stored in capitals.
        customer.Gstin = Codes.Clean(customer.Gstin)?.ToUpperInvariant();

        if (customer.LegalName.Length == 0)
            throw new ArgumentException("Enter the customer's name.");
        if (customer.Gstin is not null && !GstStates.IsValidGstin(customer.Gstin))
            throw new ArgumentException("The GSTIN is not valid.");

        await using var db = await _database.OpenAsync(ct);
        // A code is generated with the CUS prefix only when none is set; a code the caller
        // supplies is kept.
        if (customer.CustomerCode.Length == 0)
            customer.CustomerCode = await Codes.NextAsync(db.Customers.Select(c => c.CustomerCode), "CUS", ct);
        // Id 0 adds a new row. Any other id updates that row and stamps ModifiedOn in UTC.
        if (customer.Id == 0)
        {
            db.Customers.Add(customer);
        }
        else
        {
            customer.ModifiedOn = DateTime.UtcNow;
            db.Customers.Update(customer);
        }
        await db.SaveChangesAsync(ct);
        return customer;
    }

    /// <summary>Soft-deletes a customer, refusing while money is still due from them.</summary>
    public async Task DeleteAsync(int id, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        await using var db = await _database.OpenAsync(ct);
        // Only posted invoices with a balance above zero block the delete; cancelled or fully paid
        // ones do not.
        if (await db.SalesInvoices.AnyAsync(i => i.CustomerId == id && i.DocumentStatus == DocumentStatus.Posted && i.BalanceAmount > 0, ct))
            throw new InvalidOperationException("Money is still due from this customer.");

        // The lookup does not skip soft-deleted rows, so deleting one again just renews DeletedOn.
        var customer = await db.Customers.FirstOrDefaultAsync(c => c.Id == id, ct)
            ?? throw new KeyNotFoundException("Customer not found.");
        customer.IsDeleted = true;
        customer.DeletedOn = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }
}
