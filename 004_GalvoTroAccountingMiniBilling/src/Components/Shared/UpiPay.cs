/*
 * Shows a UPI QR for the bill's amount. On start it loads the UPI settings and the shop's company
 * name once. It then asks UpiService.QrFor for a QR built from those settings, the amount and the
 * name. When the parent passes a different Amount, the QR is rebuilt. The small QR and the "Show
 * large" link both open a full overlay, and clicking the veil or Done closes it. If no QR can be
 * built once loading is done and the amount is above zero, a hint points to Settings.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// Shows the shop's UPI QR for what a bill is worth, so the customer can pay with any UPI app instead of handing over cash.
/// <para/>
/// Nothing is collected here. The shop still has to see the money arrive before the bill is saved.
/// </summary>
public class UpiPay : ComponentBase
{
    /// <summary>
    /// Shown with two decimals and the current culture's group separators, both in the small view
    /// and in the large one.
    /// </summary>
    [Parameter] public decimal Amount { get; set; }

    [Inject] private UpiService Upi { get; set; } = null!;
    [Inject] private SettingsService Settings { get; set; } = null!;

    /// <summary>
    /// An empty settings object stands in until OnInitializedAsync replaces it with the loaded
    /// settings.
    /// </summary>
    private UpiSettings _upi = new();
    /// <summary>
    /// Null when no company settings come back; it is passed to QrFor as it is.
    /// </summary>
    private string? _shop;
    /// <summary>
    /// When this stays null, the QR box is not drawn and at most the Settings hint appears.
    /// </summary>
    private UpiQr? _qr;
    /// <summary>
    /// _loaded stops OnParametersSet from building a QR before the settings arrive; _large switches
    /// the overlay on and off.
    /// </summary>
    private bool _loaded, _large;
    /// <summary>
    /// Holds the Amount used by the last Make, so a parent re-render with the same total does not
    /// rebuild the QR.
    /// </summary>
    private decimal _shown = -1;

    /// <summary>
    /// While this awaits, the first render sees _qr null and _loaded false, so nothing is drawn
    /// yet.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _upi = await Upi.GetAsync();
        _shop = (await Settings.GetCompanyAsync())?.CompanyName;
        _loaded = true;
        // Builds the first QR as soon as the settings and the name are in hand.
        Make();
    }

    protected override void OnParametersSet()
    {
        // The QR follows the amount whenever the bill's total changes.
        if (_loaded && Amount != _shown) Make();
    }

    private void Make()
    {
        // Recorded first, so the next parameter check compares against this amount.
        _shown = Amount;
        _qr = UpiService.QrFor(_upi, Amount, _shop);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var qr = _qr;
        if (qr != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "upi-box");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", "upi-qr");
            builder.AddAttribute(5, "title", "Show large for the customer");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _large = true; }));
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "src", qr.ImageSource);
            builder.AddAttribute(9, "alt", "UPI QR");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n        ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "small");
            builder.OpenElement(13, "b");
            builder.AddMarkupContent(14, "Scan to pay ₹ ");
            // For example, 1234.5 is shown as 1,234.50 under a culture that groups with commas.
            builder.AddContent(15, Amount.ToString("N2"));
            builder.CloseElement();
            if (qr.UpiId != null)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "muted");
                builder.AddContent(18, qr.UpiId);
                builder.CloseElement();
            }
            builder.OpenElement(19, "div");
            // The note changes with HasAmount: a muted line when the amount is inside the QR, and
            // a warning that the customer must type it when it is not.
            builder.AddAttribute(20, "class", qr.HasAmount ? "muted" : "warn-text");
            builder.AddContent(21, qr.HasAmount ? "The amount is already in the QR." : "The customer types the amount.");
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n            ");
            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "type", "button");
            builder.AddAttribute(25, "class", "link");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _large = true; }));
            builder.AddContent(27, "Show large");
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n            ");
            builder.AddMarkupContent(29, "<div class=\"muted\">Save only after the money reaches you.</div>");
            builder.CloseElement();
            builder.CloseElement();
            // The overlay is drawn after the small box, and the veil behind it closes the overlay
            // when clicked.
            if (_large)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "veil");
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _large = false; }));
                builder.CloseElement();
                builder.AddMarkupContent(33, "\n        ");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "upi-large");
                builder.AddAttribute(36, "role", "dialog");
                builder.AddAttribute(37, "aria-label", "Scan to pay");
                builder.OpenElement(38, "h3");
                // Uses the payee name from the QR as the heading, and falls back to "Scan to pay"
                // when it is null.
                builder.AddContent(39, qr.PayeeName ?? "Scan to pay");
                builder.CloseElement();
                builder.AddMarkupContent(40, "\n            ");
                builder.OpenElement(41, "img");
                builder.AddAttribute(42, "src", qr.ImageSource);
                builder.AddAttribute(43, "alt", "UPI QR");
                builder.CloseElement();
                builder.AddMarkupContent(44, "\n            ");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "upi-amount");
                builder.AddMarkupContent(47, "₹ ");
                builder.AddContent(48, Amount.ToString("N2"));
                builder.CloseElement();
                if (qr.UpiId != null)
                {
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "muted");
                    builder.AddContent(51, qr.UpiId);
                    builder.CloseElement();
                }
                builder.OpenElement(52, "button");
                builder.AddAttribute(53, "type", "button");
                builder.AddAttribute(54, "class", "btn primary block gap-top");
                builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _large = false; }));
                builder.AddContent(56, "Done");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else if (_loaded && Amount > 0)
        {
            builder.AddMarkupContent(57, "<p class=\"small muted\">Add your UPI ID or QR picture in <a href=\"/settings\">Settings</a> to show a QR here.</p>");
        }
    }
}
