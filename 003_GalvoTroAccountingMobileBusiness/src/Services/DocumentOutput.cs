/*
 * Fetches a document's PDF bytes through the API client, then saves or shares it, hands it to
 * WhatsApp, or has the server email it. Each route returns null when there is nothing to tell the
 * user, or else a message to show. A null or empty download stops every route with the same text.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Trade.UI;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <inheritdoc />
public sealed class DocumentOutput : IDocumentOutput
{
    private readonly IApiClient _api;
    private readonly ShareService _share;
    private const string NoPdf = "The PDF could not be made.";

    public DocumentOutput(IApiClient api, ShareService share)
    {
        _api = api;
        _share = share;
    }

    /// <inheritdoc />
    public async Task<string?> PdfAsync(string pdfUrl, string fileName)
    {
        byte[] pdf = await _api.GetBytesAsync(pdfUrl);
        if (pdf is null || pdf.Length == 0) return NoPdf;

        // Saving to Downloads comes first, and the share sheet opens only when no saved name comes
        // back.
        string? saved = await _share.DownloadAsync(pdf, fileName);
        if (saved is not null) return $"Saved {saved} to Downloads.";
        return await _share.ShareFileAsync(pdf, fileName, fileName) ? null : "The PDF could not be shared.";
    }

    /// <inheritdoc />
    public async Task<string?> WhatsAppAsync(string pdfUrl, string fileName, string phone, string text)
    {
        byte[] pdf = await _api.GetBytesAsync(pdfUrl);
        if (pdf is null || pdf.Length == 0) return NoPdf;

        if (await _share.WhatsAppFileAsync(pdf, fileName, text)) return null;

        // When the file cannot be handed over, the PDF is kept where it can still be
        // attached and the customer's chat is opened with the text already written.
        string? saved = await _share.DownloadAsync(pdf, fileName);
        await _share.WhatsAppTextAsync(phone, text);
        // When the fallback save gives no name, null comes back and only the prefilled text chat
        // is opened.
        return saved is null ? null : $"Saved {saved}. Attach it in the WhatsApp chat.";
    }

    /// <inheritdoc />
    public async Task<string?> EmailAsync(
        string pdfUrl, string fileName, string to, string? name, string subject, string body)
    {
        byte[] pdf = await _api.GetBytesAsync(pdfUrl);
        if (pdf is null || pdf.Length == 0) return NoPdf;

        // The body is HTML-encoded and the PDF travels inline as base64, so the request grows to
        // roughly four thirds of the file's size.
        ApiResult<object?> sent = await _api.PostAsync<object?>("api/email/send", new
        {
            to,
            name,
            subject,
            body = System.Net.WebUtility.HtmlEncode(body),
            attachmentBase64 = Convert.ToBase64String(pdf),
            attachmentName = fileName
        });
        // On failure the server's message is passed through unchanged.
        return sent.Success ? $"Email sent to {to}." : sent.Message;
    }
}
