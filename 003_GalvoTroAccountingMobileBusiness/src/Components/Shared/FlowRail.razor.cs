/*
 * Renders a flow as an ordered list with one entry per step. Each entry is a button that navigates
 * to the step's page and shows its icon, its numbered title and its hint, plus a warning badge
 * when FlowCatalog.Waiting finds items for that step in the Index map. When the step has a
 * NewHref, a link chip sits beside the button. The tree is built by hand, and every loop pass
 * reuses the same fixed sequence numbers.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// A flow's steps in order, each opening its page, with how many items wait there (from the cycle
/// board Index) and the step's create link when it has one.
/// </summary>
public class FlowRail : ComponentBase
{
    [Parameter, EditorRequired] public Flow Flow { get; set; } = null!;
    /// <summary>
    /// Defaults to an empty map rather than null, so Waiting is never handed null when the parent
    /// leaves Index unset.
    /// </summary>
    [Parameter] public Dictionary<string, CycleStep> Index { get; set; } = new();

    [Inject] private NavigationManager Nav { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ol");
        builder.AddAttribute(1, "class", "rail");
        for (var i = 0; i < Flow.Steps.Count; i++)
        {
            // step is declared inside the loop body, so each pass gets a fresh variable and each
            // button's click lambda navigates to its own step's Href.
            var step = Flow.Steps[i];
            var waiting = FlowCatalog.Waiting(step, Index);
            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "rail-step");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "list-item");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(step.Href)));
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "avatar");
            builder.OpenComponent<Icon>(10);
            builder.AddComponentParameter(11, "Name", step.Icon);
            builder.AddComponentParameter(12, "Size", 18);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "li-body");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "li-title");
            // Numbering is 1-based for display: the first step (i = 0) reads "1. " followed by its
            // title.
            builder.AddContent(17, $"{i + 1}. {step.Title}");
            builder.CloseElement();
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "li-sub");
            builder.AddContent(20, step.Hint);
            builder.CloseElement();
            builder.CloseElement();
            // A count of zero or below adds no badge, so a step with nothing waiting shows only
            // its title and hint.
            if (waiting > 0)
            {
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "class", "badge warn");
                builder.AddContent(23, waiting);
                builder.CloseElement();
            }
            builder.CloseElement();
            // The chip is added after the button closes, as its sibling inside the li, so clicking
            // it follows its href without also firing the button's navigation.
            if (step.NewHref is not null)
            {
                builder.OpenElement(24, "a");
                builder.AddAttribute(25, "class", "chip");
                builder.AddAttribute(26, "href", step.NewHref);
                // When a step has a NewHref but no NewLabel, the chip's text falls back to New.
                builder.AddContent(27, step.NewLabel ?? "New");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
