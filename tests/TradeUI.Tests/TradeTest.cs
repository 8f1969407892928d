using AngleSharp.Dom;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.Extensions.DependencyInjection;

namespace TradeUI.Tests;

/// <summary>A bUnit context with the fake trade API registered and loose JS interop.</summary>
public abstract class TradeTest : BunitContext
{
    protected readonly FakeTradeApi Api = new();

    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(3);

    protected TradeTest()
    {
        Services.AddSingleton<ITradeApi>(Api);
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>Master rows as the back office sends them to a Lookup (under "data").</summary>
    protected static object Rows(params object[] rows) => new { data = rows };

    /// <summary>Types into the n-th Lookup on the page and picks the first row it lists.</summary>
    protected static void Pick<T>(IRenderedComponent<T> cut, string text, int lookup = 0) where T : Microsoft.AspNetCore.Components.IComponent
    {
        cut.FindAll(".tr-lookup input")[lookup].Input(text);
        cut.WaitForElement(".tr-lookup li button", Wait).Click();
    }

    protected static IElement Button<T>(IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => cut.FindAll("button, a").First(b => b.TextContent.Trim().StartsWith(text, StringComparison.Ordinal));
}
