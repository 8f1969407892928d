namespace GalvoTro.Accounting.Trade.UI;

/// <summary>A generated voucher's PDF in its three output forms: a download, and the same PDF
/// sent to a WhatsApp chat or an email.</summary>
public interface IDocumentOutput
{
    /// <summary>Download the PDF.</summary>
    Task<string> PdfAsync(string pdfUrl, string fileName);

    /// <summary>Send the PDF to a WhatsApp chat.</summary>
    Task<string> WhatsAppAsync(string pdfUrl, string fileName, string? phone, string? text);

    /// <summary>Send the PDF by email.</summary>
    Task<string> EmailAsync(string pdfUrl, string fileName, string to, string name, string subject, string body);
}
