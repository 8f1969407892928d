/*
 * Renders the work hub from two sources: the flow list in FlowCatalog, and the per-step counts
 * loaded once in OnInitializedAsync into _index. For each flow it keeps only the steps
 * AccessService shows and sums waiting counts for the steps the user can use. A flow is marked
 * locked when all of its shown steps are locked. Only one flow can be expanded at a time, tracked
 * by _open, and the expanded flow gets a FlowRail that reads the same _index. The record links
 * below are filtered by Shows in the same way, and each opens its page by navigation.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages
{
    // The work hub: the guided flows with their waiting counts, and below
    // them the money and master-data screens.
    [Route("/transactions")]
    public class TransactionsHub : ComponentBase
    {
        [Inject] private NavigationManager Nav { get; set; } = null!;
        [Inject] private IQuotationHttpService Api { get; set; } = null!;
        [Inject] private AccessService Access { get; set; } = null!;

        /// <summary>
        /// Stays empty until the cycles request succeeds, so the first render shows no waiting
        /// badges. FlowCatalog.Index builds it from the response, and both Waiting and FlowRail
        /// read it.
        /// </summary>
        private Dictionary<string, CycleStep> _index = new();
        /// <summary>
        /// Key of the single expanded flow. An empty string means every flow is collapsed.
        /// </summary>
        private string _open = "sales";

        // money and master data
        private static readonly NavLink[] Records =
        {
            new("Payments", "card", "/payments", "c1", null, "payments"),
            new("Banking", "bank", "/banking", "c4", null, "banking"),
            new("Vouchers", "book", "/vouchers", "c6", null, "ledger"),
            new("Customers", "users", "/m/customer", "c2", null, "customer"),
            new("Vendors", "truck", "/m/vendor", "c3", null, "vendor"),
            new("Products", "package", "/product-management", "c5", null, "product"),
            new("Ledgers", "layers", "/m/ledger", "c1", null, "ledger"),
            new("Work Center", "activity", "/work-center", "c4", null, null),
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Work")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page");

            builder.OpenComponent<PageHeader>(5);
            builder.AddComponentParameter(6, "Title", "Work");
            builder.AddComponentParameter(7, "Subtitle", "Pick the job; the steps guide you");
            builder.AddComponentParameter(8, "ShowBack", false);
            builder.AddAttribute(9, "Actions", (RenderFragment)(actions =>
            {
                actions.OpenElement(10, "a");
                actions.AddAttribute(11, "class", "icon-btn");
                actions.AddAttribute(12, "aria-label", "Search");
                actions.AddAttribute(13, "href", "/search");
                actions.OpenComponent<Icon>(14);
                actions.AddComponentParameter(15, "Name", "search");
                actions.CloseComponent();
                actions.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "card list dense");
            foreach (var flow in FlowCatalog.All)
            {
                var steps = flow.Steps.Where(s => Access.Shows(s.Feature)).ToList();
                // A flow with no visible steps is skipped entirely, heading included.
                if (steps.Count == 0) continue;

                // Counts only steps the user can act on. Example: with visible steps holding 3 and
                // 2 waiting items and only the first usable, the badge reads "3 waiting". A total
                // of 0 shows no badge.
                var waiting = steps.Where(s => Access.Can(s.Feature)).Sum(s => FlowCatalog.Waiting(s, _index));
                // Locked only when every visible step is locked. A single unlocked step keeps the
                // flow's own icon and subtitle.
                var locked = steps.All(s => Access.State(s.Feature) == FeatureState.Locked);
                var open = flow.Key == _open;

                builder.OpenElement(18, "button");
                builder.AddAttribute(19, "type", "button");
                builder.AddAttribute(20, "class", "list-item");
                builder.AddAttribute(21, "aria-expanded", open);
                // The lambda captures open as computed in this render. Tapping the expanded flow
                // sets "" and collapses it. Tapping another flow replaces the key, so the previous
                // one closes.
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = open ? "" : flow.Key));

                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "avatar");
                builder.OpenComponent<Icon>(25);
                builder.AddComponentParameter(26, "Name", locked ? "lock" : flow.Icon);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(27, "span");
                builder.AddAttribute(28, "class", "li-body");
                builder.OpenElement(29, "span");
                builder.AddAttribute(30, "class", "li-title");
                builder.AddAttribute(31, "style", "display:block");
                builder.AddContent(32, flow.Title);
                builder.CloseElement();
                builder.OpenElement(33, "span");
                builder.AddAttribute(34, "class", "li-sub");
                builder.AddAttribute(35, "style", "display:block");
                builder.AddContent(36, locked ? "Not in your plan" : flow.Sub);
                builder.CloseElement();
                builder.CloseElement();

                if (waiting > 0)
                {
                    builder.OpenElement(37, "span");
                    builder.AddAttribute(38, "class", "badge warn");
                    builder.AddContent(39, waiting);
                    builder.AddContent(40, " waiting");
                    builder.CloseElement();
                }

                builder.OpenComponent<Icon>(41);
                builder.AddComponentParameter(42, "Name", open ? "chevron-down" : "chevron-right");
                builder.AddComponentParameter(43, "Size", 18);
                builder.CloseComponent();
                builder.CloseElement();

                // Only the expanded flow gets its rail and, except for month-end, a button to "/"
                // plus the flow key. Its label reads "sales" for the sales key and "purchase" for
                // any other key.
                if (open)
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "rail-wrap");
                    builder.OpenComponent<FlowRail>(46);
                    builder.AddComponentParameter(47, "Flow", flow);
                    builder.AddComponentParameter(48, "Index", _index);
                    builder.CloseComponent();

                    if (flow.Key != "month-end")
                    {
                        builder.OpenElement(49, "button");
                        builder.AddAttribute(50, "type", "button");
                        builder.AddAttribute(51, "class", "chart-more");
                        builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/" + flow.Key)));
                        builder.AddContent(53, "All ");
                        builder.AddContent(54, flow.Key == "sales" ? "sales" : "purchase");
                        builder.AddContent(55, " screens ›");
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.AddMarkupContent(56, "<div class=\"section-title\"><span>Money and records</span></div>");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "mini-grid");
            // Records hidden by Shows are left out. Locked ones stay visible with a lock icon and
            // the "locked" class, and a click still navigates to their Href.
            foreach (var link in Records.Where(l => Access.Shows(l.Feature)))
            {
                var locked = Access.State(link.Feature) == FeatureState.Locked;

                builder.OpenElement(59, "button");
                builder.AddAttribute(60, "type", "button");
                builder.AddAttribute(61, "class", "mini " + (locked ? "locked" : ""));
                builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(link.Href)));

                builder.OpenElement(63, "span");
                builder.AddAttribute(64, "class", "t-ic " + link.Color);
                builder.OpenComponent<Icon>(65);
                builder.AddComponentParameter(66, "Name", locked ? "lock" : link.Icon);
                builder.AddComponentParameter(67, "Size", 18);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(68, "span");
                builder.AddContent(69, link.Title);
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The first render runs before the await completes, with _open already chosen and _index
        /// still empty. The component renders again once this method finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // open the purchases flow first when sales is hidden for this user
            if (!Access.Shows("sales")) _open = "purchases";

            var res = await Api.GetCyclesAsync();
            // A failed request leaves _index as it was, with no error shown on this page.
            if (res.Success) _index = FlowCatalog.Index(res.Data);
        }
    }
}
