/*
 * Edits and saves the shop's UPI payment details: UPI ID, payee name, an optional uploaded QR
 * picture, and two display flags. On load it reads the stored UpiSettings, whether a screen PIN
 * exists and the company name. It then builds a ₹1 test QR from the ID and payee name. Every edit
 * changes only the in-memory _upi object; nothing is stored until Save passes it, together with
 * the typed PIN, to UpiService.SaveAsync. Upload and Save report through UiState, showing a notice
 * on success and the exception message on failure.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// The shopkeeper's UPI details: UPI ID, payee name, and an optional QR
/// picture they upload.
/// </summary>
public class UpiSetup : ComponentBase
{
    [Inject] private UpiService Upi { get; set; } = null!;
    [Inject] private PinService Pins { get; set; } = null!;
    [Inject] private SettingsService Settings { get; set; } = null!;

    [Inject] private UiState Ui { get; set; } = null!;

    /// <summary>
    /// Working copy of the settings; the bound inputs, Upload and RemoveImage all write into it,
    /// and Save persists it whole.
    /// </summary>
    private UpiSettings _upi = new();
    /// <summary>
    /// Read once on load; when true the PIN input is shown, otherwise _pin stays empty and Save
    /// sends an empty string.
    /// </summary>
    private bool _hasPin;
    private string _pin = "";
    /// <summary>
    /// Image source of the test QR, or null when QrFor returns nothing, in which case the preview
    /// block is not rendered.
    /// </summary>
    private string? _preview;
    /// <summary>
    /// Company name passed to QrFor; null when GetCompanyAsync returns no company.
    /// </summary>
    private string? _shop;

    protected override async Task OnInitializedAsync()
    {
        _upi = await Upi.GetAsync();
        _hasPin = await Pins.IsSetAsync();
        // Loaded before MakePreview because the preview passes the shop name along.
        _shop = (await Settings.GetCompanyAsync())?.CompanyName;
        MakePreview();
    }

    /// <summary>Writes a test QR for ₹1 with the typed UPI details.</summary>
    private void MakePreview() => _preview = UpiService.QrFor(
        new UpiSettings { UpiId = _upi.UpiId, PayeeName = _upi.PayeeName },
        1m, _shop)?.ImageSource;

    /// <summary>Receives the QR picture the shopkeeper chose.</summary>
    private async Task Upload(InputFileChangeEventArgs e)
    {
        try
        {
            // Rejects files over 1,048,576 bytes by their reported size before reading anything;
            // for example, a 2,000,000-byte photo stops here, an error is shown and any earlier
            // picture stays in place.
            if (e.File.Size > 1_048_576)
                throw new ArgumentException(
                    "The picture is too large. Use one under 1 MB.");

            using var mem = new MemoryStream();
            // OpenReadStream's own default limit is 512,000 bytes, so the same 1 MB cap is passed
            // here to let every file the check above allows be read.
            await using var stream = e.File.OpenReadStream(1_048_576);
            await stream.CopyToAsync(mem);
            // The bytes become a data address through UpiService.ToDataAddress and are stored on
            // the working copy only, which is why the notice says Save is still needed.
            _upi.QrImage = UpiService.ToDataAddress(mem.ToArray());
            Ui.Show("Picture added. Press Save UPI to keep it.");
        }
        catch (Exception ex) { Ui.Error(ex.Message); }
    }

    private void RemoveImage()
    {
        // PreferImage is cleared with the image because its checkbox is rendered only while a
        // picture exists; leaving it true would keep a setting the user can no longer see or
        // change.
        _upi.QrImage = null;
        _upi.PreferImage = false;
    }

    private async Task Save()
    {
        try
        {
            // If SaveAsync throws, the catch shows its message and the PIN and preview stay as
            // they were, so the user can correct them and press Save again.
            await Upi.SaveAsync(_upi, _pin);
            // On success the PIN is wiped so it is not kept or shown again, and the preview is
            // rebuilt from the saved ID and name.
            _pin = "";
            MakePreview();
            Ui.Show("UPI details saved.");
        }
        catch (Exception ex) { Ui.Error(ex.Message); }
    }

    /// <summary>
    /// Render order: heading and explainer, UPI ID and payee inputs, file picker, the
    /// uploaded-picture block when QrImage is set, the due-bills checkbox, the PIN field when a PIN
    /// exists, the test QR when one was made, then Save. The conditional blocks keep fixed sequence
    /// numbers, so diffs stay stable as the blocks appear and disappear.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "card");
        builder.AddMarkupContent(2, "<h3>UPI payment</h3>\n    ");
        builder.AddMarkupContent(3, "<p class=\"small muted\">Your customer scans and pays straight into your bank. The app cannot see the payment: you confirm it and save the bill as UPI.</p>\n    ");

        builder.OpenElement(4, "label");
        builder.AddContent(5, "UPI ID");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "placeholder", "name@bank");
        builder.AddAttribute(8, "autocomplete", "off");
        // The text inputs bind on the change event, so _upi is updated when a field loses focus,
        // not per keystroke.
        builder.AddAttribute(9, "value", BindConverter.FormatValue(_upi.UpiId));
        builder.AddAttribute(10, "onchange",
            EventCallback.Factory.CreateBinder(this, value => _upi.UpiId = value, _upi.UpiId));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n    ");

        builder.OpenElement(12, "label");
        builder.AddContent(13, "Name shown to the customer");
        builder.OpenElement(14, "input");
        builder.AddAttribute(15, "placeholder", "Your shop name");
        builder.AddAttribute(16, "value", BindConverter.FormatValue(_upi.PayeeName));
        builder.AddAttribute(17, "onchange",
            EventCallback.Factory.CreateBinder(this, value => _upi.PayeeName = value, _upi.PayeeName));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n    ");

        builder.OpenElement(19, "label");
        builder.AddContent(20, "Your QR picture (optional, PNG or JPG)");
        // InputFile calls Upload on each pick; accept narrows the browser's file chooser to PNG
        // and JPEG.
        builder.OpenComponent<InputFile>(21);
        builder.AddComponentParameter(22, "OnChange",
            EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Upload));
        builder.AddComponentParameter(23, "accept", "image/png,image/jpeg");
        builder.CloseComponent();
        builder.CloseElement();

        // Shown only while _upi holds a picture, whether just uploaded or loaded from the saved
        // settings. The block previews the picture and offers removal and the PreferImage choice.
        if (_upi.QrImage != null)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "upi-box");
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "class", "upi-qr");
            builder.OpenElement(28, "img");
            builder.AddAttribute(29, "src", _upi.QrImage);
            builder.AddAttribute(30, "alt", "Your uploaded QR");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\n            ");
            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "type", "button");
            builder.AddAttribute(34, "class", "btn danger sm");
            builder.AddAttribute(35, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, RemoveImage));
            builder.AddContent(36, "Remove picture");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\n        ");

            builder.OpenElement(38, "label");
            builder.AddAttribute(39, "class", "check");
            builder.OpenElement(40, "input");
            builder.AddAttribute(41, "type", "checkbox");
            // Checkboxes bind through checked, and SetUpdatesAttributeName below names checked
            // instead of value.
            builder.AddAttribute(42, "checked", BindConverter.FormatValue(_upi.PreferImage));
            builder.AddAttribute(43, "onchange",
                EventCallback.Factory.CreateBinder(this, value => _upi.PreferImage = value, _upi.PreferImage));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddContent(44, " Always show this picture (the customer types the amount)");
            builder.CloseElement();
        }

        builder.OpenElement(45, "label");
        builder.AddAttribute(46, "class", "check");
        builder.OpenElement(47, "input");
        builder.AddAttribute(48, "type", "checkbox");
        // Rendered whether or not a picture exists, unlike PreferImage; its label notes that it
        // needs the UPI ID.
        builder.AddAttribute(49, "checked", BindConverter.FormatValue(_upi.PrintOnDueBills));
        builder.AddAttribute(50, "onchange",
            EventCallback.Factory.CreateBinder(this, value => _upi.PrintOnDueBills = value, _upi.PrintOnDueBills));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddContent(51, " Print a pay QR on bills with a balance (needs the UPI ID)");
        builder.CloseElement();

        if (_hasPin)
        {
            builder.OpenElement(52, "label");
            builder.AddContent(53, "Screen PIN (to change UPI details)");
            builder.OpenElement(54, "input");
            builder.AddAttribute(55, "type", "password");
            builder.AddAttribute(56, "inputmode", "numeric");
            // The PIN travels with Save; this field only caps its length at 6 characters in the
            // browser.
            builder.AddAttribute(57, "maxlength", "6");
            builder.AddAttribute(58, "autocomplete", "off");
            builder.AddAttribute(59, "value", BindConverter.FormatValue(_pin));
            builder.AddAttribute(60, "onchange",
                EventCallback.Factory.CreateBinder(this, value => _pin = value, _pin));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }

        // The test QR is built from the ID and payee name alone, not from the uploaded picture, so
        // scanning it checks the typed details.
        if (_preview != null)
        {
            builder.AddMarkupContent(61, "<p class=\"small muted\">Test it: scan this ₹1 QR with your own phone and check your name appears.</p>\n        ");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "upi-box");
            builder.OpenElement(64, "span");
            builder.AddAttribute(65, "class", "upi-qr");
            builder.OpenElement(66, "img");
            builder.AddAttribute(67, "src", _preview);
            builder.AddAttribute(68, "alt", "Test QR");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "row end");
        builder.OpenElement(71, "button");
        builder.AddAttribute(72, "type", "button");
        builder.AddAttribute(73, "class", "btn primary");
        // Save sends the whole working copy and the typed PIN.
        builder.AddAttribute(74, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddContent(75, "Save UPI");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
