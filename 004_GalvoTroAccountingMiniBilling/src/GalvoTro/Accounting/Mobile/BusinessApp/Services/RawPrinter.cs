/*
 * Delivers a finished byte stream to a named Windows printer and lists the printers available to
 * choose from. Send opens the printer, starts a one-page RAW document and writes the whole buffer.
 * It then closes the page, the document and the printer in reverse order, reporting failure
 * through a bool and a message instead of an exception. List and Default query the spooler for
 * names, so a caller can offer a choice or preselect the system default before calling Send.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

// ---------------------------------------------------------------------------
// Sends raw bytes to a Windows printer through winspool.
//
// An ESC/POS thermal printer wants to be handed the finished byte stream
// as-is, so the job is submitted with the RAW data type.
// ---------------------------------------------------------------------------
internal static class RawPrinter
{
    /// <summary>
    /// DOCINFO is a class, so passing it [In] hands the native call a pointer to its fields;
    /// pOutputFile stays null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private sealed class DOCINFO
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string pDocName = "POS receipt";
        [MarshalAs(UnmanagedType.LPWStr)] public string? pOutputFile;
        [MarshalAs(UnmanagedType.LPWStr)] public string pDataType = "RAW";
    }

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool OpenPrinter(string name, out IntPtr handle, IntPtr defaults);
    [DllImport("winspool.drv", SetLastError = true)] private static extern bool ClosePrinter(IntPtr handle);
    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int StartDocPrinter(IntPtr handle, int level, [In] DOCINFO doc);
    [DllImport("winspool.drv", SetLastError = true)] private static extern bool EndDocPrinter(IntPtr handle);
    [DllImport("winspool.drv", SetLastError = true)] private static extern bool StartPagePrinter(IntPtr handle);
    [DllImport("winspool.drv", SetLastError = true)] private static extern bool EndPagePrinter(IntPtr handle);
    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool WritePrinter(IntPtr handle, byte[] bytes, int count, out int written);

    /// <summary>
    /// Returns true only when every byte was accepted. On false, error holds a user-facing message,
    /// and nothing is thrown.
    /// </summary>
    public static bool Send(string printerName, byte[] data, out string error)
    {
        error = "";
        if (!OpenPrinter(printerName, out var h, IntPtr.Zero))
        { error = $"Printer '{printerName}' was not found (Windows error {Marshal.GetLastWin32Error()})."; return false; }
        // Once the printer is opened, and later once the document is started, the nested finally
        // blocks close each of them on every path, including the early returns.
        try
        {
            // Level 1 selects the DOCINFO layout, and a return of zero means the job could not
            // start.
            if (StartDocPrinter(h, 1, new DOCINFO()) == 0)
            { error = $"Could not start the print job (Windows error {Marshal.GetLastWin32Error()})."; return false; }
            try
            {
                if (!StartPagePrinter(h)) { error = "Could not start the print page."; return false; }
                // A short write counts as failure even when WritePrinter itself reports success.
                var ok = WritePrinter(h, data, data.Length, out var written) && written == data.Length;
                // The page is ended whether or not the write succeeded.
                EndPagePrinter(h);
                if (!ok) error = $"The printer did not accept the data (Windows error {Marshal.GetLastWin32Error()}).";
                return ok;
            }
            finally { EndDocPrinter(h); }
        }
        finally { ClosePrinter(h); }
    }

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool EnumPrinters(uint flags, string? name, uint level,
                                            IntPtr buffer, uint size,
                                            out uint needed, out uint returned);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct PRINTER_INFO_4
    {
        public string pPrinterName;
        public string? pServerName;
        public uint Attributes;
    }

    /// <summary>Lists installed printer names, sorted by name.</summary>
    public static List<string> List()
    {
        // Both local printers and network connections are listed, since the flags combine to 6.
        const uint PRINTER_ENUM_LOCAL = 2;
        const uint PRINTER_ENUM_CONNECTIONS = 4;

        // This first call passes no buffer; its result is ignored and only needed is read, with
        // zero meaning an empty list.
        EnumPrinters(PRINTER_ENUM_LOCAL | PRINTER_ENUM_CONNECTIONS, null, 4,
                     IntPtr.Zero, 0, out uint needed, out _);
        if (needed == 0) return new List<string>();

        var buf = Marshal.AllocHGlobal((int)needed);
        try
        {
            if (!EnumPrinters(PRINTER_ENUM_LOCAL | PRINTER_ENUM_CONNECTIONS, null, 4,
                              buf, needed, out _, out uint count))
                return new List<string>();

            // Level-4 entries sit back to back, so entry i starts i times the struct size into the
            // buffer. PtrToStructure turns each name into a managed string before the buffer is
            // freed.
            int size = Marshal.SizeOf<PRINTER_INFO_4>();
            var names = new List<string>();
            for (int i = 0; i < count; i++)
            {
                var info = Marshal.PtrToStructure<PRINTER_INFO_4>(buf + i * size);
                names.Add(info.pPrinterName);
            }
            // Names are returned in case-insensitive ordinal order.
            return names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }
        finally { Marshal.FreeHGlobal(buf); }
    }

    [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetDefaultPrinter(System.Text.StringBuilder buffer, ref int size);

    /// <summary>
    /// The Windows default printer, or null when none is set.
    /// </summary>
    public static string? Default()
    {
        // A 260-character buffer is offered, and any failure of GetDefaultPrinter, including a
        // name that does not fit, yields null.
        int size = 260;
        var sb = new System.Text.StringBuilder(size);
        return GetDefaultPrinter(sb, ref size) ? sb.ToString() : null;
    }}
