/*
 * Builds the real app through MauiProgram with its local data folder redirected to a unique
 * temporary folder, and hands out the app's registered services to the tests. SeedAsync writes a
 * fixed set of shop records straight through the EF context, bypassing the services and so the
 * licence check. It saves in three rounds, so that generated ids exist before other rows refer to
 * them. Dispose releases pooled SQLite connections and then deletes the folder.
 */
using GalvoTro.Accounting.MiniBilling;
using GalvoTro.Accounting.MiniBilling.Core;
using Microsoft.Extensions.DependencyInjection;

namespace MiniBilling.Tests;

/// <summary>
/// The app as MauiProgram joins it, with its data folder (LocalApplicationData, which follows
/// XDG_DATA_HOME here) in a fresh temporary folder, and no licence: the check stays in force.
/// </summary>
public sealed class Shop : IDisposable
{
    /// <summary>
    /// XDG_DATA_HOME is process-wide, so the lock pairs setting it with building the app; this way
    /// each app takes its data folder from its own Root.
    /// </summary>
    static readonly object Gate = new();
    /// <summary>
    /// A GUID in "N" form is 32 hex digits with no dashes, so each Shop gets a folder name no other
    /// instance shares.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "minibilling-test-" + Guid.NewGuid().ToString("N"));
    public readonly Microsoft.Maui.Hosting.MauiApp App;
    public readonly IServiceProvider Services;

    public Shop()
    {
        lock (Gate)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            App = MauiProgram.CreateMauiApp();
            Services = App.Services;
        }
    }

    /// <summary>
    /// GetRequiredService throws if the type is not registered, so a test fails at once when it
    /// asks for an unregistered type.
    /// </summary>
    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// The local date, matching the DateTime.Now stamps on the seeded bills, so date filters over
    /// Today find them.
    /// </summary>
    public DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// A shop with two bills of today (one on credit to Ravi, one cash), a credit purchase and
    /// stock movements, written straight into the database.
    /// </summary>
    public async Task<Seeded> SeedAsync()
    {
        // Customers, the vendor and the products are saved first, so their generated ids are set
        // before the bills below refer to them.
        await using var db = await Get<MiniDatabase>().OpenAsync();
        var cash = new Customer { CustomerCode = "CASH", LegalName = "Cash Customer" };
        var ravi = new Customer { CustomerCode = "CUS00001", LegalName = "Ravi Kumar", Phone = "9876543210", StateId = 27 };
        var vendor = new Vendor { VendorCode = "VEN00001", LegalName = "Metro Wholesale", Phone = "9000000001" };
        var sugar = new Product { ProductCode = "ITM00001", ProductName = "Sugar 1kg", Barcode = "890100", SalesPrice = 100, GstPercent = 18, HsnCode = "1701", OpeningStock = 10 };
        var pen = new Product { ProductCode = "ITM00002", ProductName = "Pen", SalesPrice = 50 };
        db.Companies.Add(new Company { CompanyName = "Asha Stores", BillType = "TaxInvoice", Gstin = "27ABCDE1234F1Z5", StateId = 27, City = "Pune" });
        db.AppValues.Add(new AppValue { Key = "settings", Value = System.Text.Json.JsonSerializer.Serialize(new ShopSettings { StockEnabled = true }) });
        db.AddRange(cash, ravi, vendor, sugar, pen);
        await db.SaveChangesAsync();

        // Credit bill: 2 × 100 = 200 taxable; 18 % tax is 36, split 18 CGST and 18 SGST; all 236
        // is left as balance.
        var credit = new SalesInvoice
        {
            DocumentNo = "M1/25-26/00001", DocumentDate = Today, BilledAt = DateTime.Now, DocumentType = "TaxInvoice",
            CustomerId = ravi.Id, IsIntraState = true, PricesIncludeTax = false, SubTotal = 200, TaxableAmount = 200,
            TotalCgst = 18, TotalSgst = 18, TotalTaxAmount = 36, GrandTotal = 236, BalanceAmount = 236,
            PaymentMode = "Credit", ClientRequestId = "r1",
            Lines = [new SalesInvoiceLine { SortOrder = 1, ProductId = sugar.Id, Description = "Sugar 1kg", HsnCode = "1701", Quantity = 2, Rate = 100,
                GrossAmount = 200, TaxableAmount = 200, TaxPercentage = 18, CgstAmount = 18, SgstAmount = 18, NetAmount = 236 }],
        };
        // Cash bill: one pen at 50 with no tax, paid in full, so it adds to sales but not to what
        // is due.
        var paid = new SalesInvoice
        {
            DocumentNo = "M1/25-26/00002", DocumentDate = Today, BilledAt = DateTime.Now, DocumentType = "TaxInvoice",
            CustomerId = cash.Id, IsIntraState = true, SubTotal = 50, TaxableAmount = 50, GrandTotal = 50, PaidAmount = 50,
            PaymentMode = "Cash", ClientRequestId = "r2",
            Lines = [new SalesInvoiceLine { SortOrder = 1, ProductId = pen.Id, Description = "Pen", Quantity = 1, Rate = 50,
                GrossAmount = 50, TaxableAmount = 50, NetAmount = 50 }],
        };
        // Credit purchase: 5 × 100 = 500 taxable plus 90 tax gives 590 owed to the vendor.
        var purchase = new PurchaseInvoice
        {
            DocumentNo = "PUR/25-26/00001", DocumentDate = Today, VendorId = vendor.Id, VendorInvoiceNo = "INV-1",
            TaxableAmount = 500, TotalTaxAmount = 90, GrandTotal = 590, BalanceAmount = 590, PaymentMode = "Credit", ClientRequestId = "p1",
            Lines = [new PurchaseInvoiceLine { SortOrder = 1, ProductId = sugar.Id, Description = "Sugar 1kg", Quantity = 5, Rate = 100,
                TaxPercentage = 18, TaxableAmount = 500, TaxAmount = 90, NetAmount = 590 }],
        };
        // This second save assigns the bill and purchase ids that the stock rows use as
        // references.
        db.AddRange(credit, paid, purchase);
        await db.SaveChangesAsync();
        // The stock movements are −2 for the sale and +5 for the purchase; with the opening stock
        // of 10, sugar stands at 13.
        db.StockTransactions.AddRange(
            new StockTransaction { ProductId = sugar.Id, TransactionType = "Sale", TransactionDate = Today, ReferenceDocumentId = credit.Id, Quantity = -2 },
            new StockTransaction { ProductId = sugar.Id, TransactionType = "Purchase", TransactionDate = Today, ReferenceDocumentId = purchase.Id, Quantity = 5 });
        await db.SaveChangesAsync();
        return new Seeded(ravi.Id, vendor.Id, sugar.Id, credit.Id, purchase.Id);
    }

    public void Dispose()
    {
        // Pooled connections keep the database file open; clearing them first lets the delete
        // below remove it.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        // An IOException, such as a file still in use, is ignored; the folder is then left behind
        // and the test does not fail.
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}

/// <summary>
/// The generated ids of the credit customer, the vendor, the sugar item, the credit bill and the
/// purchase, as the tests need them.
/// </summary>
public sealed record Seeded(int Ravi, int Vendor, int Sugar, int CreditBill, int Purchase);
