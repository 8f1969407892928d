/*
 * Renders the sign-in page as a hand-built render tree. The page has a username and password form
 * inside an EditForm, a show/hide password toggle, an error banner and a submit button. Typed
 * input goes straight into a private LoginForm model through oninput binders. Either a valid form
 * submit or Enter in the password box calls SignInAsync. The shared _busy and _error fields decide
 * what the next render shows: a spinner with disabled controls while the call runs, then either an
 * error banner or navigation to /company.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

/// <summary>
/// Served at /login inside AuthLayout instead of the default layout.
/// </summary>
[LayoutAttribute(typeof(AuthLayout)), Route("/login")]
public class Login : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AuthService Auth { get; set; } = default!;

    private readonly LoginForm _form = new();
    /// <summary>
    /// _busy is true only while a login call is awaited and disables both inputs and the submit
    /// button; _show chooses between a plain-text and a masked password box.
    /// </summary>
    private bool _busy, _show;
    /// <summary>
    /// A null or empty value hides the error banner; any other value is shown as-is.
    /// </summary>
    private string? _error;

    /// <summary>
    /// Sequence numbers are constants tied to each position in the tree, so the renderer can diff
    /// frames between renders. Numbers 13–72 belong to the form content, which is why this method
    /// jumps from 12 to 73.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Sign in")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "auth-page");
        builder.AddMarkupContent(6, "<section class=\"auth-hero\"><div class=\"brand-row\"><img class=\"logo-img\" src=\"logo.png\" alt=\"Norbeza\"><span>GalvoTro <span style=\"opacity:.85;font-weight:600\">Accounting</span></span></div>\r\n        <h1>Welcome back</h1>\r\n        <p>Sign in to manage sales, purchases, banking and reports — from anywhere.</p></section>\r\n\r\n    ");

        builder.OpenElement(7, "section");
        builder.AddAttribute(8, "class", "auth-card");
        builder.OpenComponent<EditForm>(9);
        builder.AddComponentParameter(10, "Model", _form);
        builder.AddComponentParameter(11, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SignInAsync));
        // The EditContext argument is ignored; the method group BuildFormContent is itself the
        // RenderFragment that draws the fields.
        builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
        builder.AddMarkupContent(73, "\r\n\r\n        ");
        builder.AddMarkupContent(74, "<p class=\"muted small mt\" style=\"text-align:center\">You stay signed in on this device.</p>");
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n\r\n    ");

        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "muted small");
        builder.AddAttribute(78, "style", "text-align:center;padding:0 0 24px");
        builder.AddContent(79, "v");
        // The version text follows the literal "v", so a version of 1.2 shows as "v1.2".
        builder.AddContent(80, UpdateService.CurrentVersion);
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder form)
    {
        // Username field
        form.OpenElement(13, "div");
        form.AddAttribute(14, "class", "field");
        form.AddMarkupContent(15, "<label for=\"u\">Username or email</label>\r\n                ");
        form.OpenElement(16, "div");
        form.AddAttribute(17, "class", "input-wrap");
        form.OpenComponent<Icon>(18);
        form.AddComponentParameter(19, "Name", "user");
        form.CloseComponent();
        form.AddMarkupContent(20, "\r\n                    ");
        form.OpenElement(21, "input");
        form.AddAttribute(22, "id", "u");
        form.AddAttribute(23, "class", "input");
        form.AddAttribute(24, "autocomplete", "username");
        form.AddAttribute(25, "autocapitalize", "none");
        form.AddAttribute(26, "inputmode", "email");
        form.AddAttribute(27, "placeholder", "you@company.com");
        form.AddAttribute(28, "disabled", _busy);
        form.AddAttribute(29, "value", BindConverter.FormatValue(_form.Username));
        // The binder updates the model on every keystroke, not on change, so the submit button's
        // disabled state is recomputed as the user types.
        form.AddAttribute(30, "oninput", EventCallback.Factory.CreateBinder(this, v => _form.Username = v, _form.Username));
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.CloseElement();
        form.CloseElement();
        form.AddMarkupContent(31, "\r\n            ");

        // Password field
        form.OpenElement(32, "div");
        form.AddAttribute(33, "class", "field");
        form.AddMarkupContent(34, "<label for=\"p\">Password</label>\r\n                ");
        form.OpenElement(35, "div");
        form.AddAttribute(36, "class", "input-wrap");
        form.OpenComponent<Icon>(37);
        form.AddComponentParameter(38, "Name", "lock");
        form.CloseComponent();
        form.AddMarkupContent(39, "\r\n                    ");
        form.OpenElement(40, "input");
        form.AddAttribute(41, "id", "p");
        form.AddAttribute(42, "class", "input");
        // The same input switches type on each render, so the typed password survives toggling.
        form.AddAttribute(43, "type", _show ? "text" : "password");
        form.AddAttribute(44, "autocomplete", "current-password");
        form.AddAttribute(45, "placeholder", "Your password");
        form.AddAttribute(46, "disabled", _busy);
        form.AddAttribute(47, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKey));
        form.AddAttribute(48, "value", BindConverter.FormatValue(_form.Password));
        form.AddAttribute(49, "oninput", EventCallback.Factory.CreateBinder(this, v => _form.Password = v, _form.Password));
        form.SetUpdatesAttributeName("value");
        form.CloseElement();
        form.AddMarkupContent(50, "\r\n                    ");
        form.OpenElement(51, "button");
        form.AddAttribute(52, "type", "button");
        form.AddAttribute(53, "class", "icon-btn plain trail");
        form.AddAttribute(54, "aria-label", "Show password");
        // The handler only flips the flag; because the callback targets this component, it
        // re-renders afterwards and picks up the new input type and eye icon.
        form.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _show = !_show; }));
        form.OpenComponent<Icon>(56);
        form.AddComponentParameter(57, "Name", _show ? "eye-off" : "eye");
        form.CloseComponent();
        form.CloseElement();
        form.CloseElement();
        form.CloseElement();
        form.AddMarkupContent(58, "\r\n\r\n            ");
        form.AddMarkupContent(59, "<div class=\"row between mb\" style=\"margin-top:-4px\"><span></span>\r\n                <a href=\"/forgot\" class=\"small bold\">Forgot password?</a></div>");

        // If the failure message is empty, no banner appears even after a failed attempt.
        if (!string.IsNullOrEmpty(_error))
        {
            form.OpenElement(60, "div");
            form.AddAttribute(61, "class", "banner err mb");
            form.OpenComponent<Icon>(62);
            form.AddComponentParameter(63, "Name", "alert");
            form.CloseComponent();
            form.OpenElement(64, "span");
            form.AddContent(65, _error);
            form.CloseElement();
            form.CloseElement();
        }

        form.OpenElement(66, "button");
        form.AddAttribute(67, "type", "submit");
        form.AddAttribute(68, "class", "btn btn-primary btn-block");
        // Disabled while a call is running or when either field is blank after trimming. For
        // example, a username of "  " keeps it disabled.
        form.AddAttribute(69, "disabled", _busy || string.IsNullOrWhiteSpace(_form.Username) || string.IsNullOrWhiteSpace(_form.Password));
        if (_busy)
        {
            form.AddMarkupContent(70, "<span class=\"spinner sm\"></span>");
            form.AddMarkupContent(71, "<span>Signing in…</span>");
        }
        else
        {
            form.AddMarkupContent(72, "<span>Sign in</span>");
        }
        form.CloseElement();
    }

    private async Task OnKey(KeyboardEventArgs e)
    {
        // Applies the same conditions that enable the submit button, so Enter cannot start a
        // sign-in the button would refuse.
        if (e.Key == "Enter" && !_busy && !string.IsNullOrWhiteSpace(_form.Username) && !string.IsNullOrWhiteSpace(_form.Password))
            await SignInAsync();
    }

    private async Task SignInAsync()
    {
        // Blocks a second call while one is pending, for example a click racing an Enter key
        // press.
        if (_busy) return;
        // Clearing the error before awaiting lets the first render during the call drop the old
        // banner and show the spinner.
        _busy = true; _error = null;
        var r = await Auth.LoginAsync(_form.Username, _form.Password);
        _busy = false;
        // On failure the page stays put with _busy reset, so the user can correct the fields and
        // retry.
        if (!r.Success) { _error = r.Message; return; }
        // Replacing the history entry keeps the back button from returning to the login page after
        // a successful sign-in.
        Nav.NavigateTo("/company", replace: true);
    }

    /// <summary>
    /// Both fields start as empty strings, so the binders and whitespace checks never see null.
    /// </summary>
    private sealed class LoginForm { public string Username { get; set; } = ""; public string Password { get; set; } = ""; }
}
