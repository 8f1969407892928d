using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Printing;
using System.Globalization;
using Diagnostics = System.Diagnostics;
using DTO = GalvoTro.Accounting.Model.DTOs;
using System.Text;

namespace GalvoTro.Accounting.MiniBilling.Services;

// Bill output, with the format following the printer in use.
//
//   * thermal printer on a plain (roll) paper - a ticket exactly as wide as the
//     paper, generated as ESC/POS and sent to the printer with no dialog.
//   * A4 or continuous form - the same on-screen bill document,
//     printed with the system dialog, or written to PDF by the WebView's
//     own print engine so the file matches the page exactly.
public sealed class BillOutput(OrderService orders, SettingsService settingsService, UiState ui,
    IPlatformProbe platform, HealthService health)
{
    // Prints a saved bill, and marks it printed only once it actually went out.
    public async Task PrintAsync(int billId, IJSRuntime js)
    {
        ShopSettings settings = await settingsService.GetAsync();
        PosBillResponse bill = await orders.GetBillAsync(billId);

        if (await PrintBillAsync(bill, settings, js))
            await orders.MarkPrintedAsync(billId);
    }

    // The print test from Settings: prints the paper the shop uses, with a
    // sample bill - no saved bill to print, since Settings is open with nothing
    // selected. Going through PrintBillAsync keeps the test honest: it is the
    // same path as real printing, so it proves the printer works, not just the
    // preview.
    public async Task TestPrintAsync(ShopSettings settings, string shopName, IJSRuntime js)
    {
        PosBillResponse bill = new()
        {
            BillNo = "TEST-0001",
            BillDate = DateTime.Now,
            Status = "Completed",
            BillType = "Unregistered",
            CompanyName = shopName,
            CompanyAddress = settings.BillPaper().Title,
            IsWalkIn = true,
            SubTotal = 1434.5m,
            GrandTotal = 1434.5m,
            PaidAmount = 1434.5m,
            Lines =
            [
                new PosReceiptLine { LineNo = 1, Name = "Sample item", Quantity = 2, Rate = 100, Net = 200 },
                new PosReceiptLine { LineNo = 2, Name = "Sample item with a long name to check how the line wraps", Quantity = 1, Rate = 1234.5m, Net = 1234.5m },
            ],
            Payments = [new PosReceiptPayment { Mode = "Cash", Amount = 1434.5m }],
        };

        await PrintBillAsync(bill, settings, js);
    }

    // Prints a bill and reports whether it actually printed - the thermal path
    // is silent, so "printed" has to come from the result rather than being
    // assumed. Only a bill that printed is marked printed.
    private async Task<bool> PrintBillAsync(PosBillResponse bill, ShopSettings settings, IJSRuntime js)
    {
        PrintPaper paper = settings.BillPaper();
        // Silent printing needs both a roll paper and a named thermal printer. Any other
        // combination goes to the system print dialog.
        bool thermal = paper.IsRoll && !string.IsNullOrWhiteSpace(settings.ThermalPrinter);

        // A configured printer that is no longer installed is logged and announced, then the bill
        // falls back to the print dialog rather than failing.
        if (thermal && !platform.Printers().Contains(settings.ThermalPrinter))
        {
            await health.RecordAsync("Warning", "Printer",
                $"'{settings.ThermalPrinter}' was not found; used the print window.", true);
            ui.Error($"'{settings.ThermalPrinter}' was not found. Opening the print window instead.");
            thermal = false;
        }

        if (thermal)
        {
            string? failure = await SendToPrinterAsync(settings.ThermalPrinter,
                Mobile.BusinessApp.Services.EscPosReceipt.Bill(bill, paper.Columns, settings.Footer, false));

            if (failure is not null)
            {
                await health.RecordAsync("Warning", "Printer", failure, true);
                ui.Error($"The bill is saved but did not print. {failure}");
                return false;
            }

            ui.Show($"{bill.BillNo} sent to the printer.");
        }
        else
        {
            // The print page must hold this bill before it is measured and printed, so showing it
            // comes first.
            await ShowForPrintAsync(bill, settings.Footer, paper);
            await SystemPrintAsync(js, bill, settings.Footer, paper);
        }

        // The dialog path returns true once the dialog has been opened, since its outcome is not
        // reported back here.
        return true;
    }

    // Writes a PDF of the bill at the printer's real size and returns the path.
    // The page is sized from the configured paper: a roll printer gets a strip
    // exactly as wide as the roll, a form an exact A4 or custom page.
    public async Task<string> SavePdfAsync(int billId)
    {
        ShopSettings settings = await settingsService.GetAsync();
        PosBillResponse bill = await orders.GetBillAsync(billId);

        // Slashes and any character Windows rejects in a file name become '-', so "A/12" is saved
        // as "A-12.pdf" and not in a subfolder.
        string safeName = string.Concat(bill.BillNo
            .Select(c => c is '/' or '\\' || Path.GetInvalidFileNameChars().Contains(c) ? '-' : c));

        string path = PathFor(settings, safeName + ".pdf");

        // The same on-screen document as printing.
        await ShowForPrintAsync(bill, settings.Footer, settings.BillPaper());
        await WritePdfAsync(path);
        return path;
    }

    // Where PDFs are written, creating the folder if it is missing.
    private string PathFor(ShopSettings settings, string fileName)
    {
        // An empty folder setting falls back to the platform default. CreateDirectory does nothing
        // when the folder already exists.
        string folder = string.IsNullOrWhiteSpace(settings.PdfFolder)
            ? platform.DefaultPdfFolder : settings.PdfFolder;
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, fileName);
    }

    // A report, as a PDF and as CSV. Neither goes through a screen: the report
    // is already in hand, so it is put straight onto the print page and written.
    public async Task<string> ReportPdfAsync(ReportTable report, string subtitle)
    {
        ShopSettings settings = await settingsService.GetAsync();
        // The timestamp is to the second, so names read like "key-yyyyMMdd-HHmmss.pdf".
        string path = PathFor(settings, $"{report.Report.Key}-{DateTime.Now:yyyyMMdd-HHmmss}.pdf");

        ui.SetPrintReport(report, subtitle);
        await Task.Delay(300);           // let the page lay out before it is written
        await WritePdfAsync(path);
        return path;
    }

    public async Task<string> ReportCsvAsync(ReportTable report)
    {
        ShopSettings settings = await settingsService.GetAsync();
        string path = PathFor(settings, $"{report.Report.Key}-{DateTime.Now:yyyyMMdd-HHmmss}.csv");
        // UTF-8 with a byte-order mark, so spreadsheet programs read non-ASCII text correctly.
        await File.WriteAllTextAsync(path, report.ToCsv(), new UTF8Encoding(true));
        return path;
    }

    // Saves the bill as a PDF and opens WhatsApp with the shop's message for
    // the customer's number, when the bill carries a usable one.
    public async Task WhatsAppAsync(int billId)
    {
        string path = await SavePdfAsync(billId);
        ShopSettings settings = await settingsService.GetAsync();
        PosBillResponse bill = await orders.GetBillAsync(billId);

        // Only ASCII digits are kept and leading zeros dropped: "098765 43210" becomes
        // "9876543210", and a 10-digit result gets "91" in front, giving "919876543210".
        string number = new string((bill.CustomerPhone ?? "").Where(char.IsAsciiDigit).ToArray()).TrimStart('0');
        if (number.Length == 10)
            number = "91" + number;

        string text = settings.WhatsAppMessage
            .Replace("{no}", bill.BillNo)
            .Replace("{total}", bill.GrandTotal.ToString("0.00"))
            .Replace("{shop}", bill.CompanyName);

        // Only an 11 to 15 digit number is used; anything else is sent as an empty number.
        await SendWhatsAppAsync(path, number.Length is >= 11 and <= 15 ? number : "", text);
    }

    // Saves the bill as a PDF and hands it to the system's share window.
    public async Task ShareAsync(int billId)
    {
        string path = await SavePdfAsync(billId);
        await ShareFileAsync(path);
    }

    // The print page is measured, and that exact size given to the print
    // engine. As a strip that long a roll is one continuous piece - no page
    // break landing mid-line. A report, with no paper of its own, goes onto
    // an A4 page with margins. Throws when the file could not be written - an
    // unopenable path, or the file already open somewhere.
    private async Task WritePdfAsync(string path)
    {
        // SetPrintReport clears PrintBill, so a null bill means a report is on the page and it
        // gets A4 with margins.
        PrintPaper? paper = ui.PrintBill is null ? null : ui.PrintPaper;
        // A roll's height is measured and fixed before the PDF is written; for anything else this
        // returns 0 and is not used.
        double rollHeight = await SizePageAsync(paper);

        // The window's dispatcher runs it on the UI thread (MainThread works only on a device platform).
        bool wrote = await Application.Current!.Dispatcher.DispatchAsync(async () =>
        {
            // With no WebView nothing is written, and the result is reported as an IOException
            // below.
            if (WebView?.CoreWebView2 is not { } core)
                return false;

            var settings = core.Environment.CreatePrintSettings();
            double pageWidth = paper is not null ? paper.WidthMm : 210;
            double pageHeight = paper is not null
                ? (paper.IsRoll ? rollHeight : paper.HeightMm)
                : 297;
            // The print settings take inches, so millimetres are divided by 25.4: an 80 mm roll is
            // about 3.15 in, and A4 is 8.27 × 11.69 in.
            settings.PageWidth = pageWidth / 25.4;
            settings.PageHeight = pageHeight / 25.4;
            settings.MarginTop = settings.MarginBottom = settings.MarginLeft = settings.MarginRight =
                paper is null ? 0.4724409448818898 : 0.0;
            settings.ShouldPrintHeaderAndFooter = false;
            settings.ShouldPrintBackgrounds = true;

            // PrintToPdfAsync returns false when the file cannot be written.
            return await core.PrintToPdfAsync(path, settings);
        });

        if (!wrote)
            throw new IOException(
                "The PDF could not be saved. Close the file if it is open and try again.");
    }

    // WhatsApp cannot accept a file by protocol: the file is selected in Explorer,
    // to be dragged into the chat.
    private async Task SendWhatsAppAsync(string path, string number, string text)
    {
        // Select the file for its drag (in Explorer on Windows; elsewhere it goes to the share window).
        await AppPlatform.RevealAsync(path);

        // OpenAsync returns false when nothing can open the link.
        bool opened = await Launcher.Default.OpenAsync(new Uri(
            $"https://wa.me/{number}?text={Uri.EscapeDataString(text)}"));

        if (!opened)
            throw new InvalidOperationException("WhatsApp could not be opened.");

        ui.Show("WhatsApp is opening. Drag the highlighted PDF into the chat.");
    }

    // Proper hand-off: the file goes to the system's natural share targets
    // without cluttering the screen.
    private async Task ShareFileAsync(string path)
    {
        try
        {
            await Share.Default.RequestAsync(new ShareFileRequest("Bill", new ShareFile(path)));
        }
        catch (Exception)
        {
            // Any failure of the share window falls back to highlighting the file in Explorer.
            await AppPlatform.RevealAsync(path);
            ui.Show("The share window is not available here. The PDF is highlighted in its folder.");
        }
    }

    // The shell's WebView, which holds the print page.
    public static Microsoft.UI.Xaml.Controls.WebView2? WebView { get; set; }

    private async Task ShowForPrintAsync(PosBillResponse bill, string footer, PrintPaper paper)
    {
        ui.SetPrintBill(bill, footer, paper);
        // Gives the page time to render the new bill before it is measured or printed.
        await Task.Delay(250);
    }

    // Sends the raw bytes to the printer: null when the data went through; the
    // message when it did not.
    private static Task<string?> SendToPrinterAsync(string printer, byte[] bytes)
        => Task.FromResult(
            Mobile.BusinessApp.Services.RawPrinter.Send(printer, bytes, out string? error)
                ? null : error);

    // A4 / form bills and rolls without a thermal printer: the page is sized
    // before the dialog opens, then the system print dialog is shown.
    private async Task SystemPrintAsync(IJSRuntime js, PosBillResponse bill, string footer, PrintPaper paper)
    {
        await SizePageAsync(paper);
        await js.InvokeVoidAsync("window.print");
    }

    // Sizes the printed page before the system dialog opens. A roll gets an
    // @page as wide as the roll and as long as the bill's measured height;
    // anything else gets no @page of its own. Returns the height applied, in
    // mm, or 0 when there is none.
    //
    // A WebView2 cannot enlarge a fixed @page from inside the print preview,
    // so the size is fixed up front.
    private static Task<double> SizePageAsync(PrintPaper? roll)
        => Application.Current!.Dispatcher.DispatchAsync(async () =>
        {
            if (WebView?.CoreWebView2 is not { } core)
                return 0;

            // A width of 0 makes the script clear the @page rule and return 0.
            int width = roll is not null && roll.IsRoll ? roll.WidthMm : 0;

            // Pixels become millimetres at 96 px per inch, plus 2 mm, with at least 40 mm. For
            // example, 600 px gives ceil(158.75) + 2 = 161 mm.
            string? result = await core.ExecuteScriptAsync(
                "(()=>{let s=document.getElementById('bp-page');if(!s){s=document.createElement('style');" +
                "s.id='bp-page';document.body.appendChild(s)}" +
                $"const r={(width > 0 ? "document.querySelector('.print-area .bp-roll')" : "null")};" +
                "if(!r){s.textContent='';return 0}" +
                "const h=Math.max(40,Math.ceil(r.getBoundingClientRect().height*25.4/96)+2);" +
                $"s.textContent='@page{{size:{width}mm '+h+'mm;margin:0}}';return h}})()");

            // Any result that is not a number is treated as 0, meaning no height was applied.
            return double.TryParse(result, CultureInfo.InvariantCulture, out double h) ? h : 0;
        });
}
