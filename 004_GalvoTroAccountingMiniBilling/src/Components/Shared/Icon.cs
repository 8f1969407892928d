/*
 * Draws a fixed-size SVG whose single path is looked up by Name in a static table. A name missing
 * from the table leaves the SVG without a path.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// A line icon drawn inline as SVG, in the text colour, so it follows the theme. An unknown
/// name draws an empty square of the same size, keeping the layout steady.
/// </summary>
public class Icon : ComponentBase
{
    /// <summary>
    /// Looked up with the dictionary's default comparer, which is case-sensitive: "cart" draws and
    /// "Cart" finds nothing.
    /// </summary>
    [Parameter] public string Name { get; set; } = "";

    /// <summary>The path data of each icon on a 24 by 24 grid.</summary>
    private static readonly Dictionary<string, string> Paths = new()
    {
        ["alert"] = "M12 3 2 21h20L12 3zM12 10v5M12 18v.01",
        ["archive"] = "M3 4h18v4H3zM5 8v12h14V8M10 12h4",
        ["bolt"] = "M13 2 4 14h7l-1 8 9-12h-7l1-8z",
        ["cart"] = "M3 4h2l2.5 11h11L21 7H6.5M9 20h.01M18 20h.01",
        ["chart"] = "M4 20V4M4 20h16M8 16v-5M12 16V8M16 16v-7",
        ["check"] = "M5 12l5 5 9-10",
        ["download"] = "M12 4v11M7 10l5 5 5-5M4 20h16",
        ["file"] = "M6 2h8l5 5v15H6zM14 2v5h5M9 13h6M9 17h6",
        ["folder"] = "M3 6h6l2 2h10v11H3z",
        ["home"] = "M3 11 12 3l9 8M5 10v10h14V10",
        ["info"] = "M12 3a9 9 0 1 0 0 18 9 9 0 0 0 0-18zM12 11v6M12 7v.01",
        ["lock"] = "M5 11h14v10H5zM8 11V7a4 4 0 0 1 8 0v4",
        ["moon"] = "M20 14A8 8 0 1 1 10 4a6 6 0 0 0 10 10z",
        ["package"] = "M12 2 3 7v10l9 5 9-5V7l-9-5zM3 7l9 5 9-5M12 12v10",
        ["plus"] = "M12 5v14M5 12h14",
        ["printer"] = "M7 9V3h10v6M7 17H4v-8h16v8h-3M7 14h10v7H7z",
        ["pulse"] = "M3 12h4l3-7 4 14 3-7h4",
        ["refresh"] = "M20 11a8 8 0 0 0-14-5L4 8M4 4v4h4M4 13a8 8 0 0 0 14 5l2-2M20 20v-4h-4",
        ["rupee"] = "M6 4h12M6 9h12M6 4h3a5 5 0 0 1 0 10H6l8 7",
        ["search"] = "M10.5 3a7.5 7.5 0 1 0 0 15 7.5 7.5 0 0 0 0-15zM16 16l5 5",
        ["send"] = "M22 2 11 13M22 2l-7 20-4-9-9-4 20-7z",
        ["settings"] = "M12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6zM12 2v3M12 19v3M2 12h3M19 12h3M4.9 4.9 7 7M17 17l2.1 2.1M4.9 19.1 7 17M17 7l2.1-2.1",
        ["share"] = "M18 3a3 3 0 1 0 0 6 3 3 0 0 0 0-6zM6 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6zM18 15a3 3 0 1 0 0 6 3 3 0 0 0 0-6zM8.6 13.5l6.8 4M15.4 6.5l-6.8 4",
        ["shield"] = "M12 2 4 5v6c0 5 3.5 9.5 8 11 4.5-1.5 8-6 8-11V5l-8-3z",
        ["sun"] = "M12 8a4 4 0 1 0 0 8 4 4 0 0 0 0-8zM12 2v2M12 20v2M2 12h2M20 12h2M4.9 4.9l1.4 1.4M17.7 17.7l1.4 1.4M4.9 19.1l1.4-1.4M17.7 6.3l1.4-1.4",
        ["trending"] = "M3 17l6-6 4 4 8-8M15 7h6v6",
        ["truck"] = "M1 4h14v12H1zM15 8h4l4 4v4h-8M5.5 19a2 2 0 1 0 0-.01M18.5 19a2 2 0 1 0 0-.01",
        ["users"] = "M9 11a4 4 0 1 0 0-8 4 4 0 0 0 0 8zM1 21v-2a5 5 0 0 1 5-5h6a5 5 0 0 1 5 5v2M16 3.1a4 4 0 0 1 0 7.8M23 21v-2a5 5 0 0 0-4-4.9",
    };

    /// <summary>
    /// Every attribute of the svg element is the same for every icon; only the path element depends
    /// on Name.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "class", "icon");
        // The 24 by 24 view box is drawn at 18 by 18 pixels, so each path unit becomes 0.75
        // pixels.
        builder.AddAttribute(2, "viewBox", "0 0 24 24");
        builder.AddAttribute(3, "width", "18");
        builder.AddAttribute(4, "height", "18");
        builder.AddAttribute(5, "fill", "none");
        // Stroking with currentColor and filling with none makes the lines take the colour of the
        // surrounding text.
        builder.AddAttribute(6, "stroke", "currentColor");
        builder.AddAttribute(7, "stroke-width", "2");
        builder.AddAttribute(8, "stroke-linecap", "round");
        builder.AddAttribute(9, "stroke-linejoin", "round");
        // Hidden from assistive technology, so screen readers skip it and any meaning must come
        // from nearby text.
        builder.AddAttribute(10, "aria-hidden", "true");
        // A null Name becomes an empty string first, because a Dictionary lookup throws on a null
        // key. The empty string is not a key, so nothing is drawn.
        if (Paths.TryGetValue(Name ?? "", out var d))
        {
            builder.OpenElement(11, "path");
            builder.AddAttribute(12, "d", d);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
