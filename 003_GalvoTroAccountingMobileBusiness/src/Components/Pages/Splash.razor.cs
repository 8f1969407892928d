/*
 * Shows a fixed splash screen. After its first render it awaits the startup decision from
 * AuthService and navigates to company selection, the dashboard or the login page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages
{
    [Route("/")]
    [Microsoft.AspNetCore.Components.Layout(typeof(AuthLayout))]
    public class Splash : ComponentBase
    {
        [Inject] private NavigationManager Nav { get; set; } = null!;
        [Inject] private AuthService Auth { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The markup has no component state, so it is added as one raw block.
            builder.AddMarkupContent(0,
                "<div class=\"splash\"><div class=\"splash-logo\"><span class=\"ring\"></span><span class=\"ring r2\"></span><img src=\"logo.png\" alt=\"Norbeza\"></div>\r\n"
                + "    <div class=\"splash-name\">GalvoTro <span>Accounting</span></div>\r\n"
                + "    <div class=\"splash-bar\"><i></i></div></div>");
        }

        // AuthService decides where the app starts; this page only navigates
        // there, replacing itself in the history so Back does not return to it.
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs only once, so later renders never repeat initialization or navigation.
            if (!firstRender) return;
            switch (await Auth.InitializeAsync())
            {
                case StartupRoute.SelectCompany:
                    Nav.NavigateTo("/company", replace: true);
                    break;
                case StartupRoute.Dashboard:
                    Nav.NavigateTo("/home", replace: true);
                    break;
                // Any other StartupRoute value lands on the login page.
                default:
                    Nav.NavigateTo("/login", replace: true);
                    break;
            }
        }
    }
}
