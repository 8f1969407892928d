using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Text.Json;

namespace GalvoTro.Accounting.Trade.UI.Components;

/// <summary>
/// Type-ahead picker for a back-office master API. Calls {Url}?search=..&amp;page=1&amp;pageSize=8
/// (rows under a "data" array) and returns the picked row as Id + the two display fields,
/// so a screen renders the name while persisting the id. NameField / CodeField name the
/// master's display columns (legalName / customerCode ...).
/// </summary>
public class Lookup : ComponentBase
{
    [Inject] private ITradeApi Api { get; set; } = default!;

    [Parameter] public EventCallback<Item?> Picked { get; set; }
    [Parameter] public string Label { get; set; } = "Customer";
    [Parameter] public string Placeholder { get; set; } = "Type a name or code";
    [Parameter] public string Url { get; set; } = "api/Customer";
    [Parameter] public string NameField { get; set; } = "legalName";
    [Parameter] public string CodeField { get; set; } = "customerCode";
    [Parameter] public string? Initial { get; set; }

    public sealed record Item(int Id, string Name, string Code);

    private string text = "";
    private List<Item> rows = new();
    /// <summary>
    /// Every keystroke, pick and Show bumps this. A search whose captured value no longer matches
    /// is stale and drops its result.
    /// </summary>
    private int turn;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tr-lookup");
        builder.OpenElement(2, "label");
        builder.AddContent(3, Label);
        builder.AddMarkupContent(4, "\n        ");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "autocomplete", "off");
        builder.AddAttribute(7, "placeholder", Placeholder);
        builder.AddAttribute(8, "value", text);
        builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, SearchAsync));
        builder.CloseElement();
        builder.CloseElement();

        if (rows.Count > 0)
        {
            builder.OpenElement(10, "ul");
            foreach (var row in rows)
            {
                builder.OpenElement(11, "li");
                builder.OpenElement(12, "button");
                builder.AddAttribute(13, "type", "button");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickAsync(row)));
                builder.OpenElement(15, "b");
                builder.AddContent(16, row.Name);
                builder.CloseElement();
                builder.AddContent(17, " ");
                builder.OpenElement(18, "span");
                builder.AddContent(19, row.Code);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// This runs once, so a later change to Initial never reaches the box. Use Show instead.
    /// </summary>
    protected override void OnInitialized() => text = Initial ?? "";

    /// <summary>Forget the pick (the caller clears the field).</summary>
    public void Clear() => Show("");

    /// <summary>Show a name without signalling a pick, eg when editing a saved record.</summary>
    public void Show(string name)
    {
        turn++;
        text = name;
        rows = new();
        StateHasChanged();
    }

    private async Task SearchAsync(ChangeEventArgs e)
    {
        text = e.Value?.ToString() ?? "";
        // Any edit unpicks first, so the caller never keeps an id that no longer matches the text.
        await Picked.InvokeAsync(null);
        var mine = ++turn;
        // With fewer than two non-blank characters the list empties and no call is made. The bump
        // above already voids any pending search.
        if (text.Trim().Length < 2) { rows = new(); return; }

        // Wait out typing so each keystroke isn't an API call; a newer one makes this one stale.
        await Task.Delay(250);
        if (mine != turn) return;

        var r = await Api.GetAsync<JsonElement>($"{Url}?search={Uri.EscapeDataString(text.Trim())}&page=1&pageSize=8");
        // Checked again because the request can outlast more typing or a pick.
        if (mine != turn) return;
        // A failed call, or a body without a "data" array, gives an empty list. Each row needs a
        // numeric "id", or GetInt32 throws.
        rows = r.Success && r.Data.ValueKind == JsonValueKind.Object
            && r.Data.TryGetProperty("data", out var d) && d.ValueKind == JsonValueKind.Array
            ? d.EnumerateArray().Select(x => new Item(x.GetProperty("id").GetInt32(), Str(x, NameField), Str(x, CodeField))).ToList()
            : new();
    }

    /// <summary>
    /// A missing or non-string field shows as empty, so a numeric code renders blank.
    /// </summary>
    private static string Str(JsonElement x, string name)
        => x.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() ?? "" : "";

    private async Task PickAsync(Item item)
    {
        // Voids any search still in flight, so it cannot reopen the list after the pick.
        turn++;
        text = item.Name;
        rows = new();
        await Picked.InvokeAsync(item);
    }
}
