using System.Reflection;
using System.Text.RegularExpressions;
using GalvoTro.Accounting.Mobile.BusinessApp;
using GalvoTro.Accounting.Mobile.BusinessApp.Components;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Bunit;

namespace BusinessApp.Tests.Components;

public class RouteTests : PageTest
{
    /// <summary>
    /// The router builds its table over this app and the Trade UI (as Routes passes them) without
    /// "ambiguous routes", and every page's own URL reaches that page.
    /// </summary>
    [Fact]
    public void Every_route_of_both_assemblies_is_unique_and_reaches_its_page()
    {
        // The app's root builds its router over both assemblies and lands on a page.
        var root = Render<Routes>();
        Assert.NotNull(root.FindComponent<RouteView>().Instance.RouteData.PageType);

        Assembly app = typeof(MauiProgram).Assembly, trade = typeof(ITradeApi).Assembly;
        var cut = Render<Router>(p => p
            .Add(r => r.AppAssembly, app)
            .Add(r => r.AdditionalAssemblies, new[] { trade })
            .Add(r => r.Found, (RenderFragment<RouteData>)(d => b => b.AddContent(0, d.PageType.FullName)))
            .Add(r => r.NotFound, (RenderFragment)(b => b.AddContent(0, "none"))));
        var nav = Services.GetRequiredService<NavigationManager>();

        var pages = new[] { app, trade }.SelectMany(a => a.ExportedTypes)
            .SelectMany(t => t.GetCustomAttributes<RouteAttribute>().Select(r => (Type: t, r.Template))).ToList();
        Assert.Contains(pages, p => p.Template == "/pos");
        Assert.Contains(pages, p => p.Type.Assembly == trade);
        foreach (var (type, template) in pages)
        {
            var url = Regex.Replace(template, @"\{\*?(\w+)(:(\w+))?\??\}", m => m.Groups[3].Value is "int" or "long" ? "1" : "x");
            nav.NavigateTo(url);
            Assert.Equal(type.FullName, cut.Markup);
        }
    }
}
