/*
 * Handles the keys for the POS return and void overlays. It builds a map from receipt line number
 * to the quantity being returned, plus a refund mode, then sends a return or void request to the
 * server. The selected row, the typed quantity text, the quantity map and the error text are
 * shared fields that each key updates. Both submit paths end in FinishReturnAsync, which either
 * shows an error or switches to the done overlay and may print. The small Press helpers let clicks
 * go through OnKey as if a key had been pressed.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

public partial class PosScreen : ComponentBase
{
    /// <summary>
    /// Quantity still open for return on a line. For example, a line with 5 sold and 2 already
    /// returned gives 3. Lines at zero or below drop out of the return list.
    /// </summary>
    private static decimal Returnable(PosReceiptLine l) => l.Quantity - l.ReturnedQuantity;

    private async Task ReturnKeyAsync(string key)
    {
        // The list is rebuilt on every key, so _retSel indexes this filtered list, not the bill's
        // full line list.
        var lines = _retBill!.Lines.Where(l => Returnable(l) > 0).ToList();
        switch (key)
        {
            // Moving the selection clears the typed quantity in both the field and the input
            // element, so the next row starts blank.
            case "ArrowDown": _retSel = Math.Min(lines.Count - 1, _retSel + 1); _retQtyText = ""; _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-retqty", ""); break;
            case "ArrowUp":   _retSel = Math.Max(0, _retSel - 1); _retQtyText = ""; _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-retqty", ""); break;

            case "Enter": {
                if (lines.Count == 0) break;
                // The clamp keeps a stale selection inside the current filtered list.
                var sel = lines[Math.Clamp(_retSel, 0, lines.Count - 1)];
                var max = Returnable(sel);
                decimal take = max;
                // Blank input takes the whole open quantity: a line with 3 open and nothing typed
                // stores 3.
                if (!string.IsNullOrWhiteSpace(_retQtyText))
                {
                    // Invariant culture makes parsing independent of the device's locale settings.
                    if (!decimal.TryParse(_retQtyText.Trim(), System.Globalization.NumberStyles.Number,
                                          System.Globalization.CultureInfo.InvariantCulture, out take))
                    { _retError = "Type a quantity, or press Enter for all of this line"; break; }
                }
                // The accepted range is 0 up to the open quantity. With 3 open, typing 4 sets the
                // error "At most 3 of this line can come back".
                if (take < 0 || take > Returnable(sel)) { _retError = $"At most {Returnable(sel):0.###} of this line can come back"; break; }

                _retError = null;
                // Zero removes the line from the map so it is not sent. Because the map is keyed
                // by LineNo, entering a line again overwrites it.
                if (take == 0) _retQty.Remove(sel.LineNo);
                else _retQty[sel.LineNo] = take;
                _retSel = Math.Min(lines.Count - 1, _retSel + 1);
                _retQtyText = "";
                _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-retqty", "");
                break;
            }

            case "Delete":
                if (lines.Count > 0) _retQty.Remove(lines[Math.Clamp(_retSel, 0, lines.Count - 1)].LineNo);
                break;

            case "F2": _retMode = "Cash"; break;
            case "F3": _retMode = "UPI"; break;
            case "F4": _retMode = "Card"; break;
            case "F5":
                // An Account refund is refused for walk-in bills, and the current mode is left
                // unchanged.
                if (_retBill!.IsWalkIn) _retError = "Walk-in customers cannot keep a credit - refund in Cash, UPI or Card";
                else { _retMode = "Account"; _retError = null; }
                break;
            case "F6":
                // Every open line is set to its full quantity, overwriting earlier entries.
                foreach (var l in lines) _retQty[l.LineNo] = Returnable(l);
                break;

            case "Escape":
                _ov = Overlay.Recent;   // back to the list
                break;

            case "F10": {
                if (_retQty.Count == 0) { _retError = "Pick at least one item: type the quantity and Enter, or F6 for everything"; break; }
                // StateHasChanged runs before the await so the busy state renders. The finally
                // block clears it even if the call throws.
                _busy = true; StateHasChanged();
                try
                {
                    // Sends _retKey as ClientRequestId, the mode, the trimmed reason or null, and
                    // one line per map entry.
                    var r = await Api.ReturnBillAsync(_retBill!.PosBillId, new CreatePosReturnRequest
                    {
                        ClientRequestId = _retKey,
                        RefundMode = _retMode,
                        Reason = string.IsNullOrWhiteSpace(_retReason) ? null : _retReason.Trim(),
                        Lines = _retQty.Select(kv => new PosReturnLineRequest { LineNo = kv.Key, Quantity = kv.Value }).ToList()
                    });
                    await FinishReturnAsync(r);
                }
                finally { _busy = false; }
                break;
            }
        }
    }

    private async Task VoidKeyAsync(string key)
    {
        if (key == "Escape") { _ov = Overlay.Recent; return; }
        if (key != "Enter") return;

        // Unlike a return, a void cannot go ahead without a reason.
        if (string.IsNullOrWhiteSpace(_retReason)) { _retError = "Type the reason for voiding this bill"; return; }
        _busy = true; StateHasChanged();
        try
        {
            var r = await Api.VoidBillAsync(_retBill!.PosBillId, new VoidPosBillRequest { ClientRequestId = _retKey, Reason = _retReason.Trim() });
            await FinishReturnAsync(r);
        }
        finally { _busy = false; }
    }

    private async Task FinishReturnAsync(ApiResult<PosReturnResponse> r)
    {
        // Transient failures get a fixed offline message. Other failures show the server's
        // message.
        if (!r.Success || r.Data is null)
        {
            _retError = r.IsTransient ? "No connection to the server. Returns and voids need it - try again when you are online." : r.Message;
            return;
        }
        _retDone = r.Data;
        // The last bill and note are cleared before the done overlay opens. With AutoPrint on, the
        // printer's result message becomes the note.
        _lastBill = null;
        _doneNote = null;
        _ov = Overlay.ReturnDone;
        if (Settings.AutoPrint) _doneNote = (await Printer.PrintReturnAsync(r.Data)).Message;
    }

    // ---------- Keys ----------
    private Task Press(string key) => OnKey(key, false, false, false, "");
    /// <summary>
    /// Ctrl and Shift variants differ only in the modifier flags passed to OnKey.
    /// </summary>
    private Task PressCtrl(string key) => OnKey(key, true, false, false, "");
    private Task PressShift(string key) => OnKey(key, false, false, true, "");

    // A click on a list row highlights it, then acts as Enter does in that list.
    private Task ResumeHeldAsync() => Press("Enter");
    private Task ReprintFromListAsync() => Press("Enter");
    private Task TakeQty() => Press("Enter");
    private Task TakeChosen() => Press("Enter");

    /// <summary>Sends the finished bill as text to the number typed (or the customer's).</summary>
    private Task SendWhatsAppAsync() => _done is null ? Task.CompletedTask
        : OpenWhatsAppAsync(string.IsNullOrWhiteSpace(_waPhone) ? null : _waPhone.Trim(), PosShare.Text(_done));
}
