/*
 * Renders the sales page as a FlowPage for the sales flow and passes it a list of extra links that
 * depends on the user's permissions and plan. The Links property builds a new list on every
 * render, so a change in access shows up at the next render.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

[Route("/sales")]
public class SalesHub : ComponentBase
{
    [Inject] private AccessService Access { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Sales")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");
        builder.OpenComponent<FlowPage>(4);
        builder.AddComponentParameter(5, "Flow", FlowCatalog.Sales);
        builder.AddComponentParameter(6, "Links", Links);
        builder.CloseComponent();
    }

    private List<NavLink> Links
    {
        get
        {
            // Credit notes, debit notes and trade tools are shown to every user.
            var items = new List<NavLink>
        {
            new("Credit notes", "receipt", "/doc/sales-credit-note", "c3"),
            new("Debit notes", "receipt", "/doc/sales-debit-note", "c5"),
            new("Trade tools", "layers", "/trade", "c4"),
        };
            // Both inserts go to index 0, so the later one ends up first; with create rights the
            // order is POS counter, Quick order, then the three base links.
            if (Access.CanCreate("sales"))
                items.Insert(0, new NavLink("Quick order", "cart", "/quick-order", "c1"));
            if (Access.CanCreate("sales"))
                items.Insert(0, new NavLink("POS counter", Access.PlanLocked("POS") ? "lock" : "cart", "/pos", "c2"));
            return items;
        }
    }
}
