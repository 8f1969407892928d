/*
 * Holds the shop's settings and its one company row, the GSTIN format check and state list, vendor
 * upkeep, and the shape of a purchase being entered. ShopSettings is stored as JSON under one key
 * in the key/value table, and SettingsService writes it in the same database save as the company
 * row. SaveAsync in SettingsService also adds a CASH customer when none exists. Every write first
 * checks the licence, and each call opens and disposes its own database context.
 */
using System.Text.Json;
using GalvoTro.Accounting.Model.Pos;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Shop settings.
/// </summary>
public sealed class ShopSettings
{
    public bool DiscountEnabled { get; set; }
    public bool StockEnabled { get; set; }

    /// <summary>The thermal printer's device name, blank when printing goes to A4.</summary>
    public string? ThermalPrinter { get; set; }

    /// <summary>The printer's paper, one of the dimension keys in <see cref="Model.Printing.PrintPaper"/>.</summary>
    public string? Paper { get; set; }

    /// <summary>
    /// The paper a printed bill uses. Read from <see cref="Paper"/> when present;
    /// otherwise the '58' / '80' choice that goes with the
    /// printer, or A4 if no printer has been chosen.
    /// </summary>
    public Model.Printing.PrintPaper BillPaper() => Model.Printing.PrintPaper.Find(
        Paper
        ?? (string.IsNullOrWhiteSpace(ThermalPrinter) ? "a4" : PaperWidthMm == 58 ? "58" : "80"));
    /// <summary>
    /// Saving trims and upper-cases this, and only 1 to 4 ASCII letters or digits are accepted: "
    /// m1 " is stored as "M1".
    /// </summary>
    public string NumberPrefix { get; set; } = "M1";
    public bool PricesIncludeTax { get; set; } = true;
    public bool RoundOff { get; set; } = true;
    public bool AllowNegativeStock { get; set; } = true;
    /// <summary>
    /// Read only by BillPaper, and only when Paper is null and a thermal printer is set. 58 selects
    /// "58"; any other value, such as 76, selects "80".
    /// </summary>
    public int PaperWidthMm { get; set; } = 80;
    public bool PrintOnSave { get; set; }
    public string? PdfFolder { get; set; }
    public string Footer { get; set; } = "Thank you. Please visit again.";
    /// <summary>
    /// The words in braces are placeholders, sent as written until something fills them in.
    /// </summary>
    public string WhatsAppMessage { get; set; } = "Bill {no} of Rs {total} from {shop}. Thank you.";

    /// <summary>
    /// A shallow copy is enough here, because every member is a value type or an immutable string,
    /// so changing the copy leaves the original as it was.
    /// </summary>
    public ShopSettings Copy() => (ShopSettings)MemberwiseClone();
}

/// <summary>The state codes as printed on a GSTIN.</summary>
public static class GstStates
{
    /// <summary>True for a GSTIN's shape: state code, PAN, entity number, the Z, checksum.</summary>
    public static bool IsValidGstin(string gstin) => System.Text.RegularExpressions.Regex.IsMatch(
        gstin, @"^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][0-9A-Z]Z[0-9A-Z]$");

    /// <summary>
    /// The codes skip some numbers, such as 25 and 28, so look a state up by Code and not by its
    /// position in the array.
    /// </summary>
    public static readonly (int Code, string Name)[] All =
    {
        (01, "Jammu and Kashmir"), (02, "Himachal Pradesh"), (03, "Punjab"), (04, "Chandigarh"),
        (05, "Uttarakhand"), (06, "Haryana"), (07, "Delhi"), (08, "Rajasthan"), (09, "Uttar Pradesh"),
        (10, "Bihar"), (11, "Sikkim"), (12, "Arunachal Pradesh"), (13, "Nagaland"), (14, "Manipur"),
        (15, "Mizoram"), (16, "Tripura"), (17, "Meghalaya"), (18, "Assam"), (19, "West Bengal"),
        (20, "Jharkhand"), (21, "Odisha"), (22, "Chhattisgarh"), (23, "Madhya Pradesh"),
        (24, "Gujarat"), (26, "Dadra and Nagar Haveli and Daman and Diu"), (27, "Maharashtra"),
        (29, "Karnataka"), (30, "Goa"), (31, "Lakshadweep"), (32, "Kerala"), (33, "Tamil Nadu"),
        (34, "Puducherry"), (35, "Andaman and Nicobar Islands"), (36, "Telangana"), (37, "Andhra Pradesh"),
        (38, "Ladakh"),
    };
}

/// <summary>
/// Reads and writes the single <see cref="Company"/> row and the application's key
/// values. Saving the shop is locked, like every other write.
/// </summary>
public sealed class SettingsService
{
    private readonly MiniDatabase _database;
    private readonly LicenceService _licence;

    public SettingsService(MiniDatabase database, LicenceService licence)
    {
        _database = database;
        _licence = licence;
    }

    /// <summary>
    /// Returns the first company row, untracked, or null before any shop has been saved.
    /// </summary>
    public async Task<Company?> GetCompanyAsync(CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        return await db.Companies.AsNoTracking().FirstOrDefaultAsync(ct);
    }

    private const string SettingsKey = "settings";
    public const string DraftKey = "draft";

    /// <summary>The stored settings, the defaults where the key is absent.</summary>
    public async Task<ShopSettings> GetAsync(CancellationToken ct = default)
    {
        // When the key is absent, or the stored JSON is the literal null, the result is a fresh
        // set of defaults. Properties missing from older JSON keep their initializer defaults.
        var json = await GetValueAsync(SettingsKey, ct);
        return json is null ? new ShopSettings() : JsonSerializer.Deserialize<ShopSettings>(json) ?? new ShopSettings();
    }

    /// <summary>
    /// Validates and saves the shop. A new shop is seeded with the walk in customer the
    /// desk sells to: counter sales need
    /// somewhere to go before a real customer has ever been added.
    /// </summary>
    public async Task SaveAsync(Company company, ShopSettings settings, CancellationToken ct = default)
    {
        // The licence is checked before any input is normalized or validated, so an unusable
        // licence reports its status and not a validation message.
        if (!_licence.IsUsable)
            throw new InvalidOperationException(_licence.Status.Message);

        company.CompanyName = company.CompanyName.Trim();
        // A blank GSTIN becomes null and any other is upper-cased. The regex accepts only
        // capitals, so this step must come before the check below.
        company.Gstin = string.IsNullOrWhiteSpace(company.Gstin) ? null : company.Gstin.Trim().ToUpperInvariant();
        settings.NumberPrefix = (settings.NumberPrefix ?? "").Trim().ToUpperInvariant();

        if (company.CompanyName.Length == 0)
            throw new ArgumentException("Enter the shop name.");
        if (!PosBillTypes.All.Contains(company.BillType))
            throw new ArgumentException("Choose the business type.");
        if (company.Gstin is not null && !GstStates.IsValidGstin(company.Gstin))
            throw new ArgumentException("The GSTIN is not valid.");
        // Only the "Unregistered" type may be saved without a GSTIN and a state. Every other type
        // in PosBillTypes needs both.
        if (company.BillType != "Unregistered" && (company.Gstin is null || company.StateId is null))
            throw new ArgumentException("A GST registered business needs its GSTIN and state.");
        if (settings.NumberPrefix.Length is < 1 or > 4 || !settings.NumberPrefix.All(char.IsAsciiLetterOrDigit))
            throw new ArgumentException("The bill number prefix is 1 to 4 letters or digits.");

        await using var db = await _database.OpenAsync(ct);
        var existing = await db.Companies.FirstOrDefaultAsync(ct);
        if (existing is null)
        {
            db.Companies.Add(company);
        }
        else
        {
            // The key, sync id and creation time are copied from the stored row, so SetValues does
            // not overwrite them with whatever the incoming object holds.
            company.Id = existing.Id;
            company.SyncId = existing.SyncId;
            company.CreatedOn = existing.CreatedOn;
            company.ModifiedOn = DateTime.UtcNow;
            db.Entry(existing).CurrentValues.SetValues(company);
        }

        // The settings are written through the same context, so the company, the settings and the
        // CASH customer are committed by the one SaveChangesAsync below.
        await PutAsync(db, SettingsKey, JsonSerializer.Serialize(settings), ct);

        // The check looks for the code, so saving again never adds a second CASH customer.
        if (!await db.Customers.AnyAsync(c => c.CustomerCode == "CASH", ct))
            db.Customers.Add(new Customer { CustomerCode = "CASH", LegalName = "Cash Customer" });

        await db.SaveChangesAsync(ct);
    }

    public async Task<string?> GetValueAsync(string key, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        return await db.AppValues.AsNoTracking().Where(v => v.Key == key).Select(v => v.Value).FirstOrDefaultAsync(ct);
    }

    public async Task SetValueAsync(string key, string? value, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        await PutAsync(db, key, value, ct);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Only stages the change; the caller must call SaveChangesAsync. A null value deletes the row,
    /// and deleting a key that does not exist does nothing. FindAsync also finds a row the context
    /// is already tracking.
    /// </summary>
    private static async Task PutAsync(MiniDbContext db, string key, string? value, CancellationToken ct)
    {
        var row = await db.AppValues.FindAsync(new object[] { key }, ct);
        if (value is null)
        {
            if (row is not null) db.AppValues.Remove(row);
        }
        else if (row is null)
        {
            db.AppValues.Add(new AppValue { Key = key, Value = value });
        }
        else
        {
            row.Value = value;
        }
    }
}

/// <summary>Vendors: search, save and delete.</summary>
public sealed class VendorService
{
    private readonly MiniDatabase _database;
    private readonly LicenceService _licence;

    public VendorService(MiniDatabase database, LicenceService licence)
    {
        _database = database;
        _licence = licence;
    }

    public async Task<List<Vendor>> SearchAsync(string? text, int take = 200, CancellationToken ct = default)
    {
        await using var db = await _database.OpenAsync(ct);
        IQueryable<Vendor> query = db.Vendors.AsNoTracking().Where(v => !v.IsDeleted);
        var term = Codes.Clean(text);
        if (term is not null)
        {
            // Percent and underscore are stripped out, so a typed "%" or "_" cannot act as a LIKE
            // wildcard. "50%" is searched as "%50%".
            var like = $"%{term.Replace("%", "").Replace("_", "")}%";
            query = query.Where(v =>
                EF.Functions.Like(v.LegalName, like) ||
                (v.Phone != null && EF.Functions.Like(v.Phone, like)));
        }
        // The sort runs before Take, so the result is the first `take` vendors by name and not an
        // arbitrary set of them.
        return await query.OrderBy(v => v.LegalName).Take(take).ToListAsync(ct);
    }

    public async Task<Vendor> SaveAsync(Vendor vendor, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        vendor.LegalName = vendor.LegalName.Trim();
        vendor.Phone = Codes.Clean(vendor.Phone);
        vendor.Address = Codes.Clean(vendor.Address);
        vendor.Gstin = Codes.Clean(vendor.Gstin)?.ToUpperInvariant();

        if (vendor.LegalName.Length == 0)
            throw new ArgumentException("Enter the vendor's name.");
        if (vendor.Gstin is not null && !GstStates.IsValidGstin(vendor.Gstin))
            throw new ArgumentException("The GSTIN is not valid.");

        await using var db = await _database.OpenAsync(ct);
        // The next "VEN" code is worked out from all vendor codes, deleted vendors included,
        // because this query has no IsDeleted filter.
        if (vendor.VendorCode.Length == 0)
            vendor.VendorCode = await Codes.NextAsync(db.Vendors.Select(v => v.VendorCode), "VEN", ct);
        if (vendor.Id == 0)
        {
            db.Vendors.Add(vendor);
        }
        else
        {
            vendor.ModifiedOn = DateTime.UtcNow;
            // Update marks every property as modified, so the whole vendor as passed in is written
            // back.
            db.Vendors.Update(vendor);
        }
        await db.SaveChangesAsync(ct);
        return vendor;
    }

    /// <summary>
    /// Soft-deletes a vendor, refusing while money is still due to them.
    /// Bills already taken against the vendor keep their links; they are real history.
    /// </summary>
    public async Task DeleteAsync(int id, CancellationToken ct = default)
    {
        _licence.EnsureCanWrite();
        await using var db = await _database.OpenAsync(ct);
        // Only posted invoices with a positive balance block deletion. Drafts and fully paid bills
        // do not.
        if (await db.PurchaseInvoices.AnyAsync(p => p.VendorId == id && p.DocumentStatus == DocumentStatus.Posted && p.BalanceAmount > 0, ct))
            throw new InvalidOperationException("Money is still due to this vendor.");

        var vendor = await db.Vendors.FirstOrDefaultAsync(x => x.Id == id, ct)
            ?? throw new KeyNotFoundException("Vendor not found.");
        // The row is kept and only flagged, so invoices that link to it still resolve.
        vendor.IsDeleted = true;
        vendor.DeletedOn = DateTime.UtcNow;
        await db.SaveChangesAsync(ct);
    }
}

/// <summary>One purchase in the making.</summary>
public sealed class PurchaseDraft
{
    /// <summary>
    /// A 32-character hex GUID with no hyphens ("N" format), made once for each draft.
    /// </summary>
    public string ClientRequestId { get; set; } = Guid.NewGuid().ToString("N");
    public int? VendorId { get; set; }
    /// <summary>
    /// Defaults to the local machine's date, not UTC.
    /// </summary>
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    public string? VendorInvoiceNo { get; set; }
    public bool RatesIncludeTax { get; set; }
    public string PaymentMode { get; set; } = "Cash";
    public List<OrderLine> Lines { get; set; } = new();
}
