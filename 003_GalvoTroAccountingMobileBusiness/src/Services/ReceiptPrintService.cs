/*
 * Stores receipt-printer settings in app preferences and sends ESC/POS bytes from EscPosReceipt
 * straight to a Windows printer through the spooler, falling back to the server's A4 invoice PDF
 * for bills. ReceiptPrintService reads PosSettings fresh on each call, checks that a printer name
 * is set, builds the bytes, and hands them to RawPrinter.Send on a thread-pool thread. If a bill's
 * thermal print fails or no printer is named, the fallback is on, and the bill has a server
 * invoice id, it downloads the PDF, writes it to the cache directory and opens it in the default
 * viewer. Most failures come back as a PrintOutcome carrying a message for the user.
 */
using System.Text;
using System.Runtime.InteropServices;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Receipt printer settings, kept in the app's preferences.
/// </summary>
public sealed class PosSettings
{
    /// <summary>
    /// Every preference key starts with this prefix, so changing it makes all saved settings read
    /// back as their defaults.
    /// </summary>
    private const string K = "pos.";

    public string PrinterName
    {
        get => Preferences.Default.Get(K + "printer", "");
        set => Preferences.Default.Set(K + "printer", value ?? "");
    }

    /// <summary>Only 58 mm and 80 mm rolls are known; anything else reads as 80 mm.</summary>
    public int PaperWidthMm
    {
        // Normalised both ways: a stored 76 reads as 80, and setting 58 stores 58 while setting
        // anything else stores 80.
        get => Preferences.Default.Get(K + "paper", 80) == 58 ? 58 : 80;
        set => Preferences.Default.Set(K + "paper", value == 58 ? 58 : 80);
    }

    /// <summary>
    /// Characters per receipt line, passed to every EscPosReceipt builder: 58 mm gives 32 columns,
    /// 80 mm gives 48.
    /// </summary>
    public int Columns => PaperWidthMm == 58 ? 32 : 48;

    /// <summary>
    /// This setting, the drawer setting and the PDF fallback all default to on until the user turns
    /// them off.
    /// </summary>
    public bool AutoPrint
    {
        get => Preferences.Default.Get(K + "autoprint", true);
        set => Preferences.Default.Set(K + "autoprint", value);
    }

    public bool OpenDrawerOnCash
    {
        get => Preferences.Default.Get(K + "drawer", true);
        set => Preferences.Default.Set(K + "drawer", value);
    }

    public bool PdfFallback
    {
        get => Preferences.Default.Get(K + "pdf", true);
        set => Preferences.Default.Set(K + "pdf", value);
    }

    public string Footer
    {
        get => Preferences.Default.Get(K + "footer", "Thank you! Visit again.");
        set => Preferences.Default.Set(K + "footer", value ?? "");
    }

    /// <summary>
    /// Only checks that a name is stored, not that the printer exists; a missing printer shows up
    /// later as an OpenPrinter failure in Send.
    /// </summary>
    public bool PrinterConfigured => !string.IsNullOrWhiteSpace(PrinterName);
}

/// <summary>
/// Sends raw bytes to a Windows printer through the spooler, so a USB printer works
/// as well as a networked one.
/// </summary>
internal static class RawPrinter
{
    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error read the spooler's error code after a failed
    /// call, which Send puts into its messages.
    /// </summary>
    [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool OpenPrinter(string name, out nint handle, nint defaults);

    [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
    private static extern bool ClosePrinter(nint handle);

    [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int StartDocPrinter(nint handle, int level, [In] DOCINFO doc);

    [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
    private static extern bool EndDocPrinter(nint handle);

    [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", SetLastError = true)]
    private static extern bool StartPagePrinter(nint handle);

    [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", SetLastError = true)]
    private static extern bool EndPagePrinter(nint handle);

    [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true)]
    private static extern bool WritePrinter(nint handle, byte[] bytes, int count, out int written);

    [DllImport("winspool.drv", EntryPoint = "EnumPrintersW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool EnumPrinters(uint flags, string? name, uint level, nint buffer, uint size, out uint needed, out uint returned);

    [DllImport("winspool.drv", EntryPoint = "GetDefaultPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetDefaultPrinter(StringBuilder buffer, ref int size);

    // Local and connected printers.
    private const uint EnumFlags = 6;

    /// <summary>
    /// The spooler calls must run in order: open, start document, start page, write, end page, end
    /// document, close. The nested finally blocks end the document and close the handle even when a
    /// later step fails and returns early.
    /// </summary>
    public static bool Send(string printerName, byte[] data, out string error)
    {
        error = "";
        if (!OpenPrinter(printerName, out var handle, IntPtr.Zero))
        {
            error = $"Printer '{printerName}' was not found (Windows error {Marshal.GetLastWin32Error()}).";
            return false;
        }
        try
        {
            // StartDocPrinter returns a job id, or zero on failure; level 1 means the DOCINFO
            // class below is read as a DOC_INFO_1.
            if (StartDocPrinter(handle, 1, new DOCINFO()) == 0)
            {
                error = $"Could not start the print job (Windows error {Marshal.GetLastWin32Error()}).";
                return false;
            }
            try
            {
                if (!StartPagePrinter(handle))
                {
                    error = "Could not start the print page.";
                    return false;
                }
                // A short write counts as failure, so a receipt that only partly reached the
                // printer is reported rather than taken as printed.
                var sent = WritePrinter(handle, data, data.Length, out var written) && written == data.Length;
                // The page is ended whether or not the write succeeded, before the document is
                // ended in the finally.
                EndPagePrinter(handle);
                if (!sent)
                    error = $"The printer did not accept the data (Windows error {Marshal.GetLastWin32Error()}).";
                return sent;
            }
            finally { EndDocPrinter(handle); }
        }
        finally { ClosePrinter(handle); }
    }

    /// <summary>
    /// Two-call pattern: the first call with no buffer only reports the byte size needed, then the
    /// second fills an unmanaged buffer of that size with level-4 entries.
    /// </summary>
    public static List<string> List()
    {
        EnumPrinters(EnumFlags, null, 4, IntPtr.Zero, 0, out var needed, out _);
        // A zero size means no printers were found or the first call failed; either way the list
        // is empty.
        if (needed == 0) return new List<string>();
        var buffer = Marshal.AllocHGlobal((int)needed);
        try
        {
            if (!EnumPrinters(EnumFlags, null, 4, buffer, needed, out _, out var count))
                return new List<string>();
            var size = Marshal.SizeOf<PRINTER_INFO_4>();
            var names = new List<string>();
            // Entries sit back to back, so entry i starts at buffer + i × struct size; the names
            // are copied into managed strings before the buffer is freed.
            for (int i = 0; i < count; i++)
                names.Add(Marshal.PtrToStructure<PRINTER_INFO_4>(buffer + i * size).pPrinterName);
            // Sorted case-insensitively so the settings list reads alphabetically regardless of
            // capitalisation.
            return names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }
        finally { Marshal.FreeHGlobal(buffer); }
    }

    /// <summary>
    /// A 260-character buffer; if there is no default printer or the name does not fit, the call
    /// fails and null is returned.
    /// </summary>
    public static string? Default()
    {
        int size = 260;
        var buffer = new StringBuilder(size);
        return GetDefaultPrinter(buffer, ref size) ? buffer.ToString() : null;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private sealed class DOCINFO
    {
        /// <summary>
        /// The RAW data type makes the spooler pass the bytes to the printer unchanged, so ESC/POS
        /// commands are not rendered by a driver; a null output file sends the job to the device
        /// itself.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)] public string pDocName = "POS receipt";
        [MarshalAs(UnmanagedType.LPWStr)] public string? pOutputFile;
        [MarshalAs(UnmanagedType.LPWStr)] public string pDataType = "RAW";
    }

    /// <summary>
    /// Field order and Unicode strings match the spooler's level-4 record, which List reads by
    /// offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct PRINTER_INFO_4
    {
        public string pPrinterName;
        public string pServerName;
        public uint Attributes;
    }
}

/// <summary>
/// Ok with a user-facing message; callers show Message whether the print worked or not.
/// </summary>
public sealed record PrintOutcome(bool Ok, string Message);

/// <summary>
/// Prints a POS bill as ESC/POS bytes to the chosen Windows printer.
///
/// If no printer is configured, or printing fails, falls back to the server's A4
/// invoice PDF so a bill is never lost just because the till's printer was off,
/// out of paper, or not yet set up.
/// </summary>
public sealed class ReceiptPrintService
{
    private readonly PosSettings _settings;
    private readonly IPosHttpService _api;

    public ReceiptPrintService(PosSettings settings, IPosHttpService api)
    { _settings = settings; _api = api; }

    /// <summary>
    /// Always true here, so every "printer configured and thermal supported" check below depends
    /// only on PrinterConfigured.
    /// </summary>
    public static bool ThermalSupported => true;

    /// <summary>What this kind of printer is called in the settings.</summary>
    public static string PrinterKind => "Windows printer";

    /// <summary>
    /// Any exception from the spooler calls becomes an empty list instead of reaching the settings
    /// page.
    /// </summary>
    public List<string> InstalledPrinters()
    {
        try { return RawPrinter.List(); } catch { return new List<string>(); }
    }

    /// <summary>The printer Windows itself defaults to - offered so a click can set it.</summary>
    public string? DefaultPrinter()
    {
        try { return RawPrinter.Default(); } catch { return null; }
    }

    /// <summary>
    /// Prints thermally when a printer is named; otherwise, or on failure, tries the PDF, which
    /// needs PdfFallback on and a server invoice id.
    /// </summary>
    public async Task<PrintOutcome> PrintBillAsync(PosBillResponse bill, bool openDrawer)
    {
        if (_settings.PrinterConfigured && ThermalSupported)
        {
            // The drawer kicks only for cash.
            var kick = openDrawer && _settings.OpenDrawerOnCash
                       && bill.Payments.Any(p => p.Mode == "Cash");
            var r = await SendAsync(EscPosReceipt.Bill(bill, _settings.Columns, _settings.Footer, kick));
            if (r.Ok) return new PrintOutcome(true, "Receipt " + bill.BillNo + " printed.");
            // Bills not yet synced have no invoice id, so a failed print on them returns the
            // printer's error as is.
            return _settings.PdfFallback && bill.SalesInvoiceId > 0
                ? await PdfAsync(bill, r.Message + " Opening the A4 PDF instead.")
                : r;
        }
        // Reached only when no printer name is set, since thermal support is always true.
        if (bill.SalesInvoiceId <= 0)
            return new PrintOutcome(false, "No receipt printer is set up. Choose one in the printer settings to print offline bills.");
        return _settings.PdfFallback
            ? await PdfAsync(bill, _settings.PrinterConfigured
                ? "Thermal printing is not available on this device. Opening the A4 PDF."
                : "No receipt printer is set up. Opening the A4 PDF.")
            : new PrintOutcome(false, "No receipt printer is set up. Choose one in the printer settings.");
    }

    /// <summary>
    /// Only synced bills have an A4 invoice; unsynced ones get a message instead of a download
    /// attempt.
    /// </summary>
    public Task<PrintOutcome> PrintA4Async(PosBillResponse bill)
        => bill.SalesInvoiceId > 0 ? PdfAsync(bill, null)
            : Task.FromResult(new PrintOutcome(false, "This bill is still waiting to sync - the A4 invoice exists after it is saved on the server."));

    /// <summary>
    /// Return slips have no PDF fallback, and the drawer opens only when a refund was paid in cash
    /// and the setting is on.
    /// </summary>
    public async Task<PrintOutcome> PrintReturnAsync(PosReturnResponse r)
    {
        if (!_settings.PrinterConfigured || !ThermalSupported)
            return new PrintOutcome(false, "No receipt printer is set up, so no return slip was printed.");
        var kick = _settings.OpenDrawerOnCash && r.Refunds.Any(x => x.Mode == "Cash");
        var res = await SendAsync(EscPosReceipt.ReturnSlip(r, _settings.Columns, kick));
        return res.Ok ? new PrintOutcome(true, "Return slip " + r.ReturnNo + " printed.") : res;
    }

    /// <summary>
    /// The drawer kicks for a cash entry when the drawer setting is on.
    /// </summary>
    public Task<PrintOutcome> PrintEntryAsync(PosShiftEntryDto entry)
        => _settings.PrinterConfigured && ThermalSupported
            ? SendAsync(EscPosReceipt.EntrySlip(entry, _settings.Columns,
                _settings.OpenDrawerOnCash && entry.Mode == "Cash"))
            : Task.FromResult(new PrintOutcome(false, "No receipt printer is set up."));

    public Task<PrintOutcome> PrintShiftReportAsync(PosSessionSummaryDto z, bool closed)
        => _settings.PrinterConfigured && ThermalSupported
            ? SendAsync(EscPosReceipt.ShiftReport(z, _settings.Columns, closed))
            : Task.FromResult(new PrintOutcome(false, "No receipt printer is set up."));

    /// <summary>
    /// Sends just the drawer-kick sequence, with no receipt text.
    /// </summary>
    public Task<PrintOutcome> OpenDrawerAsync()
        => _settings.PrinterConfigured && ThermalSupported
            ? SendAsync(EscPosReceipt.DrawerKick())
            : Task.FromResult(new PrintOutcome(false, "No receipt printer is set up."));

    /// <summary>Prints a short sample so the chosen printer can be confirmed without ringing up a bill.</summary>
    public Task<PrintOutcome> TestPageAsync()
    {
        // A round number above the total so the CHANGE line has something to show.
        const decimal tendered = 500;
        // Numbers agree: 2 × 100 = 200 taxable, 18% tax = 36 split as 18 CGST and 18 SGST, net
        // 236; tendered 500 leaves change 264.
        var sample = new PosBillResponse
        {
            BillNo = "TEST-0001",
            BillDate = DateTime.Now,
            CounterCode = "C1",
            CashierName = "Test",
            CompanyName = "Printer test",
            CompanyAddress = "Paper width " + _settings.PaperWidthMm + " mm",
            IsWalkIn = true,
            Lines = new[] { new PosReceiptLine { Name = "Sample item with a long name to check wrapping",
                Quantity = 2, Rate = 100, Taxable = 200, TaxPercent = 18, Tax = 36, Net = 236 } },
            SubTotal = 200, Taxable = 200, Cgst = 18, Sgst = 18, TotalTax = 36,
            GrandTotal = 236, PaidAmount = 236,
            CashTendered = tendered, ChangeReturned = tendered - 236,
            Payments = new[] { new PosReceiptPayment { Mode = "Cash", Amount = 236, Tendered = tendered } },
        };
        // No drawer kick, so testing the printer never opens the till.
        return _settings.PrinterConfigured && ThermalSupported
            ? SendAsync(EscPosReceipt.Bill(sample, _settings.Columns, _settings.Footer, false))
            : Task.FromResult(new PrintOutcome(false, "Choose a printer first."));
    }

    /// <summary>
    /// The spooler calls block, so they run on the thread pool; the printer name is read at send
    /// time, picking up a just-changed setting.
    /// </summary>
    private async Task<PrintOutcome> SendAsync(byte[] data)
    {
        return await Task.Run(() =>
        {
            try
            {
                return RawPrinter.Send(_settings.PrinterName, data, out var err)
                    ? new PrintOutcome(true, "Sent to printer.")
                    : new PrintOutcome(false, err);
            }
            catch (Exception ex) { return new PrintOutcome(false, "Printing failed: " + ex.Message); }
        });
    }

    /// <summary>
    /// The server's A4 invoice PDF, downloaded and handed to the platform's default viewer.
    /// </summary>
    private async Task<PrintOutcome> PdfAsync(PosBillResponse bill, string? prefix)
    {
        try
        {
            // A null or empty download counts as failure, keeping the caller's prefix so the user
            // still sees why the PDF was tried.
            var pdf = await _api.GetInvoicePdfAsync(bill.SalesInvoiceId);
            if (pdf is not { Length: > 0 })
                return new PrintOutcome(false, (prefix == null ? "" : prefix + " ") + "The invoice PDF could not be fetched.");
            // Named by bill number in the cache directory, so reprinting the same bill overwrites
            // the earlier file.
            var path = Path.Combine(FileSystem.CacheDirectory, bill.BillNo + ".pdf");
            await File.WriteAllBytesAsync(path, pdf);
            await Launcher.Default.OpenAsync(new OpenFileRequest("Invoice " + bill.BillNo, new ReadOnlyFile(path)));
            // With a prefix, it alone is the success message, explaining why the PDF opened
            // instead of a receipt.
            return new PrintOutcome(true, prefix ?? "Invoice " + bill.BillNo + " opened as A4 PDF.");
        }
        catch (Exception ex)
        {
            // The prefix is not included here, so this message names only the PDF error.
            return new PrintOutcome(false, "Could not open the PDF: " + ex.Message);
        }
    }
}
