/*
 * A two-step password reset page, built with a hand-written render tree instead of Razor markup.
 * Step 1 takes an email or username and asks the auth service to send a reset message. Step 2
 * takes the pasted reset code and a new password, checks them locally, calls the reset service,
 * and on success navigates to the login page. All state lives in private fields that the event
 * callbacks change. Blazor re-renders after each callback, so BuildRenderTree only reads _step,
 * _busy, _error and _info to choose which branch, labels and banners to show.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

/// <summary>
/// The auth layout wraps this page, and the route attribute makes it reachable at /forgot.
/// </summary>
[Layout(typeof(Layout.AuthLayout))]
[Route("/forgot")]
public class ForgotPassword : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AuthService Auth { get; set; } = default!;

    private int _step = 1;              // 1 = request code, 2 = enter code + new password
    /// <summary>
    /// Bound to the step 1 input and left alone when switching steps, so going Back shows the value
    /// still filled in.
    /// </summary>
    private string _id = "";
    private string _token = "";
    private string _pwd = "";
    private string _confirm = "";
    /// <summary>
    /// _busy disables every input and swaps button labels for spinners while a request is pending.
    /// _show toggles plain-text display for both password fields at once.
    /// </summary>
    private bool _busy, _show;
    /// <summary>
    /// A null value means no banner is rendered. _info is only ever displayed in the step 1 branch.
    /// </summary>
    private string? _error, _info;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The integer sequence numbers must stay literal and fixed for each source position so the
        // renderer's diff can match frames between renders. The two branches use disjoint ranges
        // (17–59 and 60–132), and reusing a number in both would confuse that matching.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Forgot password")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "auth-page");

        // Hero header
        builder.OpenElement(6, "section");
        builder.AddAttribute(7, "class", "auth-hero");
        // Static branding is emitted as raw markup, so the renderer never diffs its contents.
        builder.AddMarkupContent(8, "<div class=\"brand-row\"><img class=\"logo-img\" src=\"logo.png\" alt=\"Norbeza\"><span>GalvoTro <span style=\"opacity:.85;font-weight:600\">Accounting</span></span></div>\n        ");
        builder.OpenElement(9, "h1");
        // The heading and the subtitle below it follow _step, so switching steps changes the
        // header text without leaving the page.
        builder.AddContent(10, _step == 1 ? "Forgot password?" : "Set a new password");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n        ");
        builder.OpenElement(12, "p");
        builder.AddContent(13, _step == 1
            ? "Enter your email or username and we'll send you a reset link."
            : "Paste the reset code from your email and choose a new password.");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n\n    ");

        // Card
        builder.OpenElement(15, "section");
        builder.AddAttribute(16, "class", "auth-card");

        if (_step == 1)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "field");
            builder.AddMarkupContent(19, "<label for=\"fid\">Email or username</label>\n                ");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "input-wrap");
            builder.OpenComponent<Icon>(22);
            builder.AddComponentParameter(23, "Name", "mail");
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\n                    ");
            builder.OpenElement(25, "input");
            builder.AddAttribute(26, "id", "fid");
            builder.AddAttribute(27, "class", "input");
            builder.AddAttribute(28, "autocapitalize", "none");
            builder.AddAttribute(29, "inputmode", "email");
            builder.AddAttribute(30, "placeholder", "you@company.com");
            // Blazor omits a boolean attribute entirely when its value is false, so the input
            // becomes disabled only while _busy is true.
            builder.AddAttribute(31, "disabled", _busy);
            builder.AddAttribute(32, "value", BindConverter.FormatValue(_id));
            // Two-way binding: the value is formatted from _id, and each keystroke writes back
            // through the oninput binder. SetUpdatesAttributeName marks "value" as changed by that
            // event so the renderer keeps its copy in sync with the browser.
            builder.AddAttribute(33, "oninput", EventCallback.Factory.CreateBinder(this, value => _id = value, _id));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // _info is set only by a successful SendAsync and is cleared by the "already have a
            // code" button.
            if (_info != null)
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "banner ok mb");
                builder.OpenComponent<Icon>(36);
                builder.AddComponentParameter(37, "Name", "check-circle");
                builder.CloseComponent();
                builder.OpenElement(38, "span");
                builder.AddContent(39, _info);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_error != null)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "banner err mb");
                builder.OpenComponent<Icon>(42);
                builder.AddComponentParameter(43, "Name", "alert");
                builder.CloseComponent();
                builder.OpenElement(44, "span");
                builder.AddContent(45, _error);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(46, "button");
            builder.AddAttribute(47, "class", "btn btn-primary btn-block");
            // Whitespace-only input counts as blank, so from this button SendAsync only runs with
            // a non-blank identifier and never while a request is pending.
            builder.AddAttribute(48, "disabled", _busy || string.IsNullOrWhiteSpace(_id));
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
            if (_busy)
            {
                builder.AddMarkupContent(50, "<span class=\"spinner sm\"></span>");
                builder.AddMarkupContent(51, "<span>Sending…</span>");
            }
            else
            {
                builder.OpenComponent<Icon>(52);
                builder.AddComponentParameter(53, "Name", "send");
                builder.CloseComponent();
                builder.AddMarkupContent(54, "<span>Send reset link</span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n            ");

            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "btn btn-ghost btn-block mt-s");
            // Moving to step 2 clears both banners so a result from step 1 does not carry over.
            // The entered _id and any typed code or passwords are kept.
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _step = 2;
                _error = null;
                _info = null;
            }));
            builder.AddContent(59, "I already have a reset code");
            builder.CloseElement();
        }
        else
        {
            // Reset code
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "field");
            builder.AddMarkupContent(62, "<label for=\"rt\">Reset code</label>\n                ");
            builder.OpenElement(63, "input");
            builder.AddAttribute(64, "id", "rt");
            builder.AddAttribute(65, "class", "input");
            builder.AddAttribute(66, "autocapitalize", "none");
            builder.AddAttribute(67, "placeholder", "Paste the code from the email");
            builder.AddAttribute(68, "disabled", _busy);
            builder.AddAttribute(69, "value", BindConverter.FormatValue(_token));
            builder.AddAttribute(70, "oninput", EventCallback.Factory.CreateBinder(this, value => _token = value, _token));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(71, "\n            ");

            // New password
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "field");
            builder.AddMarkupContent(74, "<label for=\"np\">New password</label>\n                ");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "input-wrap");
            builder.OpenComponent<Icon>(77);
            builder.AddComponentParameter(78, "Name", "lock");
            builder.CloseComponent();
            builder.AddMarkupContent(79, "\n                    ");
            builder.OpenElement(80, "input");
            builder.AddAttribute(81, "id", "np");
            builder.AddAttribute(82, "class", "input");
            // Both password inputs read the same _show flag, so the single eye toggle reveals or
            // hides them together.
            builder.AddAttribute(83, "type", _show ? "text" : "password");
            builder.AddAttribute(84, "autocomplete", "new-password");
            builder.AddAttribute(85, "placeholder", "At least 8 characters");
            builder.AddAttribute(86, "disabled", _busy);
            builder.AddAttribute(87, "value", BindConverter.FormatValue(_pwd));
            builder.AddAttribute(88, "oninput", EventCallback.Factory.CreateBinder(this, value => _pwd = value, _pwd));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(89, "\n                    ");
            builder.OpenElement(90, "button");
            // An explicit type of "button" keeps this toggle from acting as a submit button if the
            // markup ends up inside a form.
            builder.AddAttribute(91, "type", "button");
            builder.AddAttribute(92, "class", "icon-btn plain trail");
            builder.AddAttribute(93, "aria-label", "Show password");
            builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _show = !_show; }));
            builder.OpenComponent<Icon>(95);
            builder.AddComponentParameter(96, "Name", _show ? "eye-off" : "eye");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\n            ");

            // Confirm password
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "field");
            builder.AddMarkupContent(100, "<label for=\"cp\">Confirm password</label>\n                ");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "input-wrap");
            builder.OpenComponent<Icon>(103);
            builder.AddComponentParameter(104, "Name", "lock");
            builder.CloseComponent();
            builder.OpenElement(105, "input");
            builder.AddAttribute(106, "id", "cp");
            builder.AddAttribute(107, "class", "input");
            builder.AddAttribute(108, "type", _show ? "text" : "password");
            builder.AddAttribute(109, "autocomplete", "new-password");
            builder.AddAttribute(110, "disabled", _busy);
            builder.AddAttribute(111, "value", BindConverter.FormatValue(_confirm));
            builder.AddAttribute(112, "oninput", EventCallback.Factory.CreateBinder(this, value => _confirm = value, _confirm));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Step 2 has only an error banner, because nothing in this branch ever sets _info.
            if (_error != null)
            {
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "banner err mb");
                builder.OpenComponent<Icon>(115);
                builder.AddComponentParameter(116, "Name", "alert");
                builder.CloseComponent();
                builder.OpenElement(117, "span");
                builder.AddContent(118, _error);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(119, "button");
            builder.AddAttribute(120, "class", "btn btn-primary btn-block");
            // Unlike the send button, this one is disabled only while busy. Empty or invalid
            // fields are caught by the checks in ResetAsync, which then show an error message.
            builder.AddAttribute(121, "disabled", _busy);
            builder.AddAttribute(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetAsync));
            if (_busy)
            {
                builder.AddMarkupContent(123, "<span class=\"spinner sm\"></span>");
                builder.AddMarkupContent(124, "<span>Saving…</span>");
            }
            else
            {
                builder.OpenComponent<Icon>(125);
                builder.AddComponentParameter(126, "Name", "check");
                builder.CloseComponent();
                builder.AddMarkupContent(127, "<span>Reset password</span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(128, "\n            ");

            builder.OpenElement(129, "button");
            builder.AddAttribute(130, "class", "btn btn-ghost btn-block mt-s");
            builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Back clears only the error. The token and both passwords stay in their fields,
                // so returning to step 2 shows them again.
                _step = 1;
                _error = null;
            }));
            builder.AddContent(132, "Back");
            builder.CloseElement();
        }

        // Back to sign in
        builder.OpenElement(133, "p");
        builder.AddAttribute(134, "class", "mt");
        builder.AddAttribute(135, "style", "text-align:center");
        // A plain anchor shown under both steps. Following it leaves the page without resetting
        // any of its fields.
        builder.OpenElement(136, "a");
        builder.AddAttribute(137, "href", "/login");
        builder.AddAttribute(138, "class", "small bold");
        builder.OpenComponent<Icon>(139);
        builder.AddComponentParameter(140, "Name", "arrow-left");
        builder.AddComponentParameter(141, "Size", 14);
        builder.CloseComponent();
        builder.AddContent(142, " Back to sign in");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// _busy is set and the banners cleared before the await. ComponentBase re-renders when the
    /// handler's task yields at that await, so the spinner appears during the request. It renders
    /// again when the task completes, showing the result.
    /// </summary>
    private async Task SendAsync()
    {
        _busy = true; _error = null; _info = null;

        var r = await Auth.ForgotPasswordAsync(_id);

        _busy = false;
        // The service's message is displayed either way: a success message goes in the green
        // banner and a failure message in the red one.
        if (r.Success) { _info = r.Message; }
        else { _error = r.Message; }
    }

    private async Task ResetAsync()
    {
        _error = null;
        // The checks run in order and the first one that fails wins. For example, code "abc",
        // password "short1" (6 characters) and a different confirmation produce only the length
        // error.
        if (string.IsNullOrWhiteSpace(_token)) { _error = "Enter the reset code from your email."; return; }
        // Length counts UTF-16 characters, including spaces, so eight spaces pass this check.
        if (_pwd.Length < 8) { _error = "Password must be at least 8 characters."; return; }
        if (_pwd != _confirm) { _error = "Passwords don't match."; return; }

        // _busy is set only after local validation passes, so a validation error renders without a
        // spinner appearing first.
        _busy = true;
        var r = await Auth.ResetPasswordAsync(_token, _pwd);
        _busy = false;

        // On failure the page stays on step 2 with every field intact, so the user can correct the
        // code or password and retry.
        if (!r.Success) { _error = r.Message; return; }

        // replace: true swaps out the current history entry, so pressing back from login does not
        // return to this form. forceLoad: false keeps the navigation client-side, without a full
        // page reload.
        Nav.NavigateTo("/login", forceLoad: false, replace: true);
    }
}
