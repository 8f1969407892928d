/*
 * Renders the activation screen and runs the sign-in that activates the machine. The email and
 * password inputs are bound to fields. Submitting the form calls SignIn, which hands both to
 * ActivationClient.ActivateAsync and moves to the home route only if that call returns without
 * throwing. Each failure becomes a message in _error, which the render shows above the submit
 * button. _busy disables that button and changes its label while the call runs. Buy tries to open
 * the purchase page in the system browser and, when that fails, asks the user to open the address
 * by hand.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

/// <summary>
/// The first-run page: sign in with the mailed credentials and this machine
/// joins the subscription.
/// </summary>
[Route("/activate")]
public class Activate : ComponentBase
{
    [Inject] private ActivationClient Activation { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    private string _email = "";
    private string _password = "";
    /// <summary>
    /// Null hides the warning paragraph; any text makes the next render show it.
    /// </summary>
    private string? _error;
    /// <summary>
    /// True only while SignIn awaits the server; it drives the disabled state and the label of the
    /// submit button.
    /// </summary>
    private bool _busy;

    private async Task SignIn()
    {
        // Setting these before the first await lets the render Blazor runs when the handler yields
        // show the busy label and drop the old warning while the request is still out.
        _busy = true;
        _error = null;
        try
        {
            await Activation.ActivateAsync(_email, _password);
            // Reached only when ActivateAsync returns normally; forceLoad false keeps this an
            // in-app route change rather than a full page reload.
            Navigation.NavigateTo("/", forceLoad: false);
        }
        catch (HttpRequestException)
        {
            // Network failures get a fixed hint instead of the raw exception text.
            _error = "The server could not be reached. Check the internet connection.";
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports a timeout as TaskCanceledException, so this case is read as a
            // slow server; it must stay before the general catch below, which would otherwise take
            // it.
            _error = "The server took too long to answer. Please try again.";
        }
        catch (Exception ex)
        {
            // Any other exception's message is shown as is, so the wording of errors thrown by
            // ActivationClient reaches the user.
            _error = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike: the button is enabled again and the password is
            // wiped, so every retry needs it typed anew.
            _busy = false;
            _password = "";
        }
    }

    /// <summary>Opens the website where a subscription is bought.</summary>
    private async Task Buy()
    {
        try
        {
            // OpenAsync returning false and throwing are handled the same way: the address is put
            // into _error for the user to copy.
            if (!await Launcher.Default.OpenAsync(AppEndpoints.BuyPage))
                _error = $"Open {AppEndpoints.BuyPage} in your browser.";
        }
        catch (Exception) { _error = $"Open {AppEndpoints.BuyPage} in your browser."; }
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so the renderer can diff one render against the
    /// next; the error paragraph keeps 48 to 50 whether or not it is emitted. Open and close calls
    /// pair up: the hero div wraps the art column and the body column, and the form holds the
    /// inputs and both buttons.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hero");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "hero-art");
        builder.AddMarkupContent(4, "<img src=\"logo.png\" alt=\"Norbeza\">\n        ");
        builder.AddMarkupContent(5, "<h2>GalvoTro Mini Billing</h2>\n        ");
        builder.AddMarkupContent(6, "<p>Fast billing for your shop that keeps working without internet.</p>\n        ");
        builder.OpenElement(7, "ul");
        builder.OpenElement(8, "li");
        builder.OpenComponent<Icon>(9);
        builder.AddComponentParameter(10, "Name", "bolt");
        builder.CloseComponent();
        builder.AddContent(11, "Bill in a few seconds from the keyboard");
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n            ");
        builder.OpenElement(13, "li");
        builder.OpenComponent<Icon>(14);
        builder.AddComponentParameter(15, "Name", "shield");
        builder.CloseComponent();
        builder.AddContent(16, "Data encrypted on your own PC");
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n            ");
        builder.OpenElement(18, "li");
        builder.OpenComponent<Icon>(19);
        builder.AddComponentParameter(20, "Name", "pulse");
        builder.CloseComponent();
        builder.AddContent(21, "Checks, backs up and repairs itself");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(22, "\n    ");

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "hero-body");
        builder.OpenElement(25, "form");
        builder.AddAttribute(26, "class", "card hero-form");
        // Submitting the form, by Enter or by the primary button, runs SignIn.
        builder.AddAttribute(27, "onsubmit",
            EventCallback.Factory.Create<EventArgs>(this, SignIn));

        builder.OpenElement(28, "h2");
        builder.AddContent(29, "Activate this ");
        // The heading ends in "PC" on Windows and "device" on other platforms.
        builder.AddContent(30, AppPlatform.IsWindows ? "PC" : "device");
        builder.CloseElement();
        builder.AddMarkupContent(31, "\n            ");
        builder.AddMarkupContent(32, "<p class=\"muted\">A subscription is needed to use Mini Billing. Buy it on our website, set your password from the email we send, then sign in here once. Internet is needed only for this step.</p>\n            ");

        builder.OpenElement(33, "label");
        builder.AddContent(34, "Email");
        builder.OpenElement(35, "input");
        builder.AddAttribute(36, "type", "email");
        builder.AddAttribute(37, "autocomplete", "username");
        // Two-way binding: value is written from _email and the onchange binder writes back, so
        // _email is updated on the change event, not on each keystroke.
        builder.AddAttribute(38, "value", BindConverter.FormatValue(_email));
        builder.AddAttribute(39, "onchange",
            EventCallback.Factory.CreateBinder(this, value => _email = value, _email));
        // Tells the renderer this event updates the element's value, keeping its stored copy in
        // step with what the browser already shows.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(40, "\n            ");

        builder.OpenElement(41, "label");
        builder.AddContent(42, "Password");
        builder.OpenElement(43, "input");
        builder.AddAttribute(44, "type", "password");
        builder.AddAttribute(45, "autocomplete", "current-password");
        // Bound like the email; because SignIn empties _password in finally, the next render
        // clears this box.
        builder.AddAttribute(46, "value", BindConverter.FormatValue(_password));
        builder.AddAttribute(47, "onchange",
            EventCallback.Factory.CreateBinder(this, value => _password = value, _password));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        if (_error != null)
        {
            builder.OpenElement(48, "p");
            builder.AddAttribute(49, "class", "warn-text");
            builder.AddContent(50, _error);
            builder.CloseElement();
        }

        builder.OpenElement(51, "button");
        builder.AddAttribute(52, "type", "submit");
        builder.AddAttribute(53, "class", "btn primary big block gap-top");
        // Blazor omits the disabled attribute when the value is false, so the button is inert only
        // during SignIn.
        builder.AddAttribute(54, "disabled", _busy);
        builder.AddContent(55, _busy ? "Activating…" : "Sign in and activate");
        builder.CloseElement();
        builder.AddMarkupContent(56, "\n            ");

        builder.OpenElement(57, "button");
        // Type button keeps this click from submitting the form and starting SignIn.
        builder.AddAttribute(58, "type", "button");
        builder.AddAttribute(59, "class", "btn block gap-top");
        builder.AddAttribute(60, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, Buy));
        builder.AddContent(61, "Buy a subscription on the website");
        builder.CloseElement();
        builder.AddMarkupContent(62, "\n            ");

        builder.OpenElement(63, "p");
        builder.AddAttribute(64, "class", "small muted");
        // The address is always printed under the button as a fallback when no browser opens.
        builder.AddContent(65, AppEndpoints.BuyPage);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
