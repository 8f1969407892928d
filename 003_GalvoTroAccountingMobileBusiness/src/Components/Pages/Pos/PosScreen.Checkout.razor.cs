// PosScreen code-behind - NO markup, NO styling.
//
// The counter's key handling: the payment screen, the modal dialogs and the open / close shift screens.
// Every bill call has an offline fallback, so a dropped connection never loses a sale - it is kept on the device and
// synced back later.
using System.Collections.Concurrent;
using System.Globalization;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

public partial class PosScreen : ComponentBase, IAsyncDisposable
{
    // ----------------------------------------------------------------------------------------------------------- ACTIONS
    private void AddLeg()
    {
        // With nothing left due, Enter records no leg, so a zero leg never enters the list.
        if (Due <= 0m) { _payError = null; return; }
        // An empty amount box means "pay everything still due". Parsing uses the invariant culture
        // with NumberStyles.Number, so "1,250.50" reads as 1250.50. Text that cannot be parsed
        // becomes 0 and is refused just below.
        decimal amt = decimal.TryParse(string.IsNullOrWhiteSpace(_amtText) ? Due.ToString(CultureInfo.InvariantCulture)
                                                                           : _amtText.Trim(),
                                       NumberStyles.Number, CultureInfo.InvariantCulture, out var a) ? a : 0m;
        if (amt <= 0m) { _payError = "Type the amount, then Enter"; return; }
        // Math.Round on a decimal rounds half to even, so 10.005 becomes 10.00 and 10.015 becomes
        // 10.02. The check below allows a non-cash leg to exceed Due by up to 0.004, so a
        // two-place amount still fits a Due with a sub-paisa tail, such as 100.00 against 99.997.
        amt = Math.Round(amt, 2);
        // not Cash - cash's "change back" is the amount tendered beyond the due, so the cashier may type MORE than the due
        if (_payMode != "Cash" && amt > Due + 0.004m)
        { _payError = _payMode + " cannot be more than the amount due (" + M(Due) + ")"; return; }
        // This stays null for every mode except UPI, and for UPI when the session has no UPI
        // account.
        int? upiCol = null;
        if (_payMode == "UPI")
        {
            if (_session?.UpiAccountId != null)
            {
                // shop-mandatory UTR: the leg is not recorded without a reference number OR a verified payment screenshot
                if (_session.UpiRequireUtr && string.IsNullOrWhiteSpace(_refText) && _upiBox?.IsVerified != true && _upiBox?.CollectionId == null)
                { _payError = "Enter the UTR or attach the customer's payment screenshot"; return; }
                upiCol = _upiBox?.Take();    // the verified screenshot becomes this leg's collection id (null = no screenshot)
            }
        }
        _payError = null;
        _legs.Add(new PosPaymentRequest
        {
            Mode = _payMode, Amount = amt, ReferenceNo = string.IsNullOrWhiteSpace(_refText) ? null : _refText.Trim(), UpiCollectionId = upiCol
        });
        // the remaining balance becomes the next leg's default - type over it to split the bill, or just press Enter to
        // pay the remainder in one go
        _amtText = Due > 0m ? Due.ToString("0.##", CultureInfo.InvariantCulture) : "";
        _refText = "";
        // These calls are not awaited because AddLeg is synchronous. The boxes are refreshed
        // fire-and-forget, and an interop failure is not observed here.
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-pay", _amtText);
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-ref", "");
        // Focus returns to the amount box only while money is still due. Once Due reaches 0, the
        // next Enter goes to CompleteAsync.
        if (Due > 0m) _pendingFocus = "pos-pay";
    }

    private async Task CompleteAsync()
    {
        // A second Enter or F10 while the server call is in flight is dropped here, so one sale
        // cannot be sent twice.
        if (_busy) return;
        // typed-but-not-Entered cash counts: completing straight off the amount box saves one keystroke
        if (Due > 0m && !string.IsNullOrWhiteSpace(_amtText)) AddLeg();
        // The bill is never sent while Due is above 0. Choosing Credit is the way to leave a
        // balance with the customer.
        if (Due > 0m) { _payError = M(Due) + " is still due - press C / U / D for the mode and type the amount"; return; }
        // _busy is set and the screen re-rendered before the first await, so the busy state shows
        // while the call runs.
        _busy = true; _payError = null; StateHasChanged();
        try
        {
            // The legs are copied with ToList, so the request and the provisional bill each hold
            // their own list and stay unchanged when NewBill starts the next sale.
            var request = _cart.ToRequest(_session!.Id, _legs.ToList());
            var r = await Api.CreateBillAsync(request);
            // only a TRANSIENT failure is allowed to fall back to the device queue - a validation / business-rule refusal
            // would otherwise be "saved offline" and still be refused on the next sync
            if (!r.Success && r.IsTransient)
            {
                // could not reach the server: keep the sale on this device under a temporary number so it can be synced later
                var prov = _cart.BuildProvisional(Queue.NextTempNo(_session.CounterCode), _session.CounterCode,
                                                  _session.CashierName, Auth.CompanyName ?? "", _session.PricesIncludeTax,
                                                  _legs.ToList());
                // the shop's UPI details come from the session, since the server could not fill them in
                prov = prov with { UpiId = _session.UpiId, UpiName = _session.UpiName };
                // A walk-in bill has no phone to share to, so the share number starts empty.
                _waPhone = prov.IsWalkIn ? "" : (prov.CustomerPhone ?? "");
                // The request is queued before NewBill, because both the request and the
                // provisional copy were built from the cart and legs that NewBill is about to
                // reset.
                Queue.Enqueue(request, prov);
                _offline = true;
                _done = _lastBill = prov;
                _doneNote = "Saved on this device - it will be sent automatically when the connection is back.";
                NewBill();
                SetStatus("Offline bill " + prov.BillNo + " saved on this device", false);
                _ov = Overlay.Done; _pendingFocus = null;
                // an offline bill still comes out on the counter's printer
                if (Settings.AutoPrint) _ = PrintAfterCompleteAsync(prov);
                return;
            }
            // A non-transient refusal keeps the payment overlay open with its legs, so the cashier
            // can read the message and try again. Only a message containing "session is closed",
            // in any case, sends the cashier to the open-shift screen.
            if (!r.Success || r.Data == null) { _payError = r.Message; if (r.Message.Contains("session is closed", StringComparison.OrdinalIgnoreCase)) { _ov = Overlay.None; await ShowOpenSessionAsync(); } return; }
            _offline = false;
            _done = _lastBill = r.Data;
            _doneNote = null;
            _waPhone = r.Data.IsWalkIn ? "" : (r.Data.CustomerPhone ?? "");   // working value used by the share button
            NewBill();
            SetStatus("Bill " + r.Data.BillNo + " saved", false);
            _ov = Overlay.Done; _pendingFocus = null;
            if (Settings.AutoPrint) _ = PrintAfterCompleteAsync(r.Data);
        }
        finally { _busy = false; }
    }

    // after a sale, send the receipt to the printer - or show why it could not
    private async Task PrintAfterCompleteAsync(PosBillResponse bill)
    {
        // This runs without being awaited from CompleteAsync, so every re-render goes through
        // InvokeAsync rather than calling StateHasChanged directly.
        if (!Settings.PrinterConfigured || !ReceiptPrintService.ThermalSupported)
        {
            _doneNote = "No receipt printer chosen (F5). F9 opens the A4 PDF.";
            await InvokeAsync(StateHasChanged); return;
        }
        var o = await Printer.PrintBillAsync(bill, true);
        _doneNote = o.Message;
        _status = o.Message; _statusErr = !o.Ok;
        await InvokeAsync(StateHasChanged);
    }

    // --------------------------------------------------------------------------------------------------------- KEY ROUTING
    // a modal is open: it handles only the keys it uses
    private async Task HandleOverlayKeyAsync(string key, bool ctrl, bool shift, string value)
    {
        switch (_ov)
        {
            case Overlay.Help:
                if (key is "Escape" or "Enter" or "F1") _ov = Overlay.None;
                break;

            case Overlay.Confirm:
                if (key == "Enter")
                {
                    var act = _confirmAction; _ov = Overlay.None;       // close FIRST: the action may open another modal
                    if (act != null) await act();
                }
                else if (key == "Escape") _ov = Overlay.None;
                break;

            case Overlay.Done:
                if (key == "F9") await PrintAsync(_done, shift, false);
                else if (key is "Enter" or "Escape") { _ov = Overlay.None; _done = null; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.Payment:
                switch (key)
                {
                    case "C": case "c": PickMode("Cash"); break;
                    case "U": case "u": PickMode("UPI"); break;
                    case "D": case "d": PickMode("Card"); break;
                    case "R": case "r": PickMode("Credit"); break;     // balance stays with the customer
                    case "Enter":       // while money is still due Enter RECORDS the leg it has in hand - it never completes a half-paid bill
                        if (Due > 0m) AddLeg(); else await CompleteAsync();
                        break;
                    case "F10": await CompleteAsync(); break;        // always completes - the shortfall rule still applies
                    case "Delete":      // bin the last (mis-keyed) leg
                        if (_legs.Count > 0)
                        {
                            var gone = _legs[^1];
                            _legs.RemoveAt(_legs.Count - 1);
                            // The leg leaves _legs at once. Dropping it elsewhere is not awaited.
                            _ = DropLegsAsync([gone]);
                            // The current mode is picked again after Due has grown by the removed
                            // amount.
                            PickMode(_payMode);
                        }
                        break;
                    case "Escape": _ov = Overlay.None; _pendingFocus = "pos-scan"; break;
                }
                break;

            case Overlay.Options:
                if (key == "ArrowDown") _chooseIdx = Math.Min(Choices(_choosing).Count - 1, _chooseIdx + 1);
                else if (key == "ArrowUp") _chooseIdx = Math.Max(0, _chooseIdx - 1);
                else if (key == "Enter") Choose(_chooseIdx);
                else if (key == "Escape") { _ov = Overlay.None; _choosing = null; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.Due:
            case Overlay.Cash:
                if (key == "Enter")
                {
                    if (_ov == Overlay.Due) await ReceiveDueAsync();
                    else await SaveCashAsync();
                }
                else if (key == "Escape") { _payError = null; _ov = Overlay.None; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.Slip:                  // F9 prints the slip again, Enter / Esc carries on
                if (key == "F9") await PrintSlipAsync();
                else if (key is "Enter" or "Escape") { _ov = Overlay.None; _slip = null; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.Value:
                if (key == "Enter") ApplyValue();
                else if (key == "Escape") { _payError = null; _ov = Overlay.None; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.NewItem:
                if (key == "Enter") await SaveNewItemAsync();
                else if (key == "Escape") { _payError = null; _ov = Overlay.None; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.NewCustomer:
                if (key == "Enter") await SaveNewCustomerAsync();
                else if (key == "Escape") { _payError = null; _ov = Overlay.Customer; _pendingFocus = "pos-cust"; }
                break;

            case Overlay.Customer:
                switch (key)
                {
                    // The Math.Max keeps the index at 0 when the search returned no customers.
                    case "ArrowDown": _custIdx = Math.Min(Math.Max(0, _custResults.Count - 1), _custIdx + 1); break;
                    case "ArrowUp": _custIdx = Math.Max(0, _custIdx - 1); break;
                    case "Enter":
                        // The clamp protects against an index left over from a longer result list.
                        if (_custResults.Count > 0) ChooseCustomer(_custResults[Math.Clamp(_custIdx, 0, _custResults.Count - 1)]);
                        else if (_custQuery.Trim().Length == 0) ChooseCustomer(_walkIn);    // empty search = walk-in bill
                        else SetStatus("No customer found - type at least 3 digits of the mobile number", true);
                        break;
                    case "Escape": _ov = Overlay.None; _pendingFocus = "pos-scan"; break;
                    case "Insert": OpenNewCustomer(); break;
                }
                break;

            case Overlay.Discount:
                switch (key)
                {
                    // Tab switches between a line discount and a whole-bill discount. With an
                    // empty cart it always lands on the whole bill.
                    case "Tab": _discLine = !_discLine && _cart.Lines.Count > 0; _pendingFocus = "pos-disc"; break;
                    case "Enter":
                        ApplyDiscount();
                        // ApplyDiscount leaves the overlay open when it refuses the input, so
                        // focus moves only once the overlay has closed.
                        if (_ov == Overlay.None) _pendingFocus = "pos-scan";
                        break;
                    case "Escape": _payError = null; _ov = Overlay.None; _pendingFocus = "pos-scan"; break;
                }
                break;

            case Overlay.Held:
                switch (key)
                {
                    case "ArrowDown": _heldIdx = Math.Min(_heldRows.Count - 1, _heldIdx + 1); break;
                    case "ArrowUp": _heldIdx = Math.Max(0, _heldIdx - 1); break;
                    case "Delete":      // discard the highlighted hold
                        if (_heldRows.Count > 0)
                        {
                            var h = _heldRows[_heldIdx];
                            if (h.LocalId != null) Queue.RemoveHeld(h.LocalId);     // held on THIS device - never reached the server
                            else await Api.DeleteHeldAsync(h.Id);
                            _heldRows.RemoveAt(_heldIdx);
                            // This keeps the highlight in range after a removal. With 3 rows and
                            // the last one highlighted (index 2), deleting leaves 2 rows and index
                            // 1.
                            _heldIdx = Math.Clamp(_heldIdx, 0, Math.Max(0, _heldRows.Count - 1));
                            if (_heldRows.Count == 0) { _ov = Overlay.None; _pendingFocus = "pos-scan"; }
                        }
                        break;
                    case "Enter":       // resume the highlighted bill into the cart
                        if (_heldRows.Count > 0)
                        {
                            var row = _heldRows[_heldIdx];
                            if (row.LocalId != null)        // held while offline: back into the cart, off this device
                            {
                                var lh = Queue.Held.FirstOrDefault(h => h.Id == row.LocalId);
                                // If no hold on this device has that id, nothing happens and the
                                // list stays open.
                                if (lh == null) break;
                                _cart.LoadJson(lh.CartJson, _walkIn);
                                Queue.RemoveHeld(lh.Id);    // resumed off the device: it must not come back
                                _sel = 0;
                                SetStatus("Resumed the bill held on this device", false);
                                _ov = Overlay.None; _pendingFocus = "pos-scan";
                            }
                            else
                            {
                                var full = await Api.GetHeldAsync(row.Id);
                                if (full.Success && full.Data?.CartJson is { } aJson)
                                {
                                    _cart.LoadJson(aJson, _walkIn);
                                    // Only a server hold carries its id onto the cart. A hold
                                    // resumed from the device leaves HeldBillId unset.
                                    _cart.HeldBillId = full.Data.Id;
                                    _sel = 0;
                                    SetStatus($"Resumed held bill #{full.Data.Id}", false);
                                    _ov = Overlay.None; _pendingFocus = "pos-scan";
                                }
                                else SetStatus(full.Message, true);
                            }
                        }
                        break;
                    case "Escape": _ov = Overlay.None; _pendingFocus = "pos-scan"; break;
                }
                break;

            case Overlay.Recent:
                await RecentKeyAsync(key, shift);
                break;

            case Overlay.Return:
                await ReturnKeyAsync(key);
                break;

            case Overlay.Void:
                await VoidKeyAsync(key);
                break;

            case Overlay.ReturnDone:
                // The note shows whatever the printer reports, success or failure.
                if (key == "F9" && _retDone is not null) _doneNote = (await Printer.PrintReturnAsync(_retDone)).Message;
                else if (key is "Enter" or "Escape") { _ov = Overlay.None; _retDone = null; _pendingFocus = "pos-scan"; }
                break;

            case Overlay.Settings:
                switch (key)
                {
                    case "Enter": SaveSettings(); break;
                    case "F9": await TestPrintAsync(); break;      // test receipt with the fields as they are on screen
                    case "Escape": _ov = Overlay.None; _pendingFocus = "pos-scan"; break;
                }
                break;
        }
    }

    // arms the confirm dialog: Enter runs the action, Esc drops it
    private void Ask(string text, Func<Task> action)
    {
        // The Confirm case of the key router reads these two fields.
        _confirmText = text; _confirmAction = action; _ov = Overlay.Confirm;
    }

    // load the saved printer settings into the dialog's fields
    private void OpenSettings()
    {
        // The installed printers are listed afresh each time the dialog opens.
        _printers = Printer.InstalledPrinters();
        _setPrinter = Settings.PrinterName;
        _setPaper = Settings.PaperWidthMm;
        _setAuto = Settings.AutoPrint;
        _setDrawer = Settings.OpenDrawerOnCash;
        _setPdf = Settings.PdfFallback;
        _setFooter = Settings.Footer;
        // This clears the note left by an earlier test print.
        _setNote = null;
        _ov = Overlay.Settings;
    }

    // copy the edited fields into Settings (used by Enter and by the test print, which must reflect what is on screen)
    private void ApplySettingsFields()
    {
        Settings.PrinterName = _setPrinter;
        Settings.PaperWidthMm = _setPaper;
        Settings.AutoPrint = _setAuto;        Settings.OpenDrawerOnCash = _setDrawer;
        Settings.PdfFallback = _setPdf;       Settings.Footer = _setFooter;
    }

    private void SaveSettings()
    {
        ApplySettingsFields();
        _ov = Overlay.None; _pendingFocus = "pos-scan";
        SetStatus(Settings.PrinterConfigured
            ? $"Printer saved: {Settings.PrinterName} ({Settings.PaperWidthMm} mm)"
            : "Saved - no receipt printer chosen (A4 PDF will be used)", false);
    }

    private async Task TestPrintAsync()
    {
        // The edited fields are written into Settings before the test, so they stay applied even
        // if the dialog is then closed with Escape.
        ApplySettingsFields();
        var o = await Printer.TestPageAsync();
        _setNote = o.Ok ? "Test receipt sent." : o.Message;
    }

    // -------------------------------------------------------------------------------------------- OPEN SESSION VIEW
    private async Task HandleOpenSessionKeyAsync(string key, string value)
    {
        switch (key)
        {
            case "ArrowDown": _counterIdx = Math.Min(Math.Max(0, _counters.Count - 1), _counterIdx + 1); break;
            case "ArrowUp": _counterIdx = Math.Max(0, _counterIdx - 1); break;
            case "Enter":
                if (_counters.Count == 0) { _viewError = "No counter is available."; break; }
                // An empty opening-cash box counts as 0. A negative figure is refused.
                if (!decimal.TryParse(string.IsNullOrWhiteSpace(_openCash) ? "0" : _openCash.Trim(),
                        NumberStyles.Number, CultureInfo.InvariantCulture, out var cash) || cash < 0m)
                { _viewError = "Opening cash must be a number, 0 or more."; break; }
                _busy = true; StateHasChanged();
                try
                {
                    var r = await Api.OpenSessionAsync(new OpenPosSessionRequest
                    {
                        CounterId = _counters[_counterIdx].Id, OpeningCash = cash
                    });
                    // Breaking out of the try still runs the finally, so _busy is cleared on a
                    // refusal.
                    if (!r.Success || r.Data == null) { _viewError = r.Message; break; }
                    _session = r.Data;
                    _viewError = null;
                    // The open session is cached on the device. Closing the shift clears it with
                    // null.
                    Queue.CacheSession(_session);
                    await EnterBillingAsync();
                    SetStatus("Counter " + _session.CounterCode + " open. Scan the first item.", false);
                }
                finally { _busy = false; }
                break;
            case "Escape": Nav.NavigateTo("/home"); break;
            case "F5": OpenSettings(); break;
        }
    }

    // -------------------------------------------------------------------------------------------- CLOSE SESSION VIEW
    private async Task StartCloseAsync()
    {
        // A shift cannot end while the cart holds a bill.
        if (!_cart.IsEmpty) { SetStatus("Finish, hold or clear the current bill before ending the shift", true); return; }
        // offline bills are sent first so the shift's figures include them
        if (Queue.WaitingCount > 0) await TrySyncAsync();
        // Bills still waiting after the sync pass, whether still offline or refused, block the
        // close.
        if (Queue.WaitingCount > 0)
        {
            SetStatus($"{Queue.WaitingCount} offline bill(s) are not on the server yet. " +
                      "Get online (or discard rejected ones in F7) before ending the shift.", true);
            return;
        }
        // The summary is fetched before the cash is counted. F9 on the close view prints it as not
        // yet closed.
        var r = await Api.GetSessionSummaryAsync(_session!.Id);
        if (!r.Success || r.Data == null) { SetStatus(r.Message, true); return; }
        _sum = r.Data;
        _counted = "";
        _viewError = null;
        _view = View.CloseSession;
        _pendingFocus = "pos-count";
    }

    private async Task HandleCloseKeyAsync(string key, string value)
    {
        switch (key)
        {
            case "Enter":
                // Unlike the opening cash, an empty counted-cash box is not read as 0. It is
                // refused.
                if (!decimal.TryParse(_counted.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var counted) || counted < 0m)
                { _viewError = "Count the cash in the drawer and type the total."; break; }
                _busy = true; StateHasChanged();
                try
                {
                    var r = await Api.CloseSessionAsync(_session!.Id, new ClosePosSessionRequest { CountedCash = counted });
                    if (!r.Success || r.Data == null) { _viewError = r.Message; break; }
                    _z = r.Data;
                    _zNote = null;
                    _session = null;                // this counter is now closed
                    Queue.CacheSession(null);
                    _view = View.ZReport;
                    // the Z report prints straight away when a receipt printer is set up
                    if (Settings.PrinterConfigured && ReceiptPrintService.ThermalSupported) await PrintZAsync(_z, true);
                }
                finally { _busy = false; }
                break;
            case "Escape": _view = View.Billing; _pendingFocus = "pos-scan"; break;
            case "F9": await PrintZAsync(_sum, false); break;
        }
    }

    /// <summary>
    /// This is null while the box is empty or cannot be parsed.
    /// </summary>
    private decimal? CountedValue =>
        decimal.TryParse(_counted.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : (decimal?)null;

    // ------------------------------------------------------------------------------------------------------ Z REPORT VIEW
    // F9 prints the Z report on the counter's receipt printer - no preview, straight out.
    private async Task HandleZKeyAsync(string key, bool shift)
    {
        switch (key)
        {
            case "F9": await PrintZAsync(_z, true); break;
            case "Enter": await ShowOpenSessionAsync(); break;       // the next shift: counter and opening cash
            case "Escape": Nav.NavigateTo("/home"); break;
        }
    }

    private async Task PrintZAsync(PosSessionSummaryDto? z, bool closed)
    {
        var o = await Printer.PrintShiftReportAsync(z!, closed);
        _zNote = o.Message;
        SetStatus(o.Message, !o.Ok);
    }

    // -------------------------------------------------------------------------------------------- OFFLINE SYNC
    // one pass over the device queue: tells the cashier how many bills went through and how many the server refused
    private async Task TrySyncAsync()
    {
        // With nothing pending, no network call is made.
        if (Queue.PendingCount == 0) return;
        var o = await Queue.SyncAsync();
        // The offline flag follows the result of this pass, not the earlier failure.
        _offline = o.StillOffline;
        if (o.Synced > 0) SetStatus($"{o.Synced} offline bill(s) sent to the server", false);
        if (o.Rejected > 0) SetStatus($"{o.Rejected} offline bill(s) were refused by the server - open Recent bills (F7)", true);
        await InvokeAsync(StateHasChanged);
    }

    // -------------------------------------------------------------------------------------------- RECENT BILLS
    private async Task RecentKeyAsync(string key, bool shift)
    {
        switch (key)
        {
            case "ArrowDown": _recentIdx = Math.Min(_recentRows.Count - 1, _recentIdx + 1); break;
            case "ArrowUp": _recentIdx = Math.Max(0, _recentIdx - 1); break;
            case "Escape": _ov = Overlay.None; _pendingFocus = "pos-scan"; break;
            case "Delete":      // discard an offline bill - has to confirm first, it was never sent anywhere
                // Only offline rows, those with a QueueId, can be discarded. Delete does nothing
                // on a server bill.
                if (_recentRows.Count > 0 && _recentRows[_recentIdx].QueueId is { } qid)
                {
                    var r = _recentRows[_recentIdx];
                    Ask(r.Status == "Rejected" ? "Discard the refused offline bill " + r.BillNo + "?"
                                               : "Discard the offline bill " + r.BillNo + "? It was NOT sent to the server.",
                        () => { Queue.Discard(qid); SetStatus("Offline bill discarded", false); return Task.CompletedTask; });
                }
                break;
            case "F8":          // hand a refused bill back and try again now
                // Only a refused offline bill can be retried. The current session id is passed,
                // and it is null when no shift is open.
                if (_recentRows.Count > 0 && _recentRows[_recentIdx] is var rr && rr.QueueId is { } rq && rr.Status == "Rejected")
                {
                    Queue.Retry(rq, _session?.Id); _ov = Overlay.None;
                    SetStatus("Retrying the offline bill…", false);
                    await TrySyncAsync();
                }
                break;
            case "F6":
            case "F5":
                if (_recentRows.Count == 0) break;
                var sel = _recentRows[_recentIdx];
                // An offline row has no server bill yet, so it can be neither returned nor voided.
                if (sel.QueueId != null) { SetStatus("Offline bills can only be returned after they sync", true); break; }
                if (sel.Status == "Voided") { SetStatus("This bill is already voided", true); break; }
                // F6 opens a return and F5 a void.
                if (key == "F6") await OpenReturnAsync(sel.BillId);
                else await OpenVoidAsync(sel.BillId);
                break;
            case "F9":
            case "Enter":
                if (_recentRows.Count == 0) break;
                var row = _recentRows[_recentIdx];
                if (row.QueueId != null)        // offline bill: re-print the copy stored on THIS device, never the cloud's id
                {
                    var q = Queue.Bills.FirstOrDefault(b => b.Id == row.QueueId);
                    if (q == null) break;
                    _lastBill = q.Provisional; _ov = Overlay.None; _pendingFocus = "pos-scan";
                    // Shift is not honoured for stored offline copies.
                    await PrintAsync(q.Provisional, false, false);     // reprints the stored copy
                    break;
                }
                var g = await Api.GetBillAsync(row.BillId);
                if (g.Success && g.Data != null) { _lastBill = g.Data; _ov = Overlay.None; _pendingFocus = "pos-scan"; await PrintAsync(g.Data, shift, false); }
                else SetStatus(g.Message, true);
                break;
        }
    }

    // ------------------------------------------------------------------------------------------------ RETURN DIALOG
    // load the bill for a return - the cashier enters what is actually coming back
    private async Task OpenReturnAsync(int billId)
    {
        var r = await Api.GetBillAsync(billId);
        if (!r.Success || r.Data == null) { SetStatus(r.Message, true); return; }
        if (r.Data.Status == "Voided" || r.Data.Status == "Returned")
        { SetStatus("Bill " + r.Data.BillNo + " is already " + r.Data.Status.ToLowerInvariant(), true); return; }
        _retBill = r.Data;
        // nothing is returned until the cashier enters a quantity
        _retQty.Clear();
        _retSel = 0; _retQtyText = ""; _retReason = ""; _retError = null;
        // A new key is made every time the dialog opens, so reopening it never reuses an earlier
        // one.
        _retKey = Guid.NewGuid().ToString("N");
        _retMode = r.Data.IsWalkIn ? "Cash" : "Cash";      // walk-in always refunds now; a dialled bill defaults to cash too
        _ov = Overlay.Return;
        _pendingFocus = "pos-retqty";
    }

    private async Task OpenVoidAsync(int billId)
    {
        var r = await Api.GetBillAsync(billId);
        if (!r.Success || r.Data == null) { SetStatus(r.Message, true); return; }
        if (r.Data.Status == "Voided" || r.Data.Status == "Returned")
        { SetStatus("Bill " + r.Data.BillNo + " is already " + r.Data.Status.ToLowerInvariant(), true); return; }
        _retBill = r.Data;
        _retReason = "";
        _retError = null;
        _retKey = Guid.NewGuid().ToString("N");
        _ov = Overlay.Void;
        _pendingFocus = "pos-void";
    }
}
