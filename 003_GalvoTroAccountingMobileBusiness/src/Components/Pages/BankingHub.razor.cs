/*
 * Shows the banking hub page at "/banking". It sets the document title and passes a single section
 * built from NavModel.BankingLinks to HubPage, together with the title, subtitle and a back link.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages
{
    [Route("/banking")]
    public class BankingHub : ComponentBase
    {
        /// <summary>
        /// Built once per component instance by the field initializer and passed unchanged on every
        /// render.
        /// </summary>
        readonly List<NavGroup> _sections = new()
        {
            // Flat, no group header — the hub's page title already says
            // "Banking".
            new NavGroup("", NavModel.BankingLinks)
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text as child content, so a fragment writes "Banking" into it.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Banking")));
            builder.CloseComponent();

            builder.OpenComponent<HubPage>(2);
            builder.AddComponentParameter(3, "Title", "Banking");
            builder.AddComponentParameter(4, "Subtitle", "Accounts, transactions and reconciliation");
            // Back leads to "/transactions", the same target the Work tab in the main layout uses,
            // and that tab is active under "/banking".
            builder.AddComponentParameter(5, "BackHref", "/transactions");
            builder.AddComponentParameter(6, "Sections", _sections);
            builder.CloseComponent();
        }
    }
}
