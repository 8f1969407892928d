/*
 * Renders one of three placeholder views chosen by `Mode`. "loading" draws `Rows` skeleton rows,
 * "error" draws a failure box with an optional retry button, and any other value draws an
 * empty-state box with the caller's icon, text and extra content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class States : ComponentBase
{
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Message { get; set; }
    [Parameter] public EventCallback OnRetry { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    /// <summary>
    /// Compared exactly, so a value spelled any other way, such as "Loading", falls through to the
    /// empty view.
    /// </summary>
    [Parameter] public string Mode { get; set; } = "empty";
    [Parameter] public string IconName { get; set; } = "clipboard";
    /// <summary>
    /// Number of skeleton rows in loading mode. Zero or a negative value renders nothing.
    /// </summary>
    [Parameter] public int Rows { get; set; } = 6;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        switch (Mode)
        {
            case "loading":
                // Each row is identical static markup, so reusing sequence number 0 inside the
                // loop is how the diff treats them as one repeated item.
                for (var i = 0; i < Rows; i++)
                    builder.AddMarkupContent(0, "<div class=\"skeleton sk-row\"></div>");
                break;

            case "error":
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "empty");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "e-ic");
                builder.AddAttribute(5, "style", "background:var(--bad-soft);color:var(--bad)");
                builder.OpenComponent<Icon>(6);
                builder.AddComponentParameter(7, "Name", "wifi-off");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(8, "\n            ");
                builder.OpenElement(9, "h3");
                // When no title is given a default is used. The message paragraph is always
                // emitted here, even when `Message` is null.
                builder.AddContent(10, Title ?? "Couldn't load");
                builder.CloseElement();
                builder.AddMarkupContent(11, "\n            ");
                builder.OpenElement(12, "p");
                builder.AddContent(13, Message);
                builder.CloseElement();
                // The retry button appears only when the caller bound `OnRetry`.
                if (OnRetry.HasDelegate)
                {
                    builder.OpenElement(14, "button");
                    builder.AddAttribute(15, "class", "btn btn-primary");
                    // Wraps the caller's callback as a click handler with this component as
                    // receiver, so the click triggers a re-render here too.
                    builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRetry));
                    builder.OpenComponent<Icon>(17);
                    builder.AddComponentParameter(18, "Name", "refresh");
                    builder.CloseComponent();
                    builder.AddContent(19, " Try again");
                    builder.CloseElement();
                }
                builder.CloseElement();
                break;

            // Covers "empty" and every unrecognized mode. `IconName` is used only here, because
            // the error view has a fixed icon.
            default:
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "empty");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "e-ic");
                builder.OpenComponent<Icon>(24);
                builder.AddComponentParameter(25, "Name", IconName);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(26, "\n            ");
                builder.OpenElement(27, "h3");
                builder.AddContent(28, Title ?? "Nothing here yet");
                builder.CloseElement();
                // Unlike the error view, an empty or null message leaves out the paragraph
                // entirely.
                if (!string.IsNullOrEmpty(Message))
                {
                    builder.OpenElement(29, "p");
                    builder.AddContent(30, Message);
                    builder.CloseElement();
                }
                // Caller content is placed inside the box, after the title and message.
                builder.AddContent(31, ChildContent);
                builder.CloseElement();
                break;
        }
    }
}
