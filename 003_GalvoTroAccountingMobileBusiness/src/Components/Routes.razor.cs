/*
 * Builds the app's root render tree: a Router that finds routable pages in the app assembly and in
 * the assembly that holds ITradeApi, followed by a ToastHost and an UpdateGate rendered as its
 * siblings. The route fragments are built first and passed to the Router as parameters. A matched
 * route renders through RouteView with MainLayout as the default layout, and FocusOnNavigate then
 * moves focus to the first h1. An unmatched route renders a not-found page inside MainLayout, with
 * a link back to /home.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each fragment writes to its own builder. The sequence numbers are fixed per call site so
        // the renderer can diff successive renders, so keep them constant rather than computing
        // them.
        RenderFragment<RouteData> found = routeData => inner =>
        {
            inner.OpenComponent<RouteView>(4);
            inner.AddComponentParameter(5, "RouteData", routeData);
            inner.AddComponentParameter(6, "DefaultLayout", typeof(MainLayout));
            inner.CloseComponent();
            inner.AddMarkupContent(7, "\r\n        ");
            inner.OpenComponent<FocusOnNavigate>(8);
            inner.AddComponentParameter(9, "RouteData", routeData);
            inner.AddComponentParameter(10, "Selector", "h1");
            inner.CloseComponent();
        };

        // Passed as ChildContent to States below, so the link appears inside the not-found message
        // block.
        RenderFragment dashboardLink = link =>
            link.AddMarkupContent(25, "<a class=\"btn btn-primary\" href=\"/home\">Go to dashboard</a>");

        RenderFragment notFoundPage = page =>
        {
            page.OpenElement(15, "div");
            page.AddAttribute(16, "class", "page");
            page.OpenComponent<PageHeader>(17);
            page.AddComponentParameter(18, "Title", "Not found");
            page.CloseComponent();
            page.AddMarkupContent(19, "\r\n                ");
            page.OpenComponent<States>(20);
            page.AddComponentParameter(21, "Title", "Page not found");
            page.AddComponentParameter(22, "Message", "The page you opened doesn't exist.");
            page.AddComponentParameter(23, "IconName", "search");
            page.AddComponentParameter(24, "ChildContent", dashboardLink);
            page.CloseComponent();
            page.CloseElement();
        };

        // LayoutView is needed here because unmatched routes have no RouteData, so MainLayout
        // cannot come from RouteView's DefaultLayout.
        RenderFragment notFound = inner =>
        {
            inner.OpenComponent<LayoutView>(12);
            inner.AddComponentParameter(13, "Layout", typeof(MainLayout));
            inner.AddComponentParameter(14, "ChildContent", notFoundPage);
            inner.CloseComponent();
        };

        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, "AppAssembly", typeof(MauiProgram).Assembly);
        // Pages declared in the Trade.UI assembly become routable alongside the app's own pages.
        builder.AddComponentParameter(2, "AdditionalAssemblies", new[] { typeof(ITradeApi).Assembly });
        builder.AddComponentParameter(3, "Found", found);
        builder.AddComponentParameter(11, "NotFound", notFound);
        builder.CloseComponent();
        builder.AddMarkupContent(26, "\r\n\r\n");
        // ToastHost and UpdateGate sit outside the Router, so they render whichever route matched,
        // including the not-found page.
        builder.OpenComponent<ToastHost>(27);
        builder.CloseComponent();
        builder.AddMarkupContent(28, "\r\n");
        builder.OpenComponent<UpdateGate>(29);
        builder.CloseComponent();
    }
}
