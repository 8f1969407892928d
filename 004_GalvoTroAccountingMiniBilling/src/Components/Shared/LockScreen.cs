/*
 * Blocks the app behind a PIN prompt and raises OnUnlocked once the person gets past it.
 * Submitting the form runs Unlock, which asks PinService to check the typed PIN. The "Forgot the
 * PIN?" link switches on a second section. There, Reset compares the typed email with the licence
 * owner, signs in through ActivationClient, clears the stored PIN with SetAsync(null) and then
 * raises OnUnlocked. Either path puts any failure message into _error, which shows under the PIN
 * box. The markup is built by hand, and the sequence numbers are fixed by position so the
 * renderer's diffing lines up between renders.
 */
using GalvoTro.Accounting.MiniBilling.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>Covers the window until the right PIN goes in or the shop has been signed in again.</summary>
public class LockScreen : ComponentBase
{
    /// <summary>
    /// Shown as the heading next to the logo.
    /// </summary>
    [Parameter] public string Shop { get; set; } = "";
    /// <summary>
    /// Hiding the lock screen is left to the parent; this component only reports that unlocking
    /// succeeded.
    /// </summary>
    [Parameter] public EventCallback OnUnlocked { get; set; }

    /// <summary>
    /// Filled by the element reference capture on the PIN input during rendering, so it is only
    /// usable after the first render.
    /// </summary>
    private ElementReference _box;
    /// <summary>
    /// While _error is null, no warning paragraph is rendered.
    /// </summary>
    private string _pin = "", _email = "", _password = "", _error;
    /// <summary>
    /// _forgot chooses between the link and the email and password section, and _busy disables the
    /// Remove PIN button while Reset runs.
    /// </summary>
    private bool _forgot, _busy;
    [Inject] private PinService Pins { get; set; }
    [Inject] private ActivationClient Activation { get; set; }
    [Inject] private LicenceService Licence { get; set; }

    /// <summary>
    /// The PIN box gets focus once, after the first render, because _box has no element behind it
    /// before then.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender) await _box.FocusAsync();
    }

    /// <summary>
    /// Runs on form submit, so pressing Enter in the PIN box and clicking Unlock both come here.
    /// </summary>
    private async Task Unlock()
    {
        try
        {
            // OnUnlocked is raised only when VerifyAsync returns true; a false result gives the
            // wrong-PIN message.
            if (await Pins.VerifyAsync(_pin)) await OnUnlocked.InvokeAsync();
            else _error = "That PIN is not right.";
        }
        catch (Exception ex)
        {
            // The exception's message is shown to the person as it is.
            _error = ex.Message;
        }
        // The box is emptied after every attempt, whether the PIN was right, wrong or the check
        // threw.
        _pin = "";
    }

    private async Task Reset()
    {
        // Set before any await, so the button shows disabled while the sign-in call is pending.
        _busy = true;
        try
        {
            // Only the account that wrote the file may clear its PIN; a stranger's email proves nothing.
            var owner = Licence.Status.Licence?.Email;
            if (owner is not null && !owner.Equals(_email.Trim(), StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Use the account this PC was activated with.");
            // If this throws, the PIN is not cleared and the error is shown instead.
            await Activation.ActivateAsync(_email, _password);
            // Signing back in proves it is the shop, which is all a forgotten PIN was in the way of.
            await Pins.SetAsync(null);
            // Raised only after both the sign-in and the PIN clearing have completed.
            await OnUnlocked.InvokeAsync();
        }
        catch (Exception ex) { _error = ex.Message; }
        finally { _busy = false; _password = ""; }
    }

    /// <summary>
    /// Builds the hero layout: the logo and shop name on one side, and the PIN form on the other.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hero");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "hero-art");
        builder.AddMarkupContent(4, "<img src=\"logo.png\" alt=\"Norbeza\">\n        ");
        builder.OpenElement(5, "h2");
        builder.AddContent(6, Shop);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n        ");
        builder.AddMarkupContent(8, "<p>The screen is locked.</p>");
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n    ");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "hero-body");
        builder.OpenElement(12, "form");
        builder.AddAttribute(13, "class", "card hero-form");
        // Binds form submit to Unlock, so both the Unlock submit button and Enter trigger it.
        builder.AddAttribute(14, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, Unlock));
        builder.AddMarkupContent(15, "<h2>Enter your PIN</h2>\n            ");
        builder.OpenElement(16, "label");
        builder.AddContent(17, "PIN");
        builder.OpenElement(18, "input");
        builder.AddAttribute(19, "type", "password");
        builder.AddAttribute(20, "inputmode", "numeric");
        // The browser stops the PIN input at six characters; nothing in Unlock checks the length
        // again.
        builder.AddAttribute(21, "maxlength", "6");
        builder.AddAttribute(22, "autocomplete", "off");
        builder.AddAttribute(23, "value", BindConverter.FormatValue(_pin));
        // oninput updates _pin on every keystroke, so the value is current when the form is
        // submitted.
        builder.AddAttribute(24, "oninput", EventCallback.Factory.CreateBinder(this, value => _pin = value, _pin));
        // Marks "value" as the attribute the binder keeps in step, so the renderer does not
        // overwrite what the person is typing.
        builder.SetUpdatesAttributeName("value");
        builder.AddElementReferenceCapture(25, reference => _box = reference);
        builder.CloseElement();
        builder.CloseElement();
        // The warning appears between the PIN box and the Unlock button.
        if (_error != null)
        {
            builder.OpenElement(26, "p");
            builder.AddAttribute(27, "class", "warn-text");
            builder.AddContent(28, _error);
            builder.CloseElement();
        }
        builder.AddMarkupContent(29, "<button type=\"submit\" class=\"btn primary big block gap-top\">Unlock</button>");
        // The link and the sign-in section are never shown together; the link's click sets
        // _forgot.
        if (!_forgot)
        {
            builder.OpenElement(30, "p");
            builder.AddAttribute(31, "class", "row end");
            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "type", "button");
            builder.AddAttribute(34, "class", "link");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _forgot = true; }));
            builder.AddContent(36, "Forgot the PIN?");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(37, "<p class=\"small muted\">Sign in with your subscription account to remove the PIN. Needs internet.</p>\n                ");
            builder.OpenElement(38, "label");
            builder.AddContent(39, "Email");
            builder.OpenElement(40, "input");
            builder.AddAttribute(41, "type", "email");
            builder.AddAttribute(42, "value", BindConverter.FormatValue(_email));
            // Email and password use onchange, so each value is stored when its field commits
            // rather than on every key.
            builder.AddAttribute(43, "onchange", EventCallback.Factory.CreateBinder(this, value => _email = value, _email));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(44, "\n                ");
            builder.OpenElement(45, "label");
            builder.AddContent(46, "Password");
            builder.OpenElement(47, "input");
            builder.AddAttribute(48, "type", "password");
            builder.AddAttribute(49, "value", BindConverter.FormatValue(_password));
            builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => _password = value, _password));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n                ");
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "type", "button");
            builder.AddAttribute(54, "class", "btn block gap-top");
            // Bound to _busy, so the button cannot start a second Reset while one is running.
            builder.AddAttribute(55, "disabled", _busy);
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reset));
            builder.AddContent(57, "Remove PIN");
            builder.CloseElement();
        }
        // Closes the form, the hero body and the outer hero div, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
