using System.Text.Json;
using GalvoTro.Accounting.MiniBilling.Services;
using GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>The UPI details a shop has entered, as the browser reads them.</summary>
public sealed class UpiSettings
{
    /// <summary>The UPI ID, for example shop@okhdfcbank. Empty when picture only.</summary>
    public string? UpiId { get; set; }
    /// <summary>
    /// When null, QrFor uses the shop name instead.
    /// </summary>
    public string? PayeeName { get; set; }

    /// <summary>
    /// The picture of the shop's own QR code as a data address
    /// (<c>data:image/png;base64,…</c>). Shown at the counter and printed on
    /// due bills so the customer can scan to pay.
    /// </summary>
    public string? QrImage { get; set; }

    /// <summary>
    /// True: show the uploaded picture even when a UPI ID is set, because some
    /// banks refuse a generated QR. False: generate from the UPI ID. The
    /// screen only offers this choice when both are set.
    /// </summary>
    public bool PreferImage { get; set; }

    /// <summary>
    /// True: print the QR on due (unpaid) bills. A shop that prefers clean
    /// customer-facing printouts turns this off; the QR still shows on screen.
    /// </summary>
    public bool PrintOnDueBills { get; set; } = true;

    /// <summary>
    /// An invalid ID with no picture counts as not set.
    /// </summary>
    public bool IsSet => PosUpi.IsValidId(UpiId) || QrImage is not null;
}

/// <summary>
/// What the shop sees when it wants the counter to show a payment QR.
/// </summary>
/// <param name="ImageSource">The picture to show: the shop's own, or one generated from the UPI link.</param>
/// <param name="HasAmount">True when the code opens already set to the bill total.</param>
public sealed record UpiQr(string? ImageSource, bool HasAmount, string? UpiId, string? PayeeName);

/// <summary>
/// Reads and saves the shop's own UPI details, which the phone customer pays into.
/// </summary>
/// <remarks>
/// Changing where a shop's money goes is a PIN job, exactly like changing the
/// GST number or the shop's details, because a changed UPI ID would silently
/// divert payments to somebody else. Reading the details needs no PIN; saving
/// them needs a usable licence and, when one is set, the screen PIN.
/// </remarks>
public sealed class UpiService(SettingsService settings, PinService pins, LicenceService licence)
{
    /// <summary>
    /// All UPI details are stored as one JSON value under this settings key.
    /// </summary>
    private const string Key = "upi";
    /// <summary>A scanned QR is a small picture; anything much bigger is a mistake, not a design.</summary>
    public const int MaxImageBytes = 1024 * 1024;

    public async Task<UpiSettings> GetAsync(CancellationToken ct = default)
    {
        var raw = await settings.GetValueAsync(Key, ct);
        // A missing value or JSON null gives defaults, with PrintOnDueBills on.
        return raw is null ? new UpiSettings()
            : JsonSerializer.Deserialize<UpiSettings>(raw) ?? new UpiSettings();
    }

    /// <summary>
    /// Turns the bytes of a picture into the one kind of address a browser can
    /// show without a separate image request, after checking they really are
    /// a PNG or JPEG and not only named like one.
    /// </summary>
    public static string ToDataAddress(byte[] image)
    {
        // The limit is on raw bytes. Base64 grows by 4/3, so 1,048,576 bytes becomes 1,398,104
        // characters.
        if (image.Length > MaxImageBytes)
            throw new ArgumentException("The picture is too large. Use one under 1 MB.");
        // Magic numbers, not the file name: a renamed .exe should not sail through as a QR.
        bool png = image.Length > 8 && image.AsSpan(0, 8).SequenceEqual(
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // Every JPEG starts FF D8 FF.
        bool jpeg = image.Length > 3 && image[0] == 0xFF && image[1] == 0xD8 && image[2] == 0xFF;
        if (!png && !jpeg)
            throw new ArgumentException("Choose a PNG or JPG picture of your QR.");
        // The media type comes from the bytes found, not from any name.
        return "data:image/" + (png ? "png" : "jpeg") + ";base64," + Convert.ToBase64String(image);
    }

    public async Task SaveAsync(UpiSettings value, string? pin, CancellationToken ct = default)
    {
        // Licence first, so an unusable licence fails without asking for the PIN.
        if (!licence.IsUsable)
            throw new InvalidOperationException(licence.Status.Message);
        // With no PIN set, saving needs none. A missing PIN is checked as empty.
        if (await pins.IsSetAsync(ct) && !await pins.VerifyAsync(pin ?? "", ct))
            throw new InvalidOperationException("Enter your screen PIN to change the UPI details.");

        // Accept what the shopkeeper typed, drop what they did not; never save junk.
        value.UpiId = Codes.Clean(value.UpiId);
        value.PayeeName = Codes.Clean(value.PayeeName);
        // A null ID is allowed for picture-only shops. A typed ID must be valid.
        if (value.UpiId is not null && !PosUpi.IsValidId(value.UpiId))
            throw new ArgumentException("The UPI ID should look like name@bank.");
        // Replaces the whole stored record, not single fields.
        await settings.SetValueAsync(Key, JsonSerializer.Serialize(value), ct);
    }

    /// <summary>
    /// What to show for a bill of this amount: the shop's picture if it has one
    /// and prefers it, otherwise a QR built from the UPI ID and the amount.
    /// Null when there is nothing to show.
    /// </summary>
    public static UpiQr? QrFor(UpiSettings upi, decimal amount, string shopName, string? note = null)
    {
        // A zero or negative amount shows nothing, even if a picture exists.
        if (amount <= 0m) return null;
        // Link() returns null for an invalid ID, so a bad one cannot reach the code.
        var name = upi.PayeeName ?? shopName;
        var link = PosUpi.Link(upi.UpiId, name, amount, note);
        // The generated code wins unless the shop prefers its picture and has one.
        if (link is not null && (!upi.PreferImage || upi.QrImage is null))
            return new UpiQr(PosUpi.QrImage(link), true, upi.UpiId, name);
        if (upi.QrImage is not null)
            // Amount cannot be prefilled in a picture the shop uploaded,
            // so the screen shows the amount as text alongside it.
            return new UpiQr(upi.QrImage, false, upi.UpiId, name);
        // Reached only with no valid ID and no picture.
        return null;
    }
}
