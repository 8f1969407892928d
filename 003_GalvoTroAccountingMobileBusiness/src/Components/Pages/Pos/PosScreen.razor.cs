/*
 * Runs a keyboard-driven point-of-sale counter page whose browser script captures keys and sends
 * them to OnKey, which routes them by the current overlay first and then by the current view.
 * Loading the page fetches the open session, or falls back to a session cached on the device when
 * the server is unreachable, and then enters billing with a fresh bill. A scan entry is tried, in
 * order, as a command, a quantity prefix, an exact catalog match, a scale label, a suggestion and
 * finally a server lookup. After every render the page tells the script the input mode and which
 * element to focus, and a 15-second heartbeat refreshes the catalog and sends queued offline
 * bills.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

/// <summary>
/// POS counter, one page. The browser captures the keys (dpPos) and calls back here only
/// through OnKey; this component tells it the current mode, what to focus and what the scan
/// box shows.
/// </summary>
[Layout(typeof(PosLayout))]
[Route("/pos")]
public partial class PosScreen : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Blazor fills these injected services before OnInitializedAsync runs; the default!
    /// initialisers only silence nullable warnings.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IPosHttpService Api { get; set; } = default!;
    [Inject] private IUpiHttpService Upi { get; set; } = default!;
    [Inject] private PosCatalog Catalog { get; set; } = default!;
    [Inject] private PosSettings Settings { get; set; } = default!;
    [Inject] private ReceiptPrintService Printer { get; set; } = default!;
    [Inject] private AuthService Auth { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private PosOfflineQueue Queue { get; set; } = default!;

    // ======================================================================= state

    private View _view = View.Loading;
    private Overlay _ov = Overlay.None;

    /// <summary>
    /// Handed to the script in dpPos.init so it can call OnKey. It also keeps the heartbeat loop
    /// alive: DisposeAsync sets it to null and TickAsync exits at its next check.
    /// </summary>
    private DotNetObjectReference<PosScreen>? _ref;
    /// <summary>
    /// Consumed once in OnAfterRenderAsync, after the mode has been sent to the script, and then
    /// cleared so the focus is not forced again on later renders.
    /// </summary>
    private string? _pendingFocus;      // JS element to focus after the next render
    /// <summary>
    /// While true, HandleKeyAsync drops every key, including F1.
    /// </summary>
    private bool _busy;                 // a server round trip is in flight

    // ---- shared

    private PosSessionDto? _session;

    // ---- open

    private int _counterIdx;
    private string? _viewError;

    // ---- billing

    private PosCustomerDto? _walkIn;
    /// <summary>
    /// Highlighted entry in _sugg. It is reset to 0 whenever the suggestions change, and the arrow
    /// keys move it only while suggestions exist.
    /// </summary>
    private int _suggIdx;
    private int _sel;                           // cart line in the hotkey editors
    /// <summary>
    /// Set by a bare prefix such as "5*" and used by the next item added. A quantity prefix typed
    /// in front of the item itself takes precedence over it.
    /// </summary>
    private decimal? _pendingQty;               // "5*" armed for the next item
    private string? _status;                    // message under the input
    private bool _statusErr;
    private PosCartLine? _lastAdded;
    private PosBillResponse? _lastBill;
    /// <summary>
    /// Toggled every 15 seconds by TickAsync so the page re-renders on each heartbeat.
    /// </summary>
    private bool _clock;                        // flips on every heartbeat

    // ---- value editor

    private PosCartLine? _valueLine;
    private bool _valueIsRate;

    // ---- tiles

    private int? _categoryId;
    private bool _showTiles;

    // ---- dues and cash in / out

    private PosCustomerDuesDto? _dues;
    private PosCashOptions? _cashOptions;
    private bool _cashIn;
    private PosShiftEntryDto? _slip;

    // ---- choosing a sale option

    private PosProductDto? _choosing;
    private int _chooseIdx;

    // ---- payment

    private UpiPayBox? _upiBox;
    private UpiPayBox? _dueBox;
    private string? _payError;
    private int _custIdx;
    private CancellationTokenSource? _custCts;
    private bool _discLine;

    // ---- held bills and the less common hotkeys

    private int _heldIdx;
    private int _recentIdx;
    /// <summary>
    /// Set only when LoadSessionAsync falls back to the cached session. While it is set, an unknown
    /// barcode does not open the quick new-item screen.
    /// </summary>
    private bool _offline;           // we are working against the local cache
    private PosBillResponse? _retBill;
    private int _retSel;
    private string? _retError;

    // ---- return / void

    private PosReturnResponse? _retDone;    // shown so the cashier can hand back the money

    // ---- done

    private PosBillResponse? _done;
    private string? _doneNote;

    // ---- close

    private Func<Task>? _confirmAction;
    private PosSessionSummaryDto? _sum;

    // ---- Z

    private PosSessionSummaryDto? _z;
    private string? _zNote;

    // ---- settings

    private bool _setAuto, _setDrawer, _setPdf;
    private string? _setNote;

    // ========================================================================== cart

    private PosEstimate Est => _cart.Estimate(_session?.PricesIncludeTax ?? false);

    /// <summary>
    /// Payment legs are split into cash and non-cash. For example, with a grand total of 500, a
    /// card leg of 200 and a cash leg of 400, Due is max(0, 500-200-400) = 0 and ChangeDue is 100.
    /// With no cash leg, Due is 300 and ChangeDue is 0.
    /// </summary>
    private decimal NonCashPaid => _legs.Where(l => l.Mode != "Cash").Sum(l => l.Amount);
    private decimal CashGiven => _legs.Where(l => l.Mode == "Cash").Sum(l => l.Amount);
    private decimal Due => Math.Max(0m, Est.Grand - NonCashPaid - CashGiven);
    private decimal ChangeDue => Math.Max(0m, NonCashPaid + CashGiven - Est.Grand);

    /// <summary>
    /// A missing customer and the walk-in account both show the same label. The phone number is
    /// appended only when it is not blank.
    /// </summary>
    private string CustomerLabel
    {
        get
        {
            var c = _cart.Customer;
            return c is null || c.IsWalkIn ? "Walk-in customer"
                 : c.Name + (string.IsNullOrWhiteSpace(c.Phone) ? "" : " · " + c.Phone);
        }
    }

    /// <summary>
    /// Formats an amount as money with the currency symbol.
    /// </summary>
    private static string M(decimal v) => Fmt.Money(v, symbol: true);

    // ======================================================================= lifecycle

    protected override async Task OnInitializedAsync()
    {
        // The reference is created before the session loads, so TickAsync's loop condition holds
        // once the first render starts it.
        _ref = DotNetObjectReference.Create(this);
        await LoadSessionAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Runs only on the first render, because the script needs the rendered elements. The
            // heartbeat is started without awaiting it, so its loop runs alongside the page.
            await JS.InvokeVoidAsync("dpPos.init", _ref);
            _ = TickAsync();
        }

        // Keep JS in step with the mode before any focus happens.
        var mode = CurrentMode();
        // The mode is sent only when it differs from the last one sent, which avoids a script call
        // on every render.
        if (mode != _lastMode)
        {
            _lastMode = mode;
            await JS.InvokeVoidAsync("dpPos.setMode", mode);
        }

        if (_pendingFocus is { } id)
        {
            _pendingFocus = null;
            await JS.InvokeVoidAsync("dpPos.focus", id, true);
        }
    }

    private string CurrentMode()
    {
        // Overlays take priority over the view. Any overlay not listed, such as Options or Help,
        // falls to "dialog". With no overlay, Billing maps to "cart", Loading to "none", and the
        // open, close and Z views to "dialog".
        return _ov switch
        {
            Overlay.Payment                                         => "payment",

            Overlay.Settings or Overlay.NewItem or Overlay.NewCustomer
                or Overlay.Due or Overlay.Cash                      => "form",

            Overlay.Recent or Overlay.Return or Overlay.Void        => "list",

            // With no overlay the view decides.
            Overlay.None                                            => _view == View.Billing ? "cart"
                                                                     : _view == View.Loading ? "none" : "dialog",

            _                                                       => "dialog",
        };
    }

    // Heartbeat: catalog and tile refresh, offline sync.

    private async Task TickAsync()
    {
        var ticks = 0;
        while (_ref is not null)
        {
            // Each tick waits 15 seconds.
            await Task.Delay(15_000);

            _clock = !_clock;

            // The catalog and tiles are refreshed every 20th tick, about every five minutes, and
            // only while billing. Both calls are started without awaiting them.
            if (++ticks % 20 == 0 && _view == View.Billing)
            {
                _ = Catalog.RefreshAsync();
                _ = LoadTilesAsync();
            }

            // Queued offline bills are sent on every tick while billing, as long as any are
            // pending.
            if (_view == View.Billing && Queue.PendingCount > 0) await TrySyncAsync();

            // The timer continuation runs outside the renderer's context, so the re-render is
            // marshalled through InvokeAsync.
            await InvokeAsync(StateHasChanged);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Unhooking the catalog event stops OnCatalogChanged from touching a disposed component.
        Catalog.Changed -= OnCatalogChanged;
        try { await JS.InvokeVoidAsync("dpPos.dispose"); } catch { /* circuit already gone */ }
        _ref?.Dispose();
        _ref = null;
    }

    // ==================================================================== session

    private async Task LoadSessionAsync()
    {
        // Loading is shown while the server is asked for the current session.
        _view = View.Loading;

        // Reopening an offline counter keeps what is not yet at the server.
        Queue.Load();

        var r = await Api.GetCurrentSessionAsync();
        // Only a transient failure, such as no connection, can fall back to the session cached for
        // the signed-in user. Any other failure, or a transient one with nothing cached, shows the
        // open-session view with the error.
        if (!r.Success && r.IsTransient)
        {
            var cached = Queue.CachedSession(Auth.Session?.Username);
            if (cached is not null)
            {
                _session = cached;
                _offline = true;
                await EnterBillingAsync();
                SetStatus("Offline - bills are saved on this device and sent when the connection is back.", true);
                return;
            }
        }

        if (!r.Success) { _viewError = r.Message; _view = View.OpenSession; return; }

        // When the call succeeds with no data, no session is open at this counter. The cached
        // session is then cleared so a later offline start cannot revive a session that has
        // closed.
        if (r.Data is { } s)
        {
            _session = s;
            Queue.CacheSession(s);
            await EnterBillingAsync();
        }
        else
        {
            Queue.CacheSession(null);
            await ShowOpenSessionAsync();
        }
    }

    /// <summary>
    /// Resets the open-session form and loads the counter list. A failed load leaves the list empty
    /// and shows the server's message.
    /// </summary>
    private async Task ShowOpenSessionAsync()
    {
        _session = null;
        _viewError = null;
        _openCash = "0";

        var r = await Api.GetCountersAsync();
        _counters = r.Success && r.Data is not null ? r.Data : [];
        if (!r.Success) _viewError = r.Message;

        // Preselects the first counter without an open session. FindIndex returns -1 when every
        // counter is taken or the list is empty, and Math.Max turns that into 0.
        _counterIdx = Math.Max(0, _counters.FindIndex(x => !x.HasOpenSession));

        _view = View.OpenSession;
        _ov = Overlay.None;
        _pendingFocus = "pos-open";
    }

    /// <summary>
    /// The session must be set before this is called, because the bill type and tax mode are copied
    /// from it into the cart.
    /// </summary>
    private async Task EnterBillingAsync()
    {
        _view = View.Billing;
        _ov = Overlay.None;

        _cart.BillType = _session!.BillType;
        _cart.PricesIncludeTax = _session.PricesIncludeTax;

        _taxOptions = [];

        // Removing the handler before adding it keeps a single subscription when billing is
        // entered more than once.
        Catalog.Changed -= OnCatalogChanged;
        Catalog.Changed += OnCatalogChanged;

        await Catalog.StartAsync();

        _categoryId = null;
        RefreshTileItems();
        _ = LoadTilesAsync();

        // The walk-in account is configured on the server; cache it so the counter can
        // keep billing walk-ins when the connection is down.
        if (_walkIn is null)
        {
            var r = await Api.GetWalkInAsync();
            if (r.Success)
            {
                _walkIn = r.Data;
                Queue.CacheWalkIn(_walkIn);
            }
            else
            {
                _walkIn = Queue.CachedWalkIn();
            }
        }

        // NewBill runs after the walk-in is known so that the fresh cart gets it as its customer.
        // Queued bills are then sent in the background.
        NewBill();
        _ = TrySyncAsync();
    }

    private void OnCatalogChanged()
    {
        // InvokeAsync, not StateHasChanged: this may fire off the renderer's thread, and the
        // renderer must only be touched from its own context.

        _ = InvokeAsync(() =>
        {
            RefreshTileItems();
            StateHasChanged();
        });
    }

    // ====================================================================== billing

    private void NewBill()
    {
        _cart.Clear();
        _cart.Customer = _walkIn;
        _dues = null;
        _legs.Clear();
        _query = "";
        _sugg = [];
        _suggIdx = 0;
        _sel = 0;
        _pendingQty = null;
        _lastAdded = null;
        _pendingFocus = "pos-scan";
        // JS owns the scan box's DOM value, so a server-side _query = ""
        // alone would leave the old text showing.
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-scan", "");
    }

    // ========================================================================== keys

    [JSInvokable]
    public async Task OnKey(string key, bool ctrl, bool alt, bool shift, string value)
    {
        // The script calls in from outside the renderer's context, so the work is marshalled. Any
        // exception becomes a red status line instead of breaking the circuit, and the page
        // re-renders whether or not the key succeeded.
        await InvokeAsync(async () =>
        {
            try { await HandleKeyAsync(key, ctrl, shift, value); }
            catch (Exception ex) { SetStatus("Something went wrong: " + ex.Message, true); }
            StateHasChanged();
        });
    }

    private async Task HandleKeyAsync(string key, bool ctrl, bool shift, string value)
    {
        if (_busy) return;

        // F1 opens help from anywhere.

        if (key == "F1" && _ov != Overlay.Help) { _ov = Overlay.Help; return; }

        if (_ov != Overlay.None) { await HandleOverlayKeyAsync(key, ctrl, shift, value); return; }

        // The Loading view has no case, so keys pressed while loading are ignored.
        switch (_view)
        {
            case View.OpenSession: await HandleOpenSessionKeyAsync(key, value); break;
            case View.CloseSession: await HandleCloseKeyAsync(key, value); break;
            case View.ZReport: await HandleZKeyAsync(key, shift); break;
            case View.Billing: await HandleBillingKeyAsync(key, ctrl, shift, value); break;
        }
    }

    private async Task HandleBillingKeyAsync(string key, bool ctrl, bool shift, string value)
    {
        switch (key)
        {
            case "Enter": await SubmitScanAsync(value); break;

            // The arrows move the suggestion highlight while suggestions are listed, and otherwise
            // move the cart selection and scroll that line into view.
            case "ArrowDown":
                if (_sugg.Count > 0) _suggIdx = Math.Min(_sugg.Count - 1, _suggIdx + 1);
                else if (_cart.Lines.Count > 0) { _sel = Math.Min(_cart.Lines.Count - 1, _sel + 1); await ScrollSelAsync(); }
                break;

            case "ArrowUp":
                if (_sugg.Count > 0) _suggIdx = Math.Max(0, _suggIdx - 1);
                else if (_cart.Lines.Count > 0) { _sel = Math.Max(0, _sel - 1); await ScrollSelAsync(); }
                break;

            case "Delete":
                if (_cart.Lines.Count > 0)
                {
                    // _sel is clamped before indexing and again after the removal. Removing the
                    // last of three lines at index 2 leaves the selection on index 1.
                    var l = _cart.Lines[Math.Clamp(_sel, 0, _cart.Lines.Count - 1)];
                    _cart.Remove(l);
                    _sel = Math.Clamp(_sel, 0, Math.Max(0, _cart.Lines.Count - 1));
                    SetStatus("Removed " + l.Product.Name, false);
                }
                break;

            case "Z" or "z":
                if (!ctrl) break;
                var what = _cart.UndoLast();
                SetStatus(what is null ? "Nothing to undo" : "Undone: " + what, what is null ? true : false);
                _sel = Math.Clamp(_sel, 0, Math.Max(0, _cart.Lines.Count - 1));
                break;

            // Esc undoes one thing per press: first the typed text or suggestions, then an armed
            // quantity. It leaves the page only when the cart is empty.
            case "Escape":
                if (_query.Length > 0 || _sugg.Count > 0) { ClearInput(); break; }
                if (_pendingQty is not null) { _pendingQty = null; SetStatus("Quantity cancelled", false); break; }
                if (_cart.IsEmpty) Nav.NavigateTo("/home", false);
                else SetStatus("Bill in progress - F3 hold it, F2 clear it, then Esc to leave", true);
                break;

            case "F2": NewBillAsk(); break;
            case "F3": await HoldOrRecallAsync(); break;
            case "F4": OpenCustomer(); break;
            case "F5": OpenSettings(); break;
            case "F6": OpenDiscount(); break;
            case "F7": await OpenRecentAsync(); break;
            case "F8" or "F10": OpenPayment(); break;
            case "Insert": await OpenNewItemAsync(_query.Trim()); break;
            case "F9": await PrintLastAsync(shift); break;
            case "F11": await DrawerAsync(); break;
            case "F12": await StartCloseAsync(); break;
        }
    }

    private async Task ScrollSelAsync() =>
        await JS.InvokeVoidAsync("dpPos.scrollTo", $"pos-line-{_sel}");

    // ========================================================================== scan box

    private void OnScanInput(ChangeEventArgs e)
    {
        // A quantity prefix is stripped before searching, so typing "5*milk" searches for the
        // remaining "milk" text. Entries starting with '=' or '@' are commands and get no
        // suggestions.
        _query = e.Value?.ToString() ?? "";
        var q = _query.Trim();
        var m = QtyPrefix.Match(q);
        if (m.Success) q = m.Groups[2].Value;

        _sugg = q.Length >= 1 && !q.StartsWith('=') && !q.StartsWith('@')
            ? Catalog.Search(q, 8) : [];
        _suggIdx = 0;
    }

    /// <summary>
    /// The script owns the box's DOM value, so it is cleared there as well as on the server side.
    /// </summary>
    private void ClearInput()
    {
        _query = "";
        _sugg = [];
        _suggIdx = 0;
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-scan", "");
    }

    private async Task SubmitScanAsync(string typed)
    {
        var text = (typed ?? "").Trim();

        // Enter on an empty box goes to payment when the cart has lines, and otherwise does
        // nothing.
        if (text.Length == 0)
        {
            if (!_cart.IsEmpty) OpenPayment();
            return;
        }

        // "=2" sets the highlighted line's quantity, "@95" its rate.

        if (text.StartsWith('=') && decimal.TryParse(text[1..], System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture, out var qty) && _cart.Lines.Count > 0)
        {
            var l = _cart.Lines[Math.Clamp(_sel, 0, _cart.Lines.Count - 1)];
            _cart.SetQty(l, qty);
            SetStatus(qty <= 0 ? "Removed " + l.Product.Name : $"{l.Product.Name} x {qty:0.###}", false);
            _sel = Math.Clamp(_sel, 0, Math.Max(0, _cart.Lines.Count - 1));
            ClearInput();
            return;
        }

        if (text.StartsWith('@'))
        {
            if (_cart.Lines.Count == 0) SetStatus("Add an item first", true);
            else if (_session?.CanChangeRate != true) SetStatus("This counter does not allow changing the rate", true);
            else if (!decimal.TryParse(text[1..], System.Globalization.NumberStyles.Number,
                         System.Globalization.CultureInfo.InvariantCulture, out var rate)) SetStatus("Type the rate like @95", true);
            else
            {
                var l = _cart.Lines[Math.Clamp(_sel, 0, _cart.Lines.Count - 1)];
                // SetRate returns a message when it refuses the rate and null when it accepts it,
                // so a returned message is shown as an error.
                var msg = _cart.SetRate(l, rate);
                SetStatus(msg ?? l.Name + " at " + M(l.Rate), msg is not null);
            }
            ClearInput();
            return;
        }

        // A quantity prefix, alone or in front of the item.

        decimal? pendingQty = null;
        var m = QtyPrefix.Match(text);
        if (m.Success)
        {
            // Group 1 holds the quantity and group 2 the rest of the text. "3*" alone arms the
            // quantity for the next item, while "3*bread" uses 3 for bread only.
            pendingQty = decimal.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            text = m.Groups[2].Value.Trim();
            if (pendingQty <= 0) { SetStatus("Quantity must be more than zero", true); ClearInput(); return; }
            if (text.Length == 0) { _pendingQty = pendingQty; SetStatus($"Next item x {pendingQty:0.###}", false); ClearInput(); return; }
        }

        var exact = Catalog.Match(text);
        if (exact is not null)
        {
            // An exact match without a fixed sale option goes through PickProduct, which may ask
            // which option to sell. The quantity is taken from the typed prefix first, then the
            // armed quantity, then 1.
            if (exact.Value.Sale is null) PickProduct(exact.Value.Product, pendingQty ?? _pendingQty ?? 1m);
            else { AddProduct(exact.Value.Product, pendingQty ?? _pendingQty ?? 1m, exact.Value.Sale); _pendingQty = null; ClearInput(); }
            return;
        }

        if (_session is not null)
        {
            // Only text that is not an exact catalog match is read as a weighing-scale label,
            // using the session's scale mode and prefix.
            var label = PosScale.Read(text, _session.ScaleMode, _session.ScalePrefix);
            if (label is not null) { await AddScaleLabelAsync(label); return; }
        }

        // Otherwise the highlighted suggestion, if the suggestions are for this text.
        PosProductDto? exactMatch = null;
        // The listed suggestions are used only when the current query ends with the submitted
        // text, meaning they were computed for this entry. Otherwise the catalog is searched
        // again.
        var visible = _sugg.Count > 0 && _query.Trim().EndsWith(text, StringComparison.OrdinalIgnoreCase) ? _sugg : Catalog.Search(text, 8);
        if (visible.Count > 0) exactMatch = visible[Math.Clamp(_suggIdx, 0, visible.Count - 1)];

        if (exactMatch is null)
        {
            // Read the quantity before the clear resets it.
            var amount = pendingQty ?? _pendingQty ?? 1m;
            _pendingQty = null;
            ClearInput();

            // Not on this counter - the server may still have it
            // (product just added elsewhere, or not downloaded yet).
            var found = await Catalog.ServerLookupAsync(text);
            // _query changes if the cashier types during the await, so anything typed meanwhile is
            // captured here and put back into the box below.
            var meanwhile = _query;             // a key typed during the wait was never entered
            var sale = PosScan.Exact(found, text);
            // An exact server match wins. Failing that, a single server result is accepted with no
            // option chosen.
            var inBack = sale is not null ? sale : found.Count == 1 ? (found[0], null) : ((PosProductDto Product, PosSaleOption? Option)?)null;

            if (inBack is { } exactMatchServer)
            {
                if (exactMatchServer.Option is null) PickProduct(exactMatchServer.Product, amount);
                else AddProduct(exactMatchServer.Product, amount, exactMatchServer.Option);
            }
            else
            {
                SetStatus("'" + text + "' not found" + (_session?.AllowQuickAdd == true ? " - press Ins or New item to add it" : ""), true);
                // Barcode scanners end with Enter; if nothing is found, open the quick
                // new item screen instead of a dead end.

                if (_session?.AllowQuickAdd == true && !_offline && meanwhile.Length == 0 && text.Length >= 6 && text.All(char.IsDigit))
                    await OpenNewItemAsync(text);
            }

            if (meanwhile.Length > 0)
            {
                // Keys typed during the lookup go back into the scan box.

                _query = meanwhile;
                await JS.InvokeVoidAsync("dpPos.setValue", "pos-scan", meanwhile);
            }
            return;
        }

        PickProduct(exactMatch, pendingQty ?? _pendingQty ?? 1m);
    }

    // =============================================================== choosing a sale

    private void PickProduct(PosProductDto p, decimal qty)
    {
        _pendingQty = null;
        ClearInput();
        if (p.Options.Count == 0) { AddProduct(p, qty, null); return; }

        _choosing = p;
        _chooseQty = qty;
        _chooseIdx = 0;
        _ov = Overlay.Options;
    }

    /// <summary>Retail first (as a null option) when the item has a rate, then its other sale options.</summary>
    private static List<PosSaleOption> Choices(PosProductDto p)
    {
        // A null first entry stands for plain retail sale at the item's rate. An item with rate 40
        // and two options gives three choices, with index 0 meaning retail; an item with rate 0 or
        // no rate offers only its options.
        var offered = (p.Rate is > 0 ? new PosSaleOption[1] : Array.Empty<PosSaleOption>()).Concat(p.Options);
        return offered.ToList();
    }

    private void Choose(int index)
    {
        if (_choosing is null) return;
        var c = Choices(_choosing);
        // Out-of-range indexes are ignored and the overlay stays open.
        if (index < 0 || index >= c.Count) return;
        _ov = Overlay.None;
        AddProduct(_choosing, _chooseQty, c[index]);
        _choosing = null;
        _pendingFocus = "pos-scan";
    }

    // ================================================================= scale labels

    private async Task AddScaleLabelAsync(ScaleRead label)
    {
        // The label's item code is looked up locally first. The server is asked only when the
        // local lookup fails, with leading zeros trimmed, so "00123" is sent as "123", and
        // PosScale.Find then picks the matching product.
        var product = Catalog.ScaleItem(label.ItemCode);
        _pendingQty = null;
        ClearInput();
        // Stays empty unless the server lookup ran, because only that await gives the cashier time
        // to type.
        var meanwhile = "";
        if (product is null)
        {
            var found = await Catalog.ServerLookupAsync(label.ItemCode.TrimStart('0'));
            meanwhile = _query;
            product = PosScale.Find(found, label.ItemCode);
        }
        if (product is null)
        {
            SetStatus("Scale item " + label.ItemCode + " not found - give an item this SKU or code", true);
        }
        else if (PosScale.Quantity(label, product) is { } quantity)
            AddProduct(product, quantity, null);
        else
            SetStatus(product.Name + " has no selling price - set it in Products", true);

        if (meanwhile.Length > 0)
        {
            _query = meanwhile;
            await JS.InvokeVoidAsync("dpPos.setValue", "pos-scan", meanwhile);
        }
    }
}
