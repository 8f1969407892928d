/*
 * Loads the live parties, items and posted bills, flattens them into titled string tables,
 * serializes them as MigrationData JSON and seals that with AES-GCM under a key stretched from the
 * owner's password, writing one file to the chosen folder. ExportAsync needs the company settings
 * saved first. Item stock comes from ProductService.StockAsync plus each item's opening stock, and
 * the returned summary counts and totals what went in.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Writes the migration file the Move page offers: parties, items with their stock, and the
/// bills still due (with history, the paid ones too), as <see cref="MigrationData"/> in JSON,
/// encrypted under a password the owner chooses. Reading only: nothing here changes the books.
/// </summary>
public sealed class MigrationService(MiniDatabase database, SettingsService settings)
{
    /// <summary>The file header, bound into the encryption as associated data.</summary>
    private const string Magic = "DPMMIG1";
    /// <summary>
    /// The file does not record this count, so whatever opens it must derive the key with the same
    /// number.
    /// </summary>
    private const int Iterations = 600000;

    public async Task<MigrationSummary> ExportAsync(string folder, string password, bool history, CancellationToken ct = default)
    {
        // Only the length check trims: "  abcdefg " fails at 7 characters, yet a password that
        // passes is used untrimmed for the key.
        if ((password ?? "").Trim().Length < 8)
            throw new ArgumentException("The file password needs at least 8 characters.");
        Company company = await settings.GetCompanyAsync(ct) ?? throw new InvalidOperationException("Finish the shop setup first.");
        await using var db = await database.OpenAsync(ct);

        // The CASH customer and soft-deleted rows are left out; ordering by code keeps the tables
        // stable between exports.
        var customers = await db.Customers.AsNoTracking().Where(c => !c.IsDeleted && c.CustomerCode != "CASH").OrderBy(c => c.CustomerCode).ToListAsync(ct);
        var vendors = await db.Vendors.AsNoTracking().Where(v => !v.IsDeleted).OrderBy(v => v.VendorCode).ToListAsync(ct);
        var products = await db.Products.AsNoTracking().Where(p => !p.IsDeleted).OrderBy(p => p.ProductCode).ToListAsync(ct);
        // Only items with movements appear, so GetValueOrDefault gives 0 for the rest.
        var stock = await ProductService.StockAsync(db, products.Select(p => p.Id).ToList(), ct);
        // Only Posted bills are read; the party is included so its code and name can fill the row.
        var sales = await db.SalesInvoices.AsNoTracking().Include(i => i.Customer)
            .Where(i => i.DocumentStatus == DocumentStatus.Posted).OrderBy(i => i.Id).ToListAsync(ct);
        var purchases = await db.PurchaseInvoices.AsNoTracking().Include(p => p.Vendor)
            .Where(p => p.DocumentStatus == DocumentStatus.Posted).OrderBy(p => p.Id).ToListAsync(ct);

        // Invariant culture, up to four decimals, no trailing zeros: 12.50 gives "12.5" and 3
        // gives "3".
        static string N(decimal d) => d.ToString("0.####", CultureInfo.InvariantCulture);
        static string D(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        string[] partyHeaders = ["Code", "Name", "Phone", "GSTIN", "Address", "State"];
        string[] billHeaders = ["Number", "Date", "Party code", "Party", "Total", "Paid", "Balance"];

        // Vendors have no state, so an empty cell keeps each row as wide as its headers.
        var tables = new List<MigrationTable>
        {
            new("Parties", "Customers", partyHeaders, customers.Select(c => new[] { c.CustomerCode, c.LegalName, c.Phone ?? "", c.Gstin ?? "", c.Address ?? "", c.StateId?.ToString() ?? "" }).ToList()),
            new("Parties", "Vendors", partyHeaders, vendors.Select(v => new[] { v.VendorCode, v.LegalName, v.Phone ?? "", v.Gstin ?? "", v.Address ?? "", "" }).ToList()),
            new("Items", "Items", ["Code", "Name", "Barcode", "Unit", "HSN", "GST %", "Sale rate", "Cost", "Stock"],
                products.Select(p => new[] { p.ProductCode, p.ProductName, p.Barcode ?? "", p.Unit ?? "", p.HsnCode ?? "", N(p.GstPercent),
                    N(p.SalesPrice), p.CostPrice is { } cost ? N(cost) : "", N(p.OpeningStock + stock.GetValueOrDefault(p.Id)) }).ToList()),
            new("Bills", "Sales due", billHeaders, sales.Where(i => i.BalanceAmount > 0).Select(i => new[] { i.DocumentNo, D(i.DocumentDate),
                i.Customer.CustomerCode, i.Customer.LegalName, N(i.GrandTotal), N(i.PaidAmount), N(i.BalanceAmount) }).ToList()),
            new("Bills", "Purchases due", billHeaders, purchases.Where(p => p.BalanceAmount > 0).Select(p => new[] { p.DocumentNo, D(p.DocumentDate),
                p.Vendor.VendorCode, p.Vendor.LegalName, N(p.GrandTotal), N(p.PaidAmount), N(p.BalanceAmount) }).ToList()),
        };
        var notes = new List<string> { "Cancelled bills are not in the file." };
        if (history)
        {
            // Sales and purchases hold both due and paid bills; a balance of zero or below counts
            // as paid.
            tables.Add(new("History", "Paid sales", billHeaders, sales.Where(i => i.BalanceAmount <= 0).Select(i => new[] { i.DocumentNo, D(i.DocumentDate),
                i.Customer.CustomerCode, i.Customer.LegalName, N(i.GrandTotal), N(i.PaidAmount), N(i.BalanceAmount) }).ToList()));
            tables.Add(new("History", "Paid purchases", billHeaders, purchases.Where(p => p.BalanceAmount <= 0).Select(p => new[] { p.DocumentNo, D(p.DocumentDate),
                p.Vendor.VendorCode, p.Vendor.LegalName, N(p.GrandTotal), N(p.PaidAmount), N(p.BalanceAmount) }).ToList()));
            notes.Add("Paid bills are sent for reference only.");
        }
        // Only stock-tracked items are checked, though the Items table lists every live item.
        int negative = products.Count(p => p.StockTracked && p.OpeningStock + stock.GetValueOrDefault(p.Id) < 0);
        if (negative > 0) notes.Add($"{negative} item(s) have stock below zero. Count them before the import.");

        var data = new MigrationData("GalvoTro.MiniBilling.Migration", 1, company.CompanyName, company.Gstin ?? "",
            DateTime.UtcNow, notes, tables);
        byte[] plain = JsonSerializer.SerializeToUtf8Bytes(data, LicenceCodec.Json);

        // The same layout as a password backup: header, salt, nonce, tag, then the ciphertext.
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        byte[] nonce = RandomNumberGenerator.GetBytes(12);
        byte[] cipher = new byte[plain.Length];
        byte[] tag = new byte[16];
        // The 32-byte key makes this AES-256 with a 16-byte tag; the header is bound in as
        // associated data, so altering it makes decryption fail.
        using (var aes = new AesGcm(Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32), 16))
            aes.Encrypt(nonce, plain, cipher, tag, Encoding.ASCII.GetBytes(Magic));

        Directory.CreateDirectory(folder);
        // The name is stamped to the minute in local time, so a second export in the same minute
        // overwrites the first.
        string path = Path.Combine(folder, $"MiniBilling-migration-{DateTime.Now:yyyyMMdd-HHmm}.dpmmig");
        // Offsets: the 7 ASCII header bytes, salt at 7, nonce at 23, tag at 35, ciphertext from
        // 51, the same length as the JSON.
        await File.WriteAllBytesAsync(path, [.. Encoding.ASCII.GetBytes(Magic), .. salt, .. nonce, .. tag, .. cipher], ct);

        // The bill count covers the Bills and History tables, while the two balance totals sum
        // every posted bill, whether or not it was written.
        return new MigrationSummary(path, customers.Count + vendors.Count, products.Count,
            tables.Where(t => t.Section is "Bills" or "History").Sum(t => t.Rows.Count),
            sales.Sum(i => i.BalanceAmount), purchases.Sum(p => p.BalanceAmount), notes);
    }
}
