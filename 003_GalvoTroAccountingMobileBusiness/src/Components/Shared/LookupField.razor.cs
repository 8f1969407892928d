/*
 * Shows the chosen record as a button, and on tap opens a sheet with a search box and a list
 * fetched from LookupService for the given Kind. OnParametersSetAsync turns the bound Value id
 * into a display item: it uses Display at once, then the result of ResolveAsync. Typing goes
 * through OnSearchAsync, which waits for a pause, and then LoadAsync, which keeps only the newest
 * result. Pick and Clear set local state first and then raise ValueChanged and OnPicked. Because
 * they also set _lastValue, the parent passing the value back causes no new lookup.
 */
using System.Collections.Generic;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// The mobile answer to a dropdown: a prominent button that opens a sheet
/// with a search box and a finger-sized list.
/// </summary>
public class LookupField : ComponentBase
{
    [Inject] private LookupService Lookups { get; set; } = default!;

    [Parameter] public LookupKind Kind { get; set; }
    [Parameter] public int? Value { get; set; }
    [Parameter] public EventCallback<int?> ValueChanged { get; set; }
    [Parameter] public EventCallback<LookupItem> OnPicked { get; set; }

    [Parameter] public string? Label { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public string? Hint { get; set; }
    [Parameter] public bool Required { get; set; }
    [Parameter] public bool Invalid { get; set; }
    [Parameter] public bool Disabled { get; set; }

    /// <summary>
    /// The name to show when the bound form doesn't carry one. Forms load as
    /// ids only; without this the button reads "Select…" over a valid answer
    /// and tempts the user to choose again.
    /// </summary>
    [Parameter] public string? Display { get; set; }

    private bool _open;
    private bool _loading;
    private string? _term;
    private List<LookupItem> _items = new();
    private LookupItem? _selected;
    /// <summary>
    /// This is the Value last handled by OnParametersSetAsync. Pick and Clear also set it, so the
    /// parent passing the chosen id back is skipped.
    /// </summary>
    private int? _lastValue;
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Every LoadAsync increments this counter and keeps its own copy. After the await, it compares
    /// the two to learn whether a newer load has started.
    /// </summary>
    private int _loadVersion;

    protected override async Task OnParametersSetAsync()
    {
        // Returns early when Value is unchanged and is either already resolved or null. An
        // unchanged id that is still unresolved (_selected is null) is tried again on the next
        // parameter set.
        if (Value == _lastValue && (_selected != null || Value == null)) return;
        _lastValue = Value;
        // An id of zero or below is treated the same as no value and clears the selection.
        if (Value is null or <= 0) { _selected = null; return; }
        // Keep whatever the user picked; resolve only a genuinely different answer.
        if (_selected?.Id == Value) return;
        // Example: Value 42 with Display "Acme" shows Acme while ResolveAsync runs, because Blazor
        // renders once the method first awaits. A found item then replaces it. A null result
        // leaves the Display item in place, or nothing if Display is empty.
        _selected = string.IsNullOrWhiteSpace(Display) ? null : new LookupItem(Value.Value, Display, null);
        var found = await Lookups.ResolveAsync(Kind, Value.Value);
        if (found != null) _selected = found;
    }

    private async Task OpenPicker()
    {
        // The term is cleared first, so each opening starts from an empty search box and a search
        // with no term.
        _term = null;
        _open = true;
        await LoadAsync();
    }

    private async Task OnSearchAsync()
    {
        // Each keystroke cancels the previous wait. Typing "a" then "b" within 280 ms therefore
        // runs one load, for "ab". A cancelled wait throws TaskCanceledException, and that call
        // ends without loading.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        var token = _cts.Token;
        try { await Task.Delay(280, token); }
        catch (TaskCanceledException) { return; }
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Renders now so the spinner shows while the search is awaited.
        StateHasChanged();
        // Only the load started last may fill the list; an older one that finishes later is
        // dropped.
        var version = ++_loadVersion;
        List<LookupItem> items;
        try { items = await Lookups.SearchAsync(Kind, _term); }
        catch { items = new(); }
        // A stale load leaves _items and _loading alone; the newer load that bumped the version
        // sets both.
        if (version != _loadVersion) return;
        _items = items;
        _loading = false;
    }

    private async Task Pick(LookupItem item)
    {
        // State is set before the callbacks run, so the sheet is already closed and the new name
        // is ready for any render they cause. Since _lastValue now equals item.Id, the Value
        // passed back is skipped.
        _selected = item;
        _lastValue = item.Id;
        _open = false;
        await ValueChanged.InvokeAsync(item.Id);
        await OnPicked.InvokeAsync(item);
    }

    private async Task Clear()
    {
        _selected = null;
        _lastValue = null;
        _open = false;
        await ValueChanged.InvokeAsync(null);
        // OnPicked receives null here, so its handlers must accept a missing item.
        await OnPicked.InvokeAsync(null!);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field");
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(2, "label");
            builder.AddContent(3, Label);
            if (Required) builder.AddMarkupContent(4, "<span class=\"req\">*</span>");
            builder.CloseElement();
        }

        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "lookup " + (Invalid ? "invalid" : ""));
        builder.AddAttribute(8, "disabled", Disabled);
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPicker));
        if (_selected != null)
        {
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "grow");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "bold");
            builder.AddContent(14, _selected.Name);
            builder.CloseElement();
            if (!string.IsNullOrEmpty(_selected.Sub))
            {
                builder.OpenElement(15, "span");
                builder.AddAttribute(16, "class", "muted small");
                builder.AddContent(17, " · ");
                builder.AddContent(18, _selected.Sub);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "ph grow");
            builder.AddContent(21, Placeholder ?? "Select…");
            builder.CloseElement();
        }
        builder.OpenComponent<Icon>(22);
        builder.AddComponentParameter(23, "Name", "chevron-down");
        builder.AddComponentParameter(24, "Size", 18);
        builder.CloseComponent();
        builder.CloseElement();

        if (!string.IsNullOrEmpty(Hint))
        {
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "hint");
            builder.AddContent(27, Hint);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenComponent<Sheet>(28);
        builder.AddComponentParameter(29, "Title", Label ?? "Select");
        builder.AddComponentParameter(30, "Open", _open);
        // The sheet can close itself; this keeps _open in step so the next render does not reopen
        // it.
        builder.AddComponentParameter(31, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => { _open = value; }));
        builder.AddComponentParameter(32, "ChildContent", (RenderFragment)RenderSheet);
        builder.CloseComponent();
    }

    private void RenderSheet(RenderTreeBuilder content)
    {
        content.OpenElement(0, "div");
        content.AddAttribute(1, "class", "input-wrap mb");
        content.OpenComponent<Icon>(2);
        content.AddComponentParameter(3, "Name", "search");
        content.CloseComponent();
        content.OpenElement(4, "input");
        content.AddAttribute(5, "class", "input");
        content.AddAttribute(6, "placeholder", "Search…");
        content.AddAttribute(7, "value", _term);
        content.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
        {
            _term = e.Value?.ToString();
            await OnSearchAsync();
        }));
        // Tells the renderer that the oninput handler updates value, the same pairing @bind emits,
        // so its stored copy follows what is typed.
        content.SetUpdatesAttributeName("value");
        content.CloseElement();
        content.CloseElement();

        // While loading, the spinner replaces the list; with no items, the empty message does. In
        // both cases the Clear option below is not shown.
        if (_loading)
        {
            content.AddMarkupContent(9, "<div class=\"center-pad\"><div class=\"spinner dark\"></div></div>");
            return;
        }
        if (_items.Count == 0)
        {
            content.AddMarkupContent(10, "<div class=\"empty\"><p>Nothing found.</p></div>");
            return;
        }

        content.OpenElement(11, "div");
        content.AddAttribute(12, "class", "list card");
        // Clearing is offered only for optional fields with a bound Value. The check uses the
        // Value parameter, not _selected.
        if (!Required && Value.HasValue)
        {
            content.OpenElement(13, "button");
            content.AddAttribute(14, "type", "button");
            content.AddAttribute(15, "class", "list-item");
            content.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
            content.AddMarkupContent(17, "<div class=\"li-body muted\">Clear selection</div>");
            content.CloseElement();
        }
        foreach (var item in _items)
        {
            content.OpenElement(18, "button");
            content.AddAttribute(19, "type", "button");
            content.AddAttribute(20, "class", "list-item");
            content.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Pick(item)));
            content.OpenElement(22, "div");
            content.AddAttribute(23, "class", "li-body");
            content.OpenElement(24, "div");
            content.AddAttribute(25, "class", "li-title");
            content.AddContent(26, item.Name);
            content.CloseElement();
            if (!string.IsNullOrEmpty(item.Sub))
            {
                content.OpenElement(27, "div");
                content.AddAttribute(28, "class", "li-sub");
                content.AddContent(29, item.Sub);
                content.CloseElement();
            }
            content.CloseElement();
            // The check mark follows the bound Value, so it moves to a new item only after the
            // parent passes the picked id back.
            if (item.Id == Value)
            {
                content.OpenComponent<Icon>(30);
                content.AddComponentParameter(31, "Name", "check");
                content.AddComponentParameter(32, "Class", "pos");
                content.CloseComponent();
            }
            content.CloseElement();
        }
        content.CloseElement();
    }
}
