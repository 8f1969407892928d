/*
 * Renders a modal finder over a backdrop and turns its typed text into a list of destinations.
 * Each keystroke stores the text in _text, the following render calls Choices again, and each
 * choice becomes a button. Enter, a click on a row, Escape and a click on the backdrop all end in
 * OnClose, the first two after navigating. The parent decides whether the palette is shown and
 * what closing means.
 */
using GalvoTro.Accounting.MiniBilling.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Shared;

/// <summary>
/// The finder: type to pick a screen from <see cref="NavCatalog"/>, or to look the text up in
/// items, bills or customers (their pages take it as <c>?q=</c>). Enter opens the first choice,
/// Escape or a click outside closes.
/// </summary>
public class CommandPalette : ComponentBase
{
    [Parameter] public EventCallback OnClose { get; set; }
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    private string _text = "";
    private ElementReference _box;

    /// <summary>The screens whose title, subtitle, group or extra words hold every typed word, then the look-ups.</summary>
    private List<(string Icon, string Title, string Subtitle, string Link)> Choices()
    {
        // Empty entries are removed, so empty or all-space text gives no words. All over no words
        // is true, so every page is listed.
        var words = _text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word must appear somewhere in the joined title, subtitle, group and words, ignoring
        // case. For example, "sal inv" keeps a page titled "Sales" with subtitle "Invoices".
        var list = NavCatalog.Pages
            .Where(p => words.All(w => $"{p.Title} {p.Subtitle} {p.Group} {p.Words}".Contains(w, StringComparison.OrdinalIgnoreCase)))
            .Select(p => (p.Icon, p.Title, p.Subtitle, "/" + p.Route)).ToList();
        if (_text.Trim().Length > 0)
        {
            // Escaping keeps spaces and symbols from breaking the query string: "a b&c" goes out
            // as "a%20b%26c".
            string q = Uri.EscapeDataString(_text.Trim());
            // The three look-ups come after the matching screens. Enter therefore opens a screen
            // when one matches, and the items look-up otherwise.
            list.Add(("package", $"Items: {_text.Trim()}", "Search items", "/items?q=" + q));
            list.Add(("file", $"Bills: {_text.Trim()}", "Search bills", "/orders?q=" + q));
            list.Add(("users", $"Customers: {_text.Trim()}", "Search customers", "/customers?q=" + q));
        }
        return list;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // _box is filled by the element reference capture during the first render, so focus can
        // only be set afterwards. Later renders leave focus where the user put it.
        if (firstRender) await _box.FocusAsync();
    }

    private async Task OnKey(KeyboardEventArgs e)
    {
        // Choices is computed again from the current text, so Enter acts on the list the user
        // sees.
        if (e.Key == "Escape") await OnClose.InvokeAsync();
        else if (e.Key == "Enter" && Choices() is { Count: > 0 } choices) await Go(choices[0].Link);
    }

    private async Task Go(string link)
    {
        Navigation.NavigateTo(link);
        await OnClose.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "palette-backdrop");
        // The backdrop is a sibling of the card, not its parent, so clicks inside the card do not
        // bubble to it. Only a click outside closes.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClose.InvokeAsync()));
        builder.CloseElement();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "palette card");
        builder.AddAttribute(5, "role", "dialog");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "class", "search");
        builder.AddAttribute(8, "placeholder", "Go to a screen, or find an item, bill or customer");
        builder.AddAttribute(9, "value", _text);
        // _text is updated on every input event rather than on change, so the list refilters as
        // each character is typed.
        builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _text = e.Value?.ToString() ?? ""));
        builder.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKey));
        builder.AddElementReferenceCapture(12, r => _box = r);
        builder.CloseElement();
        foreach (var choice in Choices())
        {
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute(15, "class", "list-row");
            // Each loop pass has its own choice variable, so each button's handler opens its own
            // link.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go(choice.Link)));
            builder.OpenComponent<Icon>(17);
            builder.AddComponentParameter(18, "Name", choice.Icon);
            builder.CloseComponent();
            builder.OpenElement(19, "b");
            builder.AddContent(20, choice.Title);
            builder.CloseElement();
            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "small muted");
            builder.AddContent(23, choice.Subtitle);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
