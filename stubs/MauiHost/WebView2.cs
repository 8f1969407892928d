// Stands in for the Windows App SDK's WebView2 control (Microsoft.UI.Xaml.Controls.WebView2 and
// Microsoft.Web.WebView2.Core): the page is a browser tab connected to BrowserHost, scripts run in
// it over its socket, and PDFs are printed by Debian's headless Chromium.
using System.Diagnostics;
using System.Globalization;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.UI.Xaml.Controls
{
    public class WebView2
    {
        internal WebView2(CoreWebView2 core) => CoreWebView2 = core;

        public CoreWebView2 CoreWebView2 { get; }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        readonly Func<string, Task<string>> _execute;

        internal CoreWebView2(Func<string, Task<string>> execute) => _execute = execute;

        public CoreWebView2Environment Environment { get; } = new();

        /// <summary>Runs the script in the page and returns its result as JSON ("null" when there is none).</summary>
        public Task<string> ExecuteScriptAsync(string javaScript) => _execute(javaScript);

        /// <summary>
        /// Writes the page as it is now to a PDF with headless Chromium (setting HOST_CHROMIUM, default
        /// /usr/bin/chromium). Returns false when the file was not written.
        /// </summary>
        public async Task<bool> PrintToPdfAsync(string resultFilePath, CoreWebView2PrintSettings? printSettings)
        {
            var s = printSettings ?? Environment.CreatePrintSettings();
            // The page without its scripts, its links made absolute so the stylesheets still load.
            string json = await ExecuteScriptAsync(
                "(()=>{const d=document.documentElement.cloneNode(true);d.querySelectorAll('script').forEach(s=>s.remove());" +
                "let b=d.querySelector('base');if(!b){b=document.createElement('base');d.querySelector('head').prepend(b)}" +
                "b.setAttribute('href',document.baseURI);return '<!DOCTYPE html>'+d.outerHTML})()");
            if (System.Text.Json.JsonSerializer.Deserialize<string?>(json) is not { } html)
                return false;

            string F(double inches) => inches.ToString("0.####", CultureInfo.InvariantCulture) + "in";
            string page = $"<style>@page{{size:{F(s.PageWidth)} {F(s.PageHeight)};margin:{F(s.MarginTop)} {F(s.MarginRight)} {F(s.MarginBottom)} {F(s.MarginLeft)}}}" +
                (s.ShouldPrintBackgrounds ? "*{-webkit-print-color-adjust:exact;print-color-adjust:exact}" : "") + "</style>";
            int end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            html = end < 0 ? html + page : html.Insert(end, page);

            string source = Path.Combine(Path.GetTempPath(), $"print-{Guid.NewGuid():N}.html");
            try
            {
                await File.WriteAllTextAsync(source, html);
                if (File.Exists(resultFilePath))
                    File.Delete(resultFilePath);

                var start = new ProcessStartInfo(Chromium) { RedirectStandardError = true, RedirectStandardOutput = true };
                foreach (var a in new[] { "--headless", "--no-sandbox", "--disable-gpu",
                    s.ShouldPrintHeaderAndFooter ? "" : "--no-pdf-header-footer",
                    "--print-to-pdf=" + Path.GetFullPath(resultFilePath), new Uri(source).AbsoluteUri })
                    if (a != "") start.ArgumentList.Add(a);
                using var chromium = Process.Start(start)!;
                _ = chromium.StandardOutput.ReadToEndAsync();
                _ = chromium.StandardError.ReadToEndAsync();
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
                await chromium.WaitForExitAsync(cts.Token);
                return chromium.ExitCode == 0 && File.Exists(resultFilePath);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                File.Delete(source);
            }
        }

        internal static string Chromium { get; set; } = "/usr/bin/chromium";
    }

    public class CoreWebView2Environment
    {
        public CoreWebView2PrintSettings CreatePrintSettings() => new();
    }

    /// <summary>Page size and margins in inches, as WebView2 takes them (defaults: Letter, 1 cm margins).</summary>
    public class CoreWebView2PrintSettings
    {
        public double PageWidth { get; set; } = 8.5;
        public double PageHeight { get; set; } = 11;
        public double MarginTop { get; set; } = 0.4;
        public double MarginBottom { get; set; } = 0.4;
        public double MarginLeft { get; set; } = 0.4;
        public double MarginRight { get; set; } = 0.4;
        public bool ShouldPrintHeaderAndFooter { get; set; } = true;
        public bool ShouldPrintBackgrounds { get; set; }
    }
}
