/*
 * Shows a lock screen for a section the user cannot use. The title, heading, message, icon and
 * action all come from the Reason parameter and the injected access state. BuildRenderTree lays
 * out a page header and a States panel, and passes RenderActions to that panel as its child
 * content.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class LockView : ComponentBase
{
    [Inject] private AccessService Access { get; set; } = default!;

    /// <summary>"role" | "plan" | "view"</summary>
    [Parameter] public string Reason { get; set; } = "role";

    /// <summary>
    /// Any Reason other than "plan" or "view", including null, gets the no-access wording, so
    /// "role" is a default rather than a checked value.
    /// </summary>
    private string Title => Reason switch { "plan" => "Locked", "view" => "View only", _ => "No access" };
    private string Heading => Reason switch { "plan" => "Not in your plan", "view" => "You can look, not add", _ => "You don't have access" };
    /// <summary>
    /// Only the plan message depends on the user: an admin is told to upgrade, and anyone else is
    /// told to ask their administrator.
    /// </summary>
    private string Message => Reason switch
    {
        "plan" => Access.IsAdmin
            ? "This is part of a higher plan. Your data stays safe; upgrade to use it."
            : "This is part of a higher plan. Ask your administrator to add it.",
        "view" => "Your role or plan allows viewing only. Ask your administrator if you need to enter records.",
        _ => "Your role doesn't include this section. Ask your administrator if you need it."
    };

    private Task UpgradeAsync() => Launcher.Default.OpenAsync(AppConfig.BillingUrl);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page");

        builder.OpenComponent<PageHeader>(2);
        builder.AddComponentParameter(3, "Title", Title);
        builder.CloseComponent();

        builder.OpenComponent<States>(4);
        builder.AddComponentParameter(5, "Title", Heading);
        builder.AddComponentParameter(6, "Message", Message);
        // The eye icon appears only for view-only; the plan and no-access cases both show a lock.
        builder.AddComponentParameter(7, "IconName", Reason == "view" ? "eye" : "lock");
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderActions);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderActions(RenderTreeBuilder content)
    {
        // The upgrade button appears only for an admin on a plan lock; every other case gets a
        // link home. The branches use different sequence numbers (0–4 and 5), so the renderer
        // treats the button and the link as separate content when the case changes.
        if (Reason == "plan" && Access.IsAdmin)
        {
            content.OpenElement(0, "button");
            content.AddAttribute(1, "type", "button");
            content.AddAttribute(2, "class", "btn btn-primary");
            content.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpgradeAsync));
            content.AddContent(4, "See plans and upgrade");
            content.CloseElement();
        }
        else
        {
            content.AddMarkupContent(5, "<a class=\"btn btn-primary\" href=\"/home\">Go to home</a>");
        }
    }
}
