/*
 * Shows desktop keyboard shortcuts. After the first render it loads the allowed shortcuts, passes
 * their chord strings to the browser script `dpShortcuts.init` along with a .NET reference, and
 * re-renders. The script then calls back: `SetPending` when a prefix key is held, and `Run` when a
 * chord completes. Those callbacks change `_pending` and `_help`, which decide whether the hint
 * strip shows and whether the help sheet is open. The `_allowed` list is empty until that first
 * render finishes, so a callback arriving before then finds no shortcut to run.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

/// <summary>
/// Desktop keyboard shortcuts host: installs the browser listener, tracks prefix-chord state for the on-screen hint, and powers the shortcut-help sheet. Renders nothing where shortcuts are not supported.
/// </summary>
public class ShortcutHost : ComponentBase, IAsyncDisposable
{
    private const string HintStyles = "<style>\n        .kbd-hint { position: fixed; left: 50%; bottom: 18px; transform: translateX(-50%); z-index: 90; background: #0f172a; color: #fff; padding: 10px 16px; border-radius: 12px; font-size: 13px; box-shadow: 0 8px 24px rgba(0,0,0,.3); max-width: 90vw; }\n        .kbd-hint span { display: block; opacity: .75; margin-top: 4px; font-size: 12px; }\n        kbd { background: var(--card-2, #eef1f5); border: 1px solid var(--line, #d9dee3); border-radius: 6px; padding: 2px 8px; font-size: 12px; font-family: inherit; }\n    </style>";

    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private ShortcutService Shortcuts { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AccessService Access { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// The shortcuts the access rules allow. It is filled once from `Shortcuts.GetAll(Access)` and
    /// is both the lookup table for `Run` and the list shown in the hint and help sheet.
    /// </summary>
    private IReadOnlyList<ShortcutDef> _allowed = Array.Empty<ShortcutDef>();
    /// <summary>
    /// Created only during a supported first render. `DisposeAsync` treats null as "the script was
    /// never set up" and skips the teardown call.
    /// </summary>
    private DotNetObjectReference<ShortcutHost>? _ref;
    /// <summary>
    /// Current prefix chord from the script, or null when none is held. `SetPending` never stores
    /// an empty string, so the hint checks and the `Run` reset agree.
    /// </summary>
    private string? _pending;
    private bool _help;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without support nothing renders, and neither the sheet nor the styles are emitted.
        if (!ShortcutService.IsSupported) return;

        if (!string.IsNullOrEmpty(_pending))
        {
            // A local copy gives the lambdas a string already checked as non-empty.
            var prefix = _pending;
            // Lists only available chords that continue the prefix. Example: with prefix "g", the
            // chord "g i" labelled Invoices becomes "I Invoices", because the text after "g " is
            // upper-cased and the label appended. The chord "g" alone does not match, since a
            // space must follow the prefix.
            var next = _allowed
                .Where(s => s.IsAvailable && s.Chord.StartsWith(prefix + " "))
                .Select(s => s.Chord.Substring(prefix.Length + 1).ToUpperInvariant() + " " + s.Label);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "kbd-hint");
            builder.OpenElement(2, "b");
            builder.AddContent(3, ShortcutService.PrefixTitle(prefix));
            builder.CloseElement();
            builder.AddMarkupContent(4, " - press a key\n            ");
            builder.OpenElement(5, "span");
            builder.AddContent(6, string.Join("  ·  ", next));
            builder.CloseElement();
            builder.CloseElement();
        }

        // The sheet is always present and its visibility is bound to `_help`. `OpenChanged` writes
        // the sheet's own close back into `_help`, so later toggles start from the right state.
        builder.OpenComponent<Sheet>(7);
        builder.AddComponentParameter(8, "Title", "Keyboard shortcuts");
        builder.AddComponentParameter(9, "Open", _help);
        builder.AddComponentParameter(10, "OpenChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _help = value));
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(sheet =>
        {
            sheet.AddMarkupContent(12, "<p class=\"muted small mb\">Press <b>F1</b> or <b>?</b> any time to open this list.</p>");
            // Groups come out in the order each group key first appears in `_allowed`.
            foreach (var group in _allowed.GroupBy(s => s.Group))
            {
                sheet.OpenElement(13, "div");
                sheet.AddAttribute(14, "class", "section-title");
                sheet.OpenElement(15, "span");
                sheet.AddContent(16, group.Key);
                sheet.CloseElement();
                sheet.CloseElement();
                sheet.AddMarkupContent(17, "\n            ");
                sheet.OpenElement(18, "div");
                sheet.AddAttribute(19, "class", "card");
                foreach (var def in group)
                {
                    sheet.OpenElement(20, "div");
                    sheet.AddAttribute(21, "class", "list-item");
                    // Unavailable shortcuts are still listed, dimmed and with a note, so the help
                    // sheet shows the full set.
                    sheet.AddAttribute(22, "style", "cursor:default;" + (def.IsAvailable ? "" : "opacity:.5"));
                    sheet.OpenElement(23, "div");
                    sheet.AddAttribute(24, "class", "li-body");
                    sheet.OpenElement(25, "div");
                    sheet.AddAttribute(26, "class", "li-title");
                    sheet.AddContent(27, def.Label);
                    sheet.CloseElement();
                    if (!def.IsAvailable)
                        sheet.AddMarkupContent(28, "<div class=\"li-sub\">Not available in this app</div>");
                    sheet.CloseElement();
                    sheet.AddMarkupContent(29, "\n                        ");
                    sheet.OpenElement(30, "div");
                    sheet.AddAttribute(31, "class", "li-amount");
                    sheet.OpenElement(32, "kbd");
                    sheet.AddContent(33, def.Display);
                    sheet.CloseElement();
                    sheet.CloseElement();
                    sheet.CloseElement();
                }
                sheet.CloseElement();
            }
        }));
        builder.CloseComponent();
        // The hint styles are written on every supported render, after the sheet.
        builder.AddMarkupContent(34, HintStyles);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, because `_allowed` is loaded here rather than in initialization, and then the
        // component re-renders so the sheet and hint can use the list.
        if (firstRender && ShortcutService.IsSupported)
        {
            _allowed = Shortcuts.GetAll(Access);
            _ref = DotNetObjectReference.Create(this);
            // A `JSException` from init is ignored, so the page still renders. In that case `_ref`
            // exists but no listener will call back.
            try { await JS.InvokeVoidAsync("dpShortcuts.init", _ref, _allowed.Select(s => s.Chord).ToArray()); }
            catch (JSException) { }
            StateHasChanged();
        }
    }

    [JSInvokable]
    public Task SetPending(string? prefix) { _pending = string.IsNullOrEmpty(prefix) ? null : prefix; return InvokeAsync(StateHasChanged); }

    [JSInvokable]
    public Task Run(string chord) => InvokeAsync(() =>
    {
        // "esc" and "?" are handled before lookup, so they work even when they are not in
        // `_allowed`. Esc closes both the sheet and the hint, while "?" toggles the sheet.
        if (chord == "esc") { _help = false; _pending = null; StateHasChanged(); return; }
        if (chord == "?") { _help = !_help; StateHasChanged(); return; }

        // Matching ignores case, and with duplicate chords the first one in `_allowed` wins.
        // Unknown chords do nothing.
        var def = _allowed.FirstOrDefault(s => s.Chord.Equals(chord, StringComparison.OrdinalIgnoreCase));
        if (def is null) return;
        // The sheet closes before the route check, so it also closes when the result is an error
        // toast.
        _help = false;
        // A shortcut with no route shows an error toast instead of navigating.
        if (def.Route is null) { Toasts.Error(def.Label + " is not available in this app"); return; }
        Nav.NavigateTo(def.Route);
    });

    public async ValueTask DisposeAsync()
    {
        // Any failure in the script teardown is swallowed so that the .NET reference is still
        // released afterwards.
        if (_ref is null) return;
        try { await JS.InvokeVoidAsync("dpShortcuts.dispose"); } catch { }
        _ref.Dispose();
    }
}
