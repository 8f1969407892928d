/*
 * Lists workflow cycles fetched with IQuotationHttpService.GetCyclesAsync; each cycle is a titled
 * group of numbered steps with a pending count and an optional amount. LoadAsync drops the steps
 * whose route the user's access does not cover, then drops any cycle left with no steps. It stores
 * the result in _cycles, alongside _loading and _error, for BuildRenderTree. Each step renders as
 * a button whose target comes from Path, which maps known web routes to mobile pages. Unmapped
 * steps are disabled and labelled as being on the web. Data loads on initialization and again from
 * the header's refresh button or the error view's retry.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

[Route("/work-center")]
public class WorkCenter : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AccessService Access { get; set; } = default!;
    [Inject] private IQuotationHttpService Api { get; set; } = default!;

    /// <summary>
    /// Holds cycles after access filtering and never contains an empty cycle, so the empty state
    /// means that no step at all is visible.
    /// </summary>
    private List<Cycle> _cycles = new();
    private bool _loading = true;
    private string? _error;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Work Center")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", "Work Center");
        builder.AddComponentParameter(8, "Subtitle", "Where your documents are right now");
        builder.AddComponentParameter(9, "BackHref", "/home");
        builder.AddAttribute(10, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(11, "button");
            actions.AddAttribute(12, "class", "icon-btn");
            actions.AddAttribute(13, "aria-label", "Refresh");
            // Through EventCallback, the component re-renders when LoadAsync first awaits and
            // again when it finishes, so the loading view shows during a refresh.
            actions.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            actions.OpenComponent<Icon>(15);
            actions.AddComponentParameter(16, "Name", "refresh");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        // The branches run in the order loading, error, empty, list, so at most one of them
        // renders.
        if (_loading)
        {
            builder.OpenComponent<States>(17);
            builder.AddComponentParameter(18, "Mode", "loading");
            builder.AddComponentParameter(19, "Rows", 4);
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(20);
            builder.AddComponentParameter(21, "Mode", "error");
            builder.AddComponentParameter(22, "Message", _error);
            builder.AddComponentParameter(23, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_cycles.Count == 0)
        {
            builder.OpenComponent<States>(24);
            builder.AddComponentParameter(25, "Title", "Nothing to show");
            builder.AddComponentParameter(26, "Message", "None of these steps is open for your login.");
            builder.AddComponentParameter(27, "IconName", "clipboard");
            builder.CloseComponent();
        }
        else
        {
            foreach (var cycle in _cycles)
            {
                // Counts the steps that should be empty but are not. For example, steps
                // (ShouldBeZero, 2), (ShouldBeZero, 0) and (not ShouldBeZero, 5) give 1, shown as
                // "1 to clear"; a result of 0 shows "Ready to close".
                var toClear = cycle.Steps.Count(s => s.ShouldBeZero && s.Count > 0);

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "section-title");
                builder.OpenElement(30, "span");
                builder.AddContent(31, cycle.Title);
                builder.CloseElement();
                // Only the cycle whose key is month-end gets this readiness label.
                if (cycle.Key == "month-end")
                {
                    builder.OpenElement(32, "span");
                    builder.AddContent(33, toClear == 0 ? "Ready to close" : $"{toClear} to clear");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(34, "\n            ");

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "card list");
                for (var i = 0; i < cycle.Steps.Count; i++)
                {
                    var step = cycle.Steps[i];
                    // Path is null when the route has no mobile page; that disables the button and
                    // adds the web hint.
                    var path = Path(step.Route);
                    // A zero count gives ok, a non-zero count on a step that should be zero gives
                    // warn, and any other non-zero count gives info; the tone styles both the
                    // avatar and the badge.
                    var tone = step.Count == 0 ? "ok" : step.ShouldBeZero ? "warn" : "info";

                    builder.OpenElement(37, "button");
                    builder.AddAttribute(38, "class", "list-item");
                    builder.AddAttribute(39, "disabled", path is null);
                    // path is a per-iteration local, so each closure keeps its own target; Go
                    // ignores null, so a step without a mobile page never navigates even if the
                    // handler fires.
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go(path)));

                    builder.OpenElement(41, "span");
                    builder.AddAttribute(42, "class", "avatar " + tone);
                    builder.OpenComponent<Icon>(43);
                    builder.AddComponentParameter(44, "Name", step.Count == 0 ? "check-circle" : "clock");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(45, "\n                        ");

                    builder.OpenElement(46, "span");
                    builder.AddAttribute(47, "class", "li-body");
                    builder.OpenElement(48, "span");
                    builder.AddAttribute(49, "class", "li-title");
                    builder.AddAttribute(50, "style", "display:block");
                    // Numbers come from the index after filtering, so the visible steps count 1,
                    // 2, 3 without gaps.
                    builder.AddContent(51, i + 1);
                    builder.AddContent(52, ". ");
                    builder.AddContent(53, step.Title);
                    builder.CloseElement();
                    builder.AddMarkupContent(54, "\n                            ");
                    builder.OpenElement(55, "span");
                    builder.AddAttribute(56, "class", "li-sub");
                    builder.AddAttribute(57, "style", "display:block");
                    builder.AddContent(58, path is null ? step.Hint + " · on the web" : step.Hint);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(59, "\n                        ");

                    builder.OpenElement(60, "span");
                    builder.AddAttribute(61, "class", "li-trail");
                    builder.OpenElement(62, "span");
                    builder.AddAttribute(63, "class", "badge " + tone);
                    builder.AddContent(64, step.Count == 0 ? "clear" : step.Count.ToString());
                    builder.CloseElement();
                    // The amount shows only when present and positive. It is formatted with N0,
                    // meaning grouped thousands and no decimals in the current culture; for
                    // example, 12345.6 renders as 12,346 under en-US.
                    if (step.Amount is decimal amount && amount > 0)
                    {
                        builder.OpenElement(65, "span");
                        builder.AddAttribute(66, "class", "li-amount");
                        builder.AddAttribute(67, "style", "display:block");
                        builder.AddContent(68, amount.ToString("N0"));
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once because the page has no route parameters; later reloads come only from the refresh
    /// and retry buttons.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        _error = null;

        // Missing Data is treated as a failure; the server's Message is shown when it has text,
        // and a generic message otherwise.
        var r = await Api.GetCyclesAsync();
        if (!r.Success || r.Data is null)
        {
            _error = string.IsNullOrWhiteSpace(r.Message) ? "Could not load the work center." : r.Message;
            _loading = false;
            return;
        }

        // Steps are filtered in place on the response's cycle objects. ToList forces the filter to
        // run immediately, and any cycle left with no steps is dropped.
        _cycles = r.Data.Cycles
            .Select(c =>
            {
                c.Steps = c.Steps.Where(s => Allowed(s.Route)).ToList();
                return c;
            })
            .Where(c => c.Steps.Count > 0)
            .ToList();

        _loading = false;
    }

    /// <summary>
    /// Access is checked by route prefix, and a route that matches no prefix, such as /home, is
    /// allowed for everyone. Payment routes pass with any one of payments, sales or purchases, so a
    /// user with only sales access still sees /vendor-payments steps.
    /// </summary>
    private bool Allowed(string route)
    {
        if (route.StartsWith("/sales")) return Access.Can("sales");
        if (route.StartsWith("/purchases")) return Access.Can("purchases");
        if (route.StartsWith("/payments") || route.StartsWith("/customer-receipts") || route.StartsWith("/vendor-payments"))
            return Access.CanAny("payments", "sales", "purchases");
        if (route.StartsWith("/banking")) return Access.Can("banking");
        return true;
    }

    /// <summary>
    /// Only whole routes match, so a sub-route such as /sales/invoices/new passes Allowed by its
    /// prefix yet maps to null and shows as web-only. The three payment routes share the single
    /// /payments page.
    /// </summary>
    private static string? Path(string route) => route switch
    {
        "/sales/quotations" => "/doc/sales-quotation",
        "/sales/orders" => "/doc/sales-order",
        "/sales/invoices" => "/doc/sales-invoice",
        "/purchases/orders" => "/doc/purchase-order",
        "/purchases/invoices" => "/doc/purchase-invoice",
        "/customer-receipts" or "/vendor-payments" or "/payments" => "/payments",
        "/banking/reconciliation" => "/banking/reconcile",
        _ => null,
    };

    private void Go(string? path)
    {
        if (path is not null) Nav.NavigateTo(path);
    }
}
