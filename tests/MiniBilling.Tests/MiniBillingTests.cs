/*
 * Integration tests that run the whole billing app, built by Shop, against its own encrypted
 * SQLite database in a fresh temporary folder with no licence installed. xUnit makes a new
 * instance of this class for each test, so each test gets its own folder and database, and Dispose
 * removes them afterwards. Most tests seed the same records straight into the database with
 * SeedAsync and then read them back through the app's services. Any write through a service must
 * meet the licence check and be refused. Backup, export and PDF printing are driven end to end on
 * the files they produce.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace MiniBilling.Tests;

public sealed class MiniBillingTests : IDisposable
{
    /// <summary>
    /// One Shop per test instance: its constructor points the app at a new data folder, and Dispose
    /// below clears SQLite pools and deletes that folder.
    /// </summary>
    readonly Shop _shop = new();
    public void Dispose() => _shop.Dispose();

    [Fact]
    public async Task Start_CreatesAnEncryptedDatabase_BehindTheLicence()
    {
        // InitialiseAsync creates the database file on disk; nothing is seeded, so the tables
        // start empty.
        var database = _shop.Get<MiniDatabase>();
        await database.InitialiseAsync();

        // The path falls under Root only because Shop redirected the app's local data folder there
        // before building the app.
        Assert.StartsWith(_shop.Root, database.DatabasePath);
        // A plain SQLite file begins with the 16-byte header "SQLite format 3" plus a zero byte,
        // so a different header shows the file is stored encrypted.
        byte[] head = File.ReadAllBytes(database.DatabasePath)[..16];
        Assert.NotEqual("SQLite format 3\0", Encoding.ASCII.GetString(head));
        // Without the key the file is not a database at all.
        await using (var plain = new SqliteConnection($"Data Source={database.DatabasePath};Pooling=False"))
        {
            // Opening succeeds without the key; SQLite reads the file only when the first
            // statement runs, so the failure is expected from ExecuteScalar.
            plain.Open();
            var read = plain.CreateCommand();
            read.CommandText = "SELECT count(*) FROM sqlite_master";
            Assert.Throws<SqliteException>(() => read.ExecuteScalar());
        }
        // The app's own check, which has the key, reads the same file as sound; the backup test
        // below uses this check on a safety copy.
        Assert.Equal("ok", await database.CheckFileAsync(database.DatabasePath));
        await using var db = await database.OpenAsync();
        Assert.Equal(0, await db.Products.CountAsync());

        // A new install starts NotActivated, and neither IsUsable nor CanWrite is true in that
        // state.
        var licence = _shop.Get<LicenceService>();
        Assert.Equal(LicenceState.NotActivated, licence.Status.State);
        Assert.False(licence.IsUsable);
        Assert.False(licence.CanWrite);
    }

    [Fact]
    public async Task EveryWrite_IsRefusedWithoutALicence()
    {
        var s = await _shop.SeedAsync();
        // Each write is wrapped in a delegate so that it runs inside ThrowsAsync; it spans twelve
        // operations over eight services, including cancels, deletes, a receipt and settings
        // saves.
        var writes = new Func<Task>[]
        {
            () => _shop.Get<OrderService>().CreateAsync(new OrderDraft { Lines = [new OrderLine { ProductId = s.Sugar, Rate = 100 }] }),
            () => _shop.Get<OrderService>().CancelAsync(s.CreditBill, "wrong"),
            () => _shop.Get<ProductService>().SaveAsync(new Product { ProductName = "Salt" }),
            () => _shop.Get<ProductService>().DeleteAsync(s.Sugar),
            () => _shop.Get<CustomerService>().SaveAsync(new Customer { LegalName = "Mina" }),
            () => _shop.Get<CustomerService>().DeleteAsync(s.Ravi),
            () => _shop.Get<VendorService>().SaveAsync(new Vendor { LegalName = "Agro" }),
            () => _shop.Get<PurchaseService>().CreateAsync(new PurchaseDraft { VendorId = s.Vendor }),
            () => _shop.Get<PurchaseService>().CancelAsync(s.Purchase, "wrong"),
            () => _shop.Get<MoneyService>().AddAsync(MoneyService.Receipt, s.Ravi, 100, "Cash", ""),
            () => _shop.Get<SettingsService>().SaveAsync(new Company { CompanyName = "X" }, new ShopSettings()),
            () => _shop.Get<UpiService>().SaveAsync(new UpiSettings { UpiId = "shop@okbank" }, null),
        };
        // Every write must fail with the same not-activated message, not with some later
        // validation error.
        foreach (var write in writes)
            Assert.Equal("This copy is not activated.", (await Assert.ThrowsAsync<InvalidOperationException>(write)).Message);

        // A fresh context reads back the seeded state to show that none of the refused writes
        // changed anything before it threw.
        await using var db = await _shop.Get<MiniDatabase>().OpenAsync();
        Assert.Equal(2, await db.Products.CountAsync(p => !p.IsDeleted));
        Assert.Equal(2, await db.SalesInvoices.CountAsync(i => i.DocumentStatus == "Posted"));
        // The credit bill's balance is still the seeded 236, so the refused cancel and the refused
        // receipt left it alone.
        Assert.Equal(236m, (await db.SalesInvoices.FindAsync(s.CreditBill))!.BalanceAmount);
    }

    [Fact]
    public async Task Activation_IsRefused_AndMovingAwayStopsWritesForGood()
    {
        await _shop.Get<MiniDatabase>().InitialiseAsync();
        var licence = _shop.Get<LicenceService>();
        // Activation with any credentials is refused, and the message names the missing licence
        // key.
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() => _shop.Get<ActivationClient>().ActivateAsync("owner@shop.in", "secret"));
        Assert.Contains("no licence key", refused.Message);
        // A hand-made envelope with empty fields is refused too, and the state stays NotActivated.
        await Assert.ThrowsAsync<InvalidOperationException>(() => licence.InstallAsync(new LicenceEnvelope(1, "k", "", "", "", "", "")));
        Assert.Equal(LicenceState.NotActivated, licence.Status.State);

        // The moved flag takes over the refusal message: EnsureCanWrite now names the move instead
        // of the missing activation.
        licence.SetMoved(true);
        Assert.True(licence.IsMoved);
        Assert.Contains("moved to GalvoTro Accounting", Assert.Throws<InvalidOperationException>(licence.EnsureCanWrite).Message);
        // Clearing the flag brings back the not-activated message, so writes stay refused either
        // way.
        licence.SetMoved(false);
        Assert.Equal("This copy is not activated.", Assert.Throws<InvalidOperationException>(licence.EnsureCanWrite).Message);
    }

    [Fact]
    public async Task Orders_ListAndShowTheStoredBill()
    {
        var s = await _shop.SeedAsync();
        var orders = _shop.Get<OrderService>();

        // The lower-case search "ravi" finds the credit bill, so the search ignores case; the cash
        // bill is filtered out.
        var found = Assert.Single(await orders.ListAsync(_shop.Today, _shop.Today, "ravi"));
        Assert.Equal(("M1/25-26/00001", 236m, 236m, false), (found.DocumentNo, found.GrandTotal, found.Balance, found.Cancelled));
        // With no search text both of today's seeded bills are listed.
        Assert.Equal(2, (await orders.ListAsync(_shop.Today, _shop.Today)).Count);

        // Before any print the bill reads "Completed". The company's state code 27 is rendered as
        // a state name plus code, and its city becomes the address.
        var bill = (await orders.GetBillAsync(s.CreditBill))!;
        Assert.Equal(("Completed", "Ravi Kumar", "Maharashtra, Code : 27", "Pune"), (bill.Status, bill.CustomerName, bill.CompanyState, bill.CompanyAddress));
        // Tax is 36 on the 200 taxable amount. The whole 236 is on credit because nothing was
        // paid.
        Assert.Equal((236m, 36m, 236m), (bill.GrandTotal, bill.TotalTax, bill.CreditAmount));
        var line = Assert.Single(bill.Lines);
        Assert.Equal((2m, 100m, 236m), (line.Quantity, line.Rate, line.Net));
        Assert.Empty(bill.Payments);

        // Once a bill is marked printed, later reads show it as "Duplicate".
        await orders.MarkPrintedAsync(s.CreditBill);
        Assert.Equal("Duplicate", (await orders.GetBillAsync(s.CreditBill))!.Status);
    }

    [Fact]
    public async Task QuickOrder_DraftIsKept_AndPricedLikeTheBill()
    {
        await _shop.SeedAsync();
        var settings = _shop.Get<SettingsService>();
        var draft = new OrderDraft { Lines = [new OrderLine { ProductId = 1, Name = "Sugar 1kg", Quantity = 2, Rate = 118, TaxPercent = 18 }] };
        // The quick-order draft is stored as JSON under its settings key, the same store the
        // settings themselves use.
        await settings.SetValueAsync(SettingsService.DraftKey, JsonSerializer.Serialize(draft));

        // The id set on the draft survives the JSON round trip, and the priced total below is
        // worked out from the draft that was read back.
        var kept = JsonSerializer.Deserialize<OrderDraft>((await settings.GetValueAsync(SettingsService.DraftKey))!)!;
        Assert.Equal(draft.ClientRequestId, kept.ClientRequestId);
        var shop = (await settings.GetCompanyAsync())!;
        var total = OrderService.Calculate(kept, shop, await settings.GetAsync());
        // Prices include tax by default: 236 holds 200 taxable and 18 % split into CGST and SGST.
        Assert.Equal((200m, 18m, 18m, 0m, 236m), (total.Taxable, total.Cgst, total.Sgst, total.Igst, total.GrandTotal));
        // Customer state 29 differs from the company's state 27, so the sale is inter-state and
        // the whole 36 of tax goes to IGST; default settings are used here.
        Assert.Equal(36m, OrderService.Calculate(new OrderDraft { Lines = kept.Lines, CustomerStateId = 29 }, shop, new ShopSettings()).Igst);
    }

    [Fact]
    public async Task ItemsCustomersVendors_SearchTheStoredRecords()
    {
        var s = await _shop.SeedAsync();
        var items = _shop.Get<ProductService>();
        // The search matches the barcode text, and the result carries the computed stock alongside
        // the product.
        var sugar = Assert.Single(await items.SearchAsync("890100"));
        // Opening 10, sold 2, bought 5.
        Assert.Equal((s.Sugar, 13m), (sugar.Product.Id, sugar.Stock));
        Assert.Equal(2, (await items.SearchAsync(null)).Count);
        // The name check trims spaces and ignores case, so " sugar 1KG " clashes with the stored
        // "Sugar 1kg".
        Assert.True(await items.NameExistsAsync(" sugar 1KG ", 0));
        // Passing the product's own id leaves it out of the check, so re-saving a product under
        // its unchanged name is not a clash.
        Assert.False(await items.NameExistsAsync("Sugar 1kg", s.Sugar));

        // Customer search matches a fragment of the phone number.
        Assert.Equal("Ravi Kumar", Assert.Single(await _shop.Get<CustomerService>().SearchAsync("98765")).LegalName);
        Assert.Equal(2, (await _shop.Get<CustomerService>().SearchAsync()).Count);
        Assert.Equal("Metro Wholesale", Assert.Single(await _shop.Get<VendorService>().SearchAsync("metro")).LegalName);
    }

    [Fact]
    public async Task PurchasesAndMoney_ShowWhatIsDue()
    {
        var s = await _shop.SeedAsync();
        var purchases = _shop.Get<PurchaseService>();
        Assert.Equal("Metro Wholesale", Assert.Single(await purchases.ListAsync(_shop.Today, _shop.Today)).Vendor);
        // The vendor bill number check trims spaces and ignores case, so " inv-1 " matches the
        // stored "INV-1".
        Assert.True(await purchases.VendorBillExistsAsync(s.Vendor, " inv-1 "));
        Assert.False(await purchases.VendorBillExistsAsync(s.Vendor, "INV-2"));

        var money = _shop.Get<MoneyService>();
        // Only the credit bill leaves anything owed. The fully paid cash bill adds no receivable,
        // so there is a single party with 236 over one bill.
        var owed = Assert.Single(await money.DueAsync(MoneyService.Receipt));
        Assert.Equal((s.Ravi, 236m, 1), (owed.PartyId, owed.Balance, owed.Bills));
        // Money owed to the vendor is the credit purchase of 590.
        Assert.Equal(590m, Assert.Single(await money.DueAsync(MoneyService.Payment)).Balance);
        // No receipt has been recorded, so the receipt list is empty even though 236 is due.
        Assert.Empty(await money.ListAsync(MoneyService.Receipt));
    }

    [Fact]
    public async Task Dashboard_AddsUpTheStoredBills()
    {
        var s = await _shop.SeedAsync();
        var insights = _shop.Get<InsightsService>();
        var board = await insights.DashboardAsync();
        // Today's sale is 236 + 50 = 286 over both bills; to receive is the 236 credit balance and
        // to pay the 590 purchase.
        Assert.Equal((286m, 2, 236m, 590m), (board.TodaySale, board.TodayBills, board.ToReceive, board.ToPay));
        // The last entry of the daily series is today, holding the same 286.
        Assert.Equal(286m, board.Days[^1].Sale);
        // The sugar line leads on both amount (236 against 50) and quantity (2 against 1).
        Assert.Equal("Sugar 1kg", board.Top[0].Name);
        Assert.Contains(s.Sugar, (await insights.FrequentItemsAsync()).Select(p => p.Id));
        // The last rate for this customer and item comes from the credit bill line at 100.
        Assert.Equal(100m, await insights.LastRateAsync(s.Ravi, s.Sugar));
    }

    [Fact]
    public async Task Reports_RunOnTheStoredData()
    {
        await _shop.SeedAsync();
        var reports = _shop.Get<ReportService>();
        // Every listed report must run on the seeded data and render to CSV without throwing.
        foreach (var def in ReportService.All)
            Assert.NotNull((await reports.RunAsync(def.Key, _shop.Today, _shop.Today)).ToCsv());

        // The bills report has one row per seeded bill, and its totals hold the 286 formatted to
        // two decimals.
        var bills = await reports.RunAsync("bills", _shop.Today, _shop.Today);
        Assert.Equal(2, bills.Rows.Count);
        Assert.Contains("286.00", bills.Totals!);
        var stock = await reports.RunAsync("stock", _shop.Today, _shop.Today);
        // In stock rows, column 1 is the item name and column 2 the quantity: 10 opening, minus 2
        // sold, plus 5 bought.
        Assert.Contains(stock.Rows, r => r[1] == "Sugar 1kg" && r[2] == "13");
        Assert.Contains("Ravi Kumar", (await reports.RunAsync("receivable", _shop.Today, _shop.Today)).ToCsv());
    }

    [Fact]
    public async Task Health_ChecksTheDatabase_AndKeepsTheActivity()
    {
        var health = _shop.Get<HealthService>();
        var report = await health.RunAsync();
        // The health run needs no seed: the empty keyed database is enough for the Database item
        // to be Good.
        Assert.Equal(HealthState.Good, report.Items.Single(i => i.Name == "Database").State);
        Assert.Contains(report.Items, i => i.Name == "Disk space");
        // Without a usable licence the shop's own data is not checked or repaired.
        Assert.DoesNotContain(report.Items, i => i.Name == "Bill numbers");

        // The run above left no activity entry of its own, so after this record the list holds
        // exactly one.
        await health.RecordAsync("Fixed", "Printer", "Printer is back.");
        var entry = Assert.Single(await health.ActivityAsync());
        Assert.Equal(("Fixed", "Printer"), (entry.Level, entry.Area));
        // The support bundle is written as a zip under the given folder, and its path is returned.
        string zip = await health.SupportBundleAsync(Path.Combine(_shop.Root, "support"), "1.0.0");
        Assert.True(File.Exists(zip));
    }

    [Fact]
    public async Task Backup_SafetyCopyAndPasswordBackup_RestoreTheData()
    {
        var s = await _shop.SeedAsync();
        var backup = _shop.Get<BackupService>();
        var database = _shop.Get<MiniDatabase>();
        // A safety copy is a full database file that passes the same keyed check as the live one.
        string copy = await backup.SafetyCopyAsync();
        Assert.Equal("ok", await database.CheckFileAsync(copy));

        // A too-short recovery password is refused with ArgumentException before any backup can
        // use it.
        Assert.Throws<ArgumentException>(() => backup.SetRecoveryPassword("short"));
        backup.SetRecoveryPassword("open sesame 42");
        string folder = Path.Combine(_shop.Root, "pendrive");
        // The portable backup is encrypted with the recovery password, and the time it was taken
        // is kept in the backup settings.
        string file = await backup.PortableBackupAsync(folder);
        Assert.NotNull((await backup.GetSettingsAsync()).LastPortableUtc);

        await RemoveSugarAsync();
        // Restoring the copy taken before the delete brings both products back.
        await backup.RestoreSafetyCopyAsync(copy);
        Assert.Equal(2, await CountProductsAsync());
        // The restore first took a safety copy of the data it replaced, the newest one listed.
        await Task.Delay(1100);
        await backup.RestoreSafetyCopyAsync(backup.SafetyCopies()[0].Path);
        Assert.Equal(1, await CountProductsAsync());

        await RemoveSugarAsync();
        // The replaced database is kept under a name stamped to the second: the next restore waits for a new one.
        await Task.Delay(1100);
        // A wrong password fails before the live database is replaced; the count stays at 1.
        await Assert.ThrowsAsync<InvalidOperationException>(() => backup.RestorePortableAsync(file, "wrong password"));
        Assert.Equal(1, await CountProductsAsync());
        await backup.RestorePortableAsync(file, "open sesame 42");
        Assert.Equal(2, await CountProductsAsync());

        // Each helper opens and disposes its own context, so no connection stays open across a
        // restore that replaces the database file.
        async Task RemoveSugarAsync()
        {
            await using var db = await database.OpenAsync();
            // ExecuteDeleteAsync removes the row in SQL without loading it; this is a hard delete,
            // so the total product count drops.
            await db.Products.Where(p => p.Id == s.Sugar).ExecuteDeleteAsync();
        }
        async Task<int> CountProductsAsync()
        {
            await using var db = await database.OpenAsync();
            return await db.Products.CountAsync();
        }
    }

    [Fact]
    public async Task Move_WritesAPasswordProtectedMigrationFile()
    {
        await _shop.SeedAsync();
        var migration = _shop.Get<MigrationService>();
        string folder = Path.Combine(_shop.Root, "move");
        // A short migration password is refused with ArgumentException before anything is written.
        await Assert.ThrowsAsync<ArgumentException>(() => migration.ExportAsync(folder, "short", false));

        var summary = await migration.ExportAsync(folder, "long enough", true);
        // The summary reports two parties, two items and three bill rows, plus the 236 receivable
        // and the 590 payable.
        Assert.Equal((2, 2, 3, 236m, 590m), (summary.Parties, summary.Items, summary.BillRows, summary.ToReceive, summary.ToPay));
        string text = Encoding.UTF8.GetString(File.ReadAllBytes(summary.Path));
        // The file begins with a fixed text marker. The customer's name does not appear in it, so
        // the records are not stored as plain text.
        Assert.StartsWith("DPMMIG1", text);
        Assert.DoesNotContain("Ravi", text);
    }

    [Fact]
    public async Task RollBillPdf_IsOnePage()
    {
        var s = await _shop.SeedAsync();
        // The settings ask for the 80 paper size and send the PDF into this test's own folder.
        await _shop.Get<SettingsService>().SetValueAsync("settings", JsonSerializer.Serialize(new ShopSettings { Paper = "80", PdfFolder = Path.Combine(_shop.Root, "pdf") }));
        // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so the
        // host can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string address = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        // The 90-second token bounds the host, the wait loops and the shutdown, so a hung browser
        // cannot stall the run.
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(90));
        // The app on its host, with headless Chromium as its web view (the page that prints the PDF).
        var host = MauiHost.BrowserHost.RunAsync(() => _shop.App, ["--urls=" + address, $"--HOST_DATA={_shop.Root}/host",
            "--applicationName=GalvoTro.Accounting.MiniBilling"], stop.Token);
        using var http = new HttpClient();
        while (!(await http.GetAsync(address, stop.Token).ContinueWith(t => t.IsCompletedSuccessfully))) await Task.Delay(100, stop.Token);
        // Port 0 and a private profile folder keep this browser apart from any other running
        // instance.
        using var browser = Process.Start("/usr/bin/chromium", ["--headless", "--no-sandbox", "--remote-debugging-port=0", $"--user-data-dir={_shop.Root}/browser", address])!;
        try
        {
            // Until the page is up (past "Loading…" and "Getting your shop ready…").
            while (BillOutput.WebView is not { } view || await view.CoreWebView2.ExecuteScriptAsync("!document.querySelector('.loading')") != "true")
                await Task.Delay(100, stop.Token);
            // The file is read as Latin-1 so that each byte maps to one character, which lets a
            // regex scan the raw PDF.
            string pdf = File.ReadAllText(await _shop.Get<BillOutput>().SavePdfAsync(s.CreditBill), Encoding.Latin1);
            // \b keeps "/Type /Pages" from matching, so exactly one page object means the roll
            // bill fits one page.
            Assert.Single(Regex.Matches(pdf, @"/Type\s*/Page\b"));
        }
        finally
        {
            // Killing the whole process tree removes the browser's child processes; the host is
            // then cancelled and awaited, so it shuts down before the test ends.
            browser.Kill(true);
            stop.Cancel();
            await host;
        }
    }

    [Fact]
    public async Task PinSettingsAndUpi_AreKeptInTheDatabase()
    {
        var pins = _shop.Get<PinService>();
        // Before any PIN is set, "0000" verifies.
        Assert.True(await pins.VerifyAsync("0000"));
        // A two-digit PIN is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => pins.SetAsync("12"));
        await pins.SetAsync("1234");
        Assert.True(await pins.IsSetAsync());
        Assert.True(await pins.VerifyAsync("1234"));
        Assert.False(await pins.VerifyAsync("9999"));

        var settings = _shop.Get<SettingsService>();
        // With no stored settings the number prefix falls back to "M1".
        Assert.Equal("M1", (await settings.GetAsync()).NumberPrefix);
        // Settings are read from the JSON stored under the "settings" key, so writing that value
        // changes what GetAsync returns.
        await settings.SetValueAsync("settings", JsonSerializer.Serialize(new ShopSettings { NumberPrefix = "A2", StockEnabled = true }));
        Assert.Equal(("A2", true), ((await settings.GetAsync()).NumberPrefix, (await settings.GetAsync()).StockEnabled));

        await settings.SetValueAsync("upi", JsonSerializer.Serialize(new UpiSettings { UpiId = "asha@okbank" }));
        var upi = await _shop.Get<UpiService>().GetAsync();
        // The QR data carries the stored UPI id, the company name as payee, and the 236 amount.
        var qr = UpiService.QrFor(upi, 236m, "Asha Stores")!;
        Assert.Equal(("asha@okbank", "Asha Stores", true), (qr.UpiId, qr.PayeeName, qr.HasAmount));
    }
}
