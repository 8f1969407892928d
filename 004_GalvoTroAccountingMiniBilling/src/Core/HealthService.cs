/*
 * Runs a fixed sequence of start-up checks, each returning a HealthItem, and repairs what it can:
 * bill-number counters, credit-bill balances, stock for cancelled bills, the PDF folder, the
 * safety copy and the portable backup. RunAsync allows one run at a time and turns any check that
 * throws into an Attention item, so the remaining checks still run. Shop-data checks run only once
 * the database is sound and set-up is done. Fixed and Critical findings are then recorded, the
 * report is kept in Last and Changed is raised. SupportBundleAsync packs that report and the log
 * files into a zip.
 */
using System.Diagnostics;
using System.IO.Compression;
using GalvoTro.Accounting.Model;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Keeps the software running on its own. At start-up it checks the database,
/// the safety copy, the bill-number counters, the stock records, the PDF
/// folder, the printer and the subscription — and repairs what it safely can.
/// Anything it cannot repair in a shop's favour is shown to the owner in
/// plain words, with a button to fix it.
/// </summary>
public sealed class HealthService
{
    private MiniDatabase _database;
    private BackupService _backup;
    private SettingsService _settings;
    private LicenceService _licence;
    private IPlatformProbe _platform;
    private FileLog _log;
    /// <summary>
    /// Allows only one RunAsync at a time; a second caller waits until the first has stored its
    /// report and released the slot.
    /// </summary>
    private readonly SemaphoreSlim _running = new(1, 1);

    public HealthService(MiniDatabase database, BackupService backup, SettingsService settingsService, LicenceService licence, IPlatformProbe platform, FileLog log)
    {
        _database = database;
        _backup = backup;
        _settings = settingsService;
        _licence = licence;
        _platform = platform;
        _log = log;
    }

    /// <summary>
    /// Null until the first RunAsync completes; SupportBundleAsync reuses it rather than running
    /// the checks again.
    /// </summary>
    public HealthReport? Last { get; private set; }
    public event Action? Changed;

    public async Task<HealthReport> RunAsync(CancellationToken ct = default)
    {
        // The wait sits outside the try, so a wait cancelled through ct throws without releasing a
        // slot it never took.
        await _running.WaitAsync(ct);
        try
        { 
        List<HealthItem> list = new List<HealthItem>();
       
        // Wraps each check: an exception is written to the file log and becomes an Attention item
        // named after the check, so one failure never stops the later checks.
        async Task one(string name, Func<Task<HealthItem>> check)
        {
            try
            {
                list.Add(await check());
            }
            catch (Exception ex)
            {
                _log.Error("Health", ex);
                list.Add(new HealthItem(name, HealthState.Attention, "This check could not finish: " + ex.Message));
            }
        }

        // Runs first so that list[0] is the database result. A check that throws yields Attention,
        // not Critical, which still counts as sound.
        await one("Database", () => CheckDatabaseAsync(ct));
        // Everything below needs a working database.
        bool sound = list[0].State != HealthState.Critical;
        // Shop data only exists once set-up has been done — checking it
        // before that would drive the owner into an empty set-up screen.
        bool ready = sound && _licence.IsUsable && await _settings.GetCompanyAsync(ct) != null;
        if (ready)
        {
            await one("Safety copy", () => CheckSafetyCopyAsync(ct));
            await one("Bill numbers", () => CheckBillNumbersAsync(ct));
            await one("Balances", () => CheckBalancesAsync(ct));
            await one("Stock records", () => CheckStockRecordsAsync(ct));
            await one("PDF folder", () => CheckPdfFolderAsync(ct));
            await one("Printer", () => CheckPrinterAsync(ct));
            await one("Password backup", () => CheckPasswordBackupAsync(ct));
        }
        // Disk space and the subscription are checked even before set-up, since neither reads shop
        // data.
        await one("Disk space", CheckDiskSpaceAsync);
        if (_licence.Status.State != LicenceState.NotActivated)
            await one("Subscription", CheckSubscriptionAsync);

        // Keeps the file log to the last 14 days on every run.
        _log.Trim(keepDays: 14);
        // Only Fixed and Critical findings go to the Activity page. Passing sound as toDatabase
        // keeps activity rows away from a database found damaged, while the file log still gets
        // every line.
        foreach (HealthItem row in list.Where(i => i.State == HealthState.Fixed || i.State == HealthState.Critical))
            await RecordAsync(row.State == HealthState.Fixed ? "Fixed" : "Error", row.Name, row.Detail, sound);

        Last = new HealthReport(DateTime.Now, list);
        Changed?.Invoke();
        return Last;
        }
        finally { _running.Release(); }
    }

    /// <summary>
    /// Initialises the database, then checks the live file. Only the exact result "ok" counts as
    /// healthy; any other text is shown to the owner and points to the Restore page.
    /// </summary>
    private async Task<HealthItem> CheckDatabaseAsync(CancellationToken ct)
    {
        await _database.InitialiseAsync(ct);
        string result = await _database.CheckFileAsync(_database.DatabasePath, null, ct);
        return result == "ok"
            ? new HealthItem("Database", HealthState.Good, "Readable and consistent.")
            : new HealthItem("Database", HealthState.Critical, "Damage found: " + result + ". Restore the latest safety copy.", "/backup", "Restore");
    }

    /// <summary>
    /// Reuses the first listed safety copy only if it was taken in the last 20 hours and its file
    /// checks "ok". For example, a copy taken 21 hours ago triggers a fresh copy, reported as
    /// Fixed.
    /// </summary>
    private async Task<HealthItem> CheckSafetyCopyAsync(CancellationToken ct)
    {
        BackupFile? latest = _backup.SafetyCopies().FirstOrDefault();
        if (latest != null && latest.Taken > DateTime.Now.AddHours(-20) && await _database.CheckFileAsync(latest.Path, null, ct) == "ok")
            return new HealthItem("Safety copy", HealthState.Good, $"Taken {latest.Taken:dd MMM, HH:mm}.");

        await _backup.SafetyCopyAsync(ct);
        return new HealthItem("Safety copy", HealthState.Fixed, "A fresh copy of your data was taken.");
    }

    private async Task<HealthItem> CheckBillNumbersAsync(CancellationToken ct)
    {
        await using MiniDbContext db = await _database.OpenAsync(ct);
        List<string> used = await db.SalesInvoices.AsNoTracking().Select(i => i.DocumentNo).ToListAsync(ct);
        List<NumberSeries> series = await db.NumberSeries.ToListAsync(ct);
        int changed = 0;
        // Bill numbers are read as prefix/year/number. With "S/X/7" and "S/X/12" the group (S, X)
        // has highest 12. A missing counter is created at 12, and a counter at 9 is raised to 12.
        // Numbers without three parts or with a non-numeric last part are ignored.
        foreach (var group in used.Select(n => n.Split('/'))
                                  .Where(p => p.Length == 3 && int.TryParse(p[2], out _))
                                  .GroupBy(p => (p[0], p[1])))
        {
            // int.Parse cannot fail here because the filter above already parsed the same part.
            int highest = group.Max(p => int.Parse(p[2]));
            NumberSeries? counter = series.FirstOrDefault(s => s.Prefix == group.Key.Item1 && s.FinancialYear == group.Key.Item2);
            if (counter == null)
            {
                db.NumberSeries.Add(new NumberSeries { Prefix = group.Key.Item1, FinancialYear = group.Key.Item2, LastNumber = highest });
                changed++;
            }
            else if (counter.LastNumber < highest)
            {
                counter.LastNumber = highest;
                changed++;
            }
        }

        if (changed == 0)
            return new HealthItem("Bill numbers", HealthState.Good, "The next number is free.");

        // The series list is tracked, so the raised LastNumber values are saved here together with
        // any new counters.
        await db.SaveChangesAsync(ct);
        return new HealthItem("Bill numbers", HealthState.Fixed, "The next bill number was moved past the numbers already used.");
    }

    private async Task<HealthItem> CheckBalancesAsync(CancellationToken ct)
    {
        await using MiniDbContext db = await _database.OpenAsync(ct);
        // Only allocations from receipts that are not cancelled count as money received.
        var received = await (from a in db.MoneyAllocations
                              join e in db.MoneyEntries on a.MoneyEntryId equals e.Id
                              where !e.IsCancelled && e.Kind == "Receipt"
                              select new { a.InvoiceId, a.Amount }).ToListAsync(ct);
        Dictionary<int, decimal> paid = received.GroupBy(x => x.InvoiceId).ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));

        // Receipts are taken as the source of truth for posted credit bills. For GrandTotal 1000
        // with receipts of 300 and 200, PaidAmount becomes 500 and BalanceAmount 500. A bill with
        // no receipts gets 0 paid and its full total as balance.
        List<SalesInvoice> credit = await db.SalesInvoices.Where(i => i.DocumentStatus == "Posted" && i.PaymentMode == "Credit").ToListAsync(ct);
        int corrected = 0;
        foreach (SalesInvoice invoice in credit)
        {
            decimal amount = paid.GetValueOrDefault(invoice.Id);
            if (invoice.PaidAmount != amount || invoice.BalanceAmount != invoice.GrandTotal - amount)
            {
                invoice.PaidAmount = amount;
                invoice.BalanceAmount = invoice.GrandTotal - amount;
                corrected++;
            }
        }

        if (corrected == 0)
            return new HealthItem("Balances", HealthState.Good, "Credit bills agree with the money received.");

        await db.SaveChangesAsync(ct);
        return new HealthItem("Balances", HealthState.Fixed, $"{corrected} credit bill balance(s) were corrected from the receipts.");
    }

    private async Task<HealthItem> CheckStockRecordsAsync(CancellationToken ct)
    {
        await using MiniDbContext db = await _database.OpenAsync(ct);
        List<int> cancelled = await db.SalesInvoices.AsNoTracking()
            .Where(i => i.DocumentStatus == "Cancelled")
            .Select(i => i.Id)
            .ToListAsync(ct);
        // The id list is sent into the query, so only Sale and SaleCancel moves of cancelled bills
        // are loaded, and deleted ones are skipped.
        List<StockTransaction> moves = await db.StockTransactions.AsNoTracking()
            .Where(s => cancelled.Contains(s.ReferenceDocumentId) && (s.TransactionType == "Sale" || s.TransactionType == "SaleCancel") && !s.IsDeleted)
            .ToListAsync(ct);
        // Per bill and product, a sale and its full reversal sum to zero, whatever sign a sale is
        // stored with. A non-zero sum means the reversal is missing or partial.
        var missing = moves.GroupBy(s => (s.ReferenceDocumentId, s.ProductId))
                           .Where(g => g.Sum(s => s.Quantity) != 0)
                           .ToList();

        if (missing.Count == 0)
            return new HealthItem("Stock records", HealthState.Good, "Stock movements are complete.");

        // Each added SaleCancel carries the negated sum, so a net of -3 gets a +3 row dated today,
        // bringing the group back to zero.
        db.StockTransactions.AddRange(missing.Select(g => new StockTransaction
        {
            ProductId = g.Key.ProductId,
            ReferenceDocumentId = g.Key.ReferenceDocumentId,
            TransactionType = "SaleCancel",
            TransactionDate = DateOnly.FromDateTime(DateTime.Today),
            Quantity = -g.Sum(s => s.Quantity)
        }));
        await db.SaveChangesAsync(ct);
        return new HealthItem("Stock records", HealthState.Fixed, $"Stock of {missing.Count} cancelled line(s) was returned.");
    }

    private async Task<HealthItem> CheckPdfFolderAsync(CancellationToken ct)
    {
        ShopSettings settings = await _settings.GetAsync(ct);
        // A blank setting means the platform's default folder.
        string folder = string.IsNullOrWhiteSpace(settings.PdfFolder) ? _platform.DefaultPdfFolder : settings.PdfFolder;
        if (Writable(folder))
            return new HealthItem("PDF folder", HealthState.Good, folder);

        // When the default itself cannot be written there is no setting to clear, so the owner is
        // asked to pick a folder.
        if (string.IsNullOrWhiteSpace(settings.PdfFolder))
            return new HealthItem("PDF folder", HealthState.Attention, "Cannot write to " + folder + ".", "/settings", "Choose folder");

        // Clearing the custom folder makes PDFs fall back to the default. The company passed to
        // SaveAsync exists here, because this check runs only after set-up.
        settings.PdfFolder = null;
        await _settings.SaveAsync(await _settings.GetCompanyAsync(ct), settings, ct);
        return new HealthItem("PDF folder", HealthState.Fixed, folder + " was not available, so PDFs now go to " + _platform.DefaultPdfFolder + ".");
    }

    private async Task<HealthItem> CheckPrinterAsync(CancellationToken ct)
    {
        ShopSettings settings = await _settings.GetAsync(ct);
        if (string.IsNullOrWhiteSpace(settings.ThermalPrinter))
            return new HealthItem("Printer", HealthState.Good, "Printing through the Windows print window.");

        // A missing printer is reported but the setting is kept, so printing goes back to it once
        // the printer is installed again.
        return _platform.Printers().Contains(settings.ThermalPrinter)
            ? new HealthItem("Printer", HealthState.Good, settings.ThermalPrinter)
            : new HealthItem("Printer", HealthState.Attention, "'" + settings.ThermalPrinter + "' is not installed. Bills open in the Windows print window until it is back.", "/settings", "Change printer");
    }

    private async Task<HealthItem> CheckPasswordBackupAsync(CancellationToken ct)
    {
        if (!_backup.HasRecoveryPassword)
            return new HealthItem("Password backup", HealthState.Attention, "Not set up. If this PC fails, your data cannot be recovered.", "/backup", "Set up");

        BackupSettings prefs = await _backup.GetSettingsAsync(ct);
        // An extra folder with no portable backup in the last 20 hours gets one written now. Times
        // are compared in UTC and shown in local time.
        if (!string.IsNullOrWhiteSpace(prefs.ExtraFolder)
            && (prefs.LastPortableUtc == null || prefs.LastPortableUtc < DateTime.UtcNow.AddHours(-20)))
        {
            if (!Writable(prefs.ExtraFolder))
                return new HealthItem("Password backup", HealthState.Attention, prefs.ExtraFolder + " is not available. Connect the drive.", "/backup", "Check folder");

            await _backup.PortableBackupAsync(prefs.ExtraFolder, ct);
            return new HealthItem("Password backup", HealthState.Fixed, "Today's backup was written to " + prefs.ExtraFolder + ".");
        }

        // Without an extra folder nothing is written; the check only asks whether a portable
        // backup was taken within 7 days.
        return prefs.LastPortableUtc is DateTime last && last > DateTime.UtcNow.AddDays(-7)
            ? new HealthItem("Password backup", HealthState.Good, $"Last taken {last.ToLocalTime():dd MMM, HH:mm}.")
            : new HealthItem("Password backup", HealthState.Attention, "No backup outside this app in the last 7 days.", "/backup", "Back up now");
    }

    private Task<HealthItem> CheckDiskSpaceAsync()
    {
        // Free bytes on the drive holding the database folder, divided by 1048576 and floored to
        // whole MB.
        long freeMb = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_database.Folder))!).AvailableFreeSpace / 1048576;
        // Below 100 MB is Critical, 100 to 499 is Attention, and 500 or more is Good. For example,
        // 2560 MB shows as "2.5 GB free."
        return Task.FromResult(freeMb < 500
            ? new HealthItem("Disk space", freeMb < 100 ? HealthState.Critical : HealthState.Attention, $"Only {freeMb} MB free on the data drive.")
            : new HealthItem("Disk space", HealthState.Good, $"{freeMb / 1024d:0.#} GB free."));
    }

    private Task<HealthItem> CheckSubscriptionAsync()
    {
        LicenceStatus status = _licence.Status;
        // An Active licence with more than 15 days left is Good. Active with 15 days or fewer, or
        // Grace, asks for renewal, and any other state is Critical. A Critical subscription does
        // not change the sound flag in RunAsync.
        return Task.FromResult(status.State switch
        {
            LicenceState.Active when status.DaysLeft > 15 => new HealthItem("Subscription", HealthState.Good, status.Message),
            LicenceState.Active or LicenceState.Grace => new HealthItem("Subscription", HealthState.Attention, status.Message, "/subscription", "Renew"),
            _ => new HealthItem("Subscription", HealthState.Critical, status.Message, "/subscription", "Fix"),
        });
    }

    /// <summary>
    /// Creates the folder if needed, then writes and deletes an empty test file. Only the listed
    /// exception types give false; any other propagates to the caller.
    /// </summary>
    private static bool Writable(string folder)
    {
        try
        {
            Directory.CreateDirectory(folder);
            string test = Path.Combine(folder, ".write-test");
            File.WriteAllText(test, "");
            File.Delete(test);
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            return false;
        }
    }

    /// <summary>Writes to the file log and, where the database works, to the Activity page.</summary>
    public async Task RecordAsync(string level, string area, string message, bool toDatabase = true, CancellationToken ct = default)
    {
        _log.Write(level, area, message);
        // A failed database write is logged to the file and not thrown, so RunAsync carries on
        // past it.
        if (!toDatabase) return;
        try
        {
            await using MiniDbContext db = await _database.OpenAsync(ct);
            // Messages longer than 400 characters are cut to their first 400.
            db.ActivityLogs.Add(new ActivityLog { Level = level, Area = area, Message = message.Length > 400 ? message[..400] : message });
            await db.SaveChangesAsync(ct);
        }
        catch (Exception ex)
        {
            _log.Error("Activity", ex);
        }
    }

    public async Task<List<ActivityLog>> ActivityAsync(int take = 60, CancellationToken ct = default)
    {
        await using MiniDbContext db = await _database.OpenAsync(ct);
        // Returns the newest rows first, ordered by Id, 60 by default.
        return await db.ActivityLogs.AsNoTracking().OrderByDescending(a => a.Id).Take(take).ToListAsync(ct);
    }

    /// <summary>
    /// Everything support needs to find what went wrong here:
    /// the health findings and the rolling logs. No work documents — none of
    /// them are ever needed for diagnosis, and the shop's own safety copies
    /// stay where they were put.
    /// </summary>
    public async Task<string> SupportBundleAsync(string folder, string appVersion, CancellationToken ct = default)
    {
        // Uses the stored report if there is one; otherwise a full run happens first, waiting on
        // the same single-run slot.
        HealthReport report = Last ?? await RunAsync(ct);
        Directory.CreateDirectory(folder);
        // Named to the second; ZipFile.Open in Create mode fails if a file with that name already
        // exists.
        string path = Path.Combine(folder, $"MiniBilling-support-{DateTime.Now:yyyyMMdd-HHmmss}.zip");
        using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
        {
            using StreamWriter writer = new StreamWriter(zip.CreateEntry("health.txt").Open());
            // The braces dispose the writer and close the health.txt entry before any log entry is
            // created, since a zip being created allows only one open entry at a time.
            writer.WriteLine($"Mini Billing {appVersion}  {DateTime.Now:yyyy-MM-dd HH:mm}  {Environment.OSVersion}");
            foreach (HealthItem item in report.Items)
                writer.WriteLine($"{item.State,-9} {item.Name}: {item.Detail}");
        }
        // Without a log folder the bundle holds only health.txt. Log files are opened with
        // FileShare.ReadWrite so files the log still has open can be copied.
        if (Directory.Exists(_log.Folder))
        {
            foreach (string log in Directory.GetFiles(_log.Folder, "*.log"))
            {
                using FileStream source = new(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using Stream entry = zip.CreateEntry("logs/" + Path.GetFileName(log)).Open();
                await source.CopyToAsync(entry, ct);
            }
        }
        return path;
    }
}
