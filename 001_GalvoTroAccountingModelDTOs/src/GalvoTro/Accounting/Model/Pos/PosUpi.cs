using System;
using System.Globalization;
using System.Text.RegularExpressions;
using QRCoder;

namespace GalvoTro.Accounting.Model.Pos;

/// <summary>
/// UPI payment links and their QR codes.
///
/// A till that is offline, or a cashier with no card machine, can still take money: the printed
/// bill carries a QR code, and whatever app is on the customer's phone reads it. No gateway is
/// in the picture at all — the money goes straight from the customer's bank account to the
/// shop's, the same way a QR code on a stand does. The link is a standard UPI deep link, which
/// is exactly what every UPI app already understands.
/// </summary>
public static class PosUpi
{
    /// <summary>
    /// The name is 2 to 64 letters, digits, '.', '_' or '-'. The handle starts with a letter and
    /// has 1 to 32 more letters, digits, '.' or '-'.
    /// </summary>
    private static readonly Regex Address = new(
        @"^[A-Za-z0-9._-]{2,64}@[A-Za-z][A-Za-z0-9.-]{1,32}$", RegexOptions.Compiled);

    /// <summary>True when the id has the <c>name@handle</c> shape every UPI ID has.</summary>
    public static bool IsValidId(string? upiId) => upiId != null && Address.IsMatch(upiId);

    /// <summary>
    /// The UPI link a customer's app opens to pay, or null when there is nothing to settle or
    /// no id to pay into.
    /// </summary>
    public static string? Link(string? upiId, string? payee, decimal amount, string? note = null,
        string? merchantCode = null, string? reference = null)
    {
        // With no valid id or nothing to pay, there is no link at all.
        if (!IsValidId(upiId) || amount <= 0)
            return null;

        // Without a payee name, the app shows the id itself.
        var name = string.IsNullOrWhiteSpace(payee) ? upiId : payee.Trim();
        // The id goes in unescaped, limited by IsValidId to letters, digits, '.', '_', '-' and one
        // '@'. The amount uses the invariant culture, so it is always written as 12.50, never with
        // a comma.
        var link = $"upi://pay?pa={upiId}&pn={Uri.EscapeDataString(name)}" +
                   $"&am={amount.ToString("0.00", CultureInfo.InvariantCulture)}&cu=INR";
        if (!string.IsNullOrWhiteSpace(merchantCode))
        {
            link += "&mc=" + Uri.EscapeDataString(merchantCode.Trim());
            if (!string.IsNullOrWhiteSpace(reference))
                link += "&tr=" + Uri.EscapeDataString(reference);
        }
        return string.IsNullOrWhiteSpace(note) ? link : link + "&tn=" + Uri.EscapeDataString(note);
    }

    /// <summary>
    /// A UPI link for a stand, with no amount: the customer's own app asks how much to pay, and
    /// the payee shown in the app is what identifies the shop. Null without a valid id.
    /// </summary>
    public static string? StandLink(string? upiId, string? payee, string? merchantCode = null)
    {
        if (!IsValidId(upiId))
            return null;
        var name = string.IsNullOrWhiteSpace(payee) ? upiId : payee.Trim();
        // No am parameter is sent, so the paying app asks for the amount.
        var link = $"upi://pay?pa={upiId}&pn={Uri.EscapeDataString(name)}&cu=INR";
        return string.IsNullOrWhiteSpace(merchantCode) ? link : link + "&mc=" + Uri.EscapeDataString(merchantCode.Trim());
    }

    /// <summary>
    /// The QR image for a link, as a data URI the browser can print — so the bill does not
    /// depend on any outside image service. QRCoder draws the code itself, on and offline.
    /// </summary>
    public static string QrImage(string link)
    {
        using var generator = new QRCodeGenerator();
        // Error correction level M is used for the code.
        using var data = generator.CreateQrCode(link, QRCodeGenerator.ECCLevel.M);
        // Each QR module is drawn eight pixels wide.
        var png = new PngByteQRCode(data).GetGraphic(pixelsPerModule: 8);
        return "data:image/png;base64," + Convert.ToBase64String(png);
    }
}
