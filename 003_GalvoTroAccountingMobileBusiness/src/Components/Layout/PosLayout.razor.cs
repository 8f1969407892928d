/*
 * Layout for the counter-billing pages that repeats the main layout's session and company
 * redirects, then loads access rights. It either shows a locked card or wraps the page body in a
 * pos-shell div.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout
{
    public class PosLayout : LayoutComponentBase
    {
        [Inject] NavigationManager Nav { get; set; } = null!;
        [Inject] AccessService Access { get; set; } = null!;
        [Inject] AuthService Auth { get; set; } = null!;

        bool _ready, _denied;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing renders until initialization finishes, and an early redirect leaves it
            // blank.
            if (!_ready) return;

            if (_denied)
            {
                // The Back link is a plain anchor to "/home", not a NavigationManager call.
                builder.AddMarkupContent(0, "<div class=\"pos-center\"><div class=\"pos-card\">"
                    + "<h1>POS is locked</h1>"
                    + "<p>Your role or plan does not include counter billing. Ask your administrator.</p>"
                    + "<a class=\"pos-btn\" href=\"/home\">Back</a>"
                    + "</div></div>");
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "pos-shell");
            builder.AddContent(3, Body);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            if (Auth.Session == null)
            {
                StartupRoute route = await Auth.InitializeAsync();
                if (route == StartupRoute.Login)
                {
                    Nav.NavigateTo("/login", replace: true);
                    return;
                }

                if (route == StartupRoute.SelectCompany)
                {
                    Nav.NavigateTo("/company", replace: true);
                    return;
                }
            }
            else if (!Auth.HasCompany)
            {
                Nav.NavigateTo("/company", replace: true);
                return;
            }

            await Access.LoadAsync();
            // Denied when the user cannot create sales or the plan locks "POS"; either one alone
            // is enough.
            _denied = !Access.CanCreate("sales") || Access.PlanLocked("POS");
            _ready = true;
        }
    }
}
