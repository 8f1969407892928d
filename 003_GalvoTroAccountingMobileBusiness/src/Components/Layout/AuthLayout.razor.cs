using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;

// Distinct non-shell layout: renders only the page body, no mobile app chrome.
public class AuthLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null Body adds nothing, leaving the page blank.
        builder.AddContent(0, Body);
    }
}
