/*
 * Draws an icon by looking up its Name in a static map of SVG path data and writing that data as
 * the single path of an svg element. The path is drawn in a fixed 24-unit viewBox, stroked with
 * currentColor so it follows the surrounding text colour. Size sets the pixel width and height and
 * the drawing scales to fit. Class adds extra classes. A Name missing from the map, or a null
 * Name, gets the fallback path instead of an error.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// A line icon drawn inline as SVG in the current text colour. Names the app does not draw fall
/// back to a plain circle.
/// </summary>
public class Icon : ComponentBase
{
    /// <summary>
    /// The lookup uses the dictionary's default string comparer, which is ordinal and
    /// case-sensitive, so "Home" does not match the key "home" and gets the fallback.
    /// </summary>
    [Parameter, EditorRequired] public string Name { get; set; } = "";
    /// <summary>
    /// Used for both width and height while the viewBox stays 24 units square. Size 18 therefore
    /// draws the shape at 0.75 of its coordinate size, and the default of 20 at about 0.83.
    /// </summary>
    [Parameter] public int Size { get; set; } = 20;
    /// <summary>
    /// Concatenated after "icon "; a null Class becomes an empty string, which leaves only the icon
    /// class.
    /// </summary>
    [Parameter] public string? Class { get; set; }

    /// <summary>
    /// One map shared by every Icon instance and built once. Each value is used whole as a single
    /// path's d attribute, so an icon with several parts must be written as one string. The
    /// initializer uses the indexer, so a repeated key replaces the earlier entry instead of
    /// throwing. Other components in this document pass lock, arrow-left, x, share, download, send
    /// and mail, so those keys must stay or those spots fall back.
    /// </summary>
    private static readonly Dictionary<string, string> Paths = new()
    {
        ["activity"] = "M22 12h-4l-3 9L9 3l-3 9H2",
        ["alert"] = "M12 3 2 21h20zM12 10v5M12 18v.5",
        ["arrow-left"] = "M19 12H5M12 19l-7-7 7-7",
        ["bank"] = "M3 21h18M3 10h18M12 3l9 5H3zM5 10v8M9 10v8M15 10v8M19 10v8",
        ["bar-chart"] = "M12 20V10M18 20V4M6 20v-4",
        ["book"] = "M4 19.5A2.5 2.5 0 0 1 6.5 17H20V2H6.5A2.5 2.5 0 0 0 4 4.5zM4 19.5A2.5 2.5 0 0 0 6.5 22H20v-5",
        ["building"] = "M4 22V3h11v19M15 9h5v13M2 22h20M8 7h3M8 11h3M8 15h3",
        ["calendar"] = "M3 5h18v16H3zM16 3v4M8 3v4M3 10h18",
        ["card"] = "M2 5h20v14H2zM2 10h20",
        ["cart"] = "M1 1h4l2.7 13.4a2 2 0 0 0 2 1.6h9.7a2 2 0 0 0 2-1.6L23 6H6M9 21h.01M20 21h.01",
        ["check"] = "M20 6 9 17l-5-5",
        ["check-circle"] = "M22 11.1V12a10 10 0 1 1-5.9-9.1M22 4 12 14l-3-3",
        ["chevron-down"] = "m6 9 6 6 6-6",
        ["chevron-left"] = "m15 18-6-6 6-6",
        ["chevron-right"] = "m9 18 6-6-6-6",
        ["clipboard"] = "M16 4h2a2 2 0 0 1 2 2v14a2 2 0 0 1-2 2H6a2 2 0 0 1-2-2V6a2 2 0 0 1 2-2h2M9 2h6v4H9z",
        ["dollar"] = "M12 1v22M17 5H9.5a3.5 3.5 0 0 0 0 7h5a3.5 3.5 0 0 1 0 7H6",
        ["download"] = "M21 15v4a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2v-4M7 10l5 5 5-5M12 15V3",
        ["edit"] = "M12 20h9M16.5 3.5a2.1 2.1 0 0 1 3 3L7 19l-4 1 1-4z",
        ["eye"] = "M1 12s4-8 11-8 11 8 11 8-4 8-11 8S1 12 1 12zM12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6z",
        ["file-text"] = "M14 2H6a2 2 0 0 0-2 2v16a2 2 0 0 0 2 2h12a2 2 0 0 0 2-2V8zM14 2v6h6M16 13H8M16 17H8",
        ["globe"] = "M12 2a10 10 0 1 0 0 20 10 10 0 0 0 0-20zM2 12h20M12 2a15 15 0 0 1 0 20 15 15 0 0 1 0-20",
        ["grid"] = "M3 3h7v7H3zM14 3h7v7h-7zM14 14h7v7h-7zM3 14h7v7H3z",
        ["home"] = "m3 9 9-7 9 7v11a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2zM9 22V12h6v10",
        ["info"] = "M12 2a10 10 0 1 0 0 20 10 10 0 0 0 0-20zM12 16v-4M12 8h.01",
        ["layers"] = "m12 2-10 5 10 5 10-5zM2 17l10 5 10-5M2 12l10 5 10-5",
        ["lock"] = "M5 11h14v11H5zM7 11V7a5 5 0 0 1 10 0v4",
        ["log-out"] = "M9 21H5a2 2 0 0 1-2-2V5a2 2 0 0 1 2-2h4M16 17l5-5-5-5M21 12H9",
        ["mail"] = "M4 4h16v16H4zM22 6l-10 7L2 6",
        ["moon"] = "M21 12.8A9 9 0 1 1 11.2 3 7 7 0 0 0 21 12.8z",
        ["package"] = "M21 16V8l-9-5-9 5v8l9 5zM3.3 7 12 12l8.7-5M12 22V12",
        ["percent"] = "M19 5 5 19M6.5 4a2.5 2.5 0 1 0 0 5 2.5 2.5 0 0 0 0-5zM17.5 15a2.5 2.5 0 1 0 0 5 2.5 2.5 0 0 0 0-5z",
        ["pie"] = "M21.2 15.9A10 10 0 1 1 8 2.8M22 12A10 10 0 0 0 12 2v10z",
        ["plus"] = "M12 5v14M5 12h14",
        ["receipt"] = "M4 2v20l3-2 3 2 2-2 2 2 3-2 3 2V2l-3 2-3-2-2 2-2-2-3 2zM8 8h8M8 12h8M8 16h5",
        ["refresh"] = "M23 4v6h-6M1 20v-6h6M3.5 9a9 9 0 0 1 14.9-3.4L23 10M1 14l4.6 4.4A9 9 0 0 0 20.5 15",
        ["repeat"] = "m17 1 4 4-4 4M3 11V9a4 4 0 0 1 4-4h14M7 23l-4-4 4-4M21 13v2a4 4 0 0 1-4 4H3",
        ["search"] = "M11 3a8 8 0 1 0 0 16 8 8 0 0 0 0-16zM21 21l-4.35-4.35",
        ["send"] = "M22 2 11 13M22 2l-7 20-4-9-9-4z",
        ["settings"] = "M12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6zM12 1v3M12 20v3M4.2 4.2l2.1 2.1M17.7 17.7l2.1 2.1M1 12h3M20 12h3M4.2 19.8l2.1-2.1M17.7 6.3l2.1-2.1",
        ["share"] = "M4 12v8a2 2 0 0 0 2 2h12a2 2 0 0 0 2-2v-8M16 6l-4-4-4 4M12 2v13",
        ["sun"] = "M12 7a5 5 0 1 0 0 10 5 5 0 0 0 0-10zM12 1v2M12 21v2M4.2 4.2l1.4 1.4M18.4 18.4l1.4 1.4M1 12h2M21 12h2M4.2 19.8l1.4-1.4M18.4 5.6l1.4-1.4",
        ["tag"] = "M20.6 13.4 13.4 20.6a2 2 0 0 1-2.8 0L2 12V2h10l8.6 8.6a2 2 0 0 1 0 2.8zM7 7h.01",
        ["trash"] = "M3 6h18M19 6l-1 14a2 2 0 0 1-2 2H8a2 2 0 0 1-2-2L5 6M10 11v6M14 11v6M9 6V3h6v3",
        ["truck"] = "M1 3h15v13H1zM16 8h4l3 3v5h-7zM5.5 16a2.5 2.5 0 1 0 0 5 2.5 2.5 0 0 0 0-5zM18.5 16a2.5 2.5 0 1 0 0 5 2.5 2.5 0 0 0 0-5z",
        ["upload"] = "M21 15v4a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2v-4M17 8l-5-5-5 5M12 3v12",
        ["user"] = "M20 21v-2a4 4 0 0 0-4-4H8a4 4 0 0 0-4 4v2M12 3a4 4 0 1 0 0 8 4 4 0 0 0 0-8z",
        ["users"] = "M17 21v-2a4 4 0 0 0-4-4H5a4 4 0 0 0-4 4v2M9 3a4 4 0 1 0 0 8 4 4 0 0 0 0-8zM23 21v-2a4 4 0 0 0-3-3.9M16 3.1a4 4 0 0 1 0 7.8",
        ["wallet"] = "M3 6h18v14H3zM3 6l13-3v3M16 13h.01",
        ["wifi-off"] = "M1 1l22 22M16.7 11.1A11 11 0 0 1 19 12.6M5 12.6a11 11 0 0 1 5.2-2.5M10.7 5.1A16 16 0 0 1 22.6 9M1.4 9a16 16 0 0 1 4.7-2.9M8.5 16.1a6 6 0 0 1 7 0M12 20h.01",
        ["x"] = "M18 6 6 18M6 6l12 12",
        ["x-circle"] = "M12 2a10 10 0 1 0 0 20 10 10 0 0 0 0-20zM15 9l-6 6M9 9l6 6",
        ["zap"] = "M13 2 3 14h9l-1 8 10-12h-9z",
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        // Every svg keeps the icon class whatever Class holds, so shared styles reach all icons.
        builder.AddAttribute(1, "class", "icon " + Class);
        builder.AddAttribute(2, "width", Size);
        builder.AddAttribute(3, "height", Size);
        // The viewBox is fixed whatever Size is, so width and height only scale the drawing and
        // never crop it.
        builder.AddAttribute(4, "viewBox", "0 0 24 24");
        builder.AddAttribute(5, "fill", "none");
        builder.AddAttribute(6, "stroke", "currentColor");
        builder.AddAttribute(7, "stroke-width", "2");
        builder.AddAttribute(8, "stroke-linecap", "round");
        builder.AddAttribute(9, "stroke-linejoin", "round");
        // Hidden from screen readers. Where a control shows only an icon, the parent carries the
        // label, as PageHeader's back link and Sheet's close button do.
        builder.AddAttribute(10, "aria-hidden", "true");
        builder.OpenElement(11, "path");
        // The ?? "" is needed because a Dictionary lookup throws on a null key. An empty string is
        // simply not a key, so a null Name falls back like any unknown name.
        builder.AddAttribute(12, "d", Paths.GetValueOrDefault(Name ?? "", "M12 4a8 8 0 1 0 0 16 8 8 0 0 0 0-16z"));
        builder.CloseElement();
        builder.CloseElement();
    }
}
