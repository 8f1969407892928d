/*
 * Handles three overlay actions of the point-of-sale screen: holding or recalling a bill,
 * receiving a payment against a customer's dues, and quick-adding a new catalogue item. Each
 * action calls the server through Api and reports back through SetStatus or _payError, and a
 * failure flagged transient is treated as being offline. Holding falls back to the device's local
 * queue when offline, and recall merges server bills with that queue into _heldRows for the Held
 * overlay. The due and new-item saves set _busy and re-render before the call, then clear _busy in
 * finally so it resets even if the call throws.
 */
using System.Globalization;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

public partial class PosScreen : ComponentBase, IAsyncDisposable
{
    /// <summary>On an empty bill, lists the held bills (server and this device)
    /// to resume; otherwise holds the current bill, on this device when offline.</summary>
    private async Task HoldOrRecallAsync()
    {
        if (_cart.IsEmpty)
        {
            var rows = new List<HeldRow>();
            var list = await Api.GetHeldAsync();
            // A transient failure skips the server rows but still lists this device's held bills;
            // any other failure stops here with its message.
            if (list.Success)
            {
                rows.AddRange((list.Data ?? new List<PosHeldBillDto>()).Select(h =>
                    new HeldRow(h.Id, null, h.Label, h.ItemCount, h.EstimatedTotal, h.CreatedOn.ToLocalTime())));
            }
            else if (!list.IsTransient)
            {
                SetStatus(list.Message, true);
                return;
            }
            // Local rows get 0 as the server id plus their queue id, while server rows carry a
            // null queue id, so a row's origin can be told apart on resume.
            rows.AddRange(Queue.Held.Select(h =>
                new HeldRow(0, h.Id, "(this device) " + h.Label, h.ItemCount, h.EstimatedTotal, h.CreatedOn)));
            _heldRows = rows;
            // Selection restarts at the first row each time the list is rebuilt.
            _heldIdx = 0;
            if (rows.Count == 0)
            {
                SetStatus("No held bills", false);
                return;
            }
            _ov = Overlay.Held;
            return;
        }

        var est = Est;
        var customer = _cart.Customer;
        // A named, non-walk-in customer labels the bill; otherwise the first line's product name
        // is used.
        var label = customer is not null && !customer.IsWalkIn ? customer.Name : _cart.Lines[0].Product.Name;
        var held = await Api.HoldAsync(new SaveHeldBillRequest
        {
            Label = label,
            CustomerId = _cart.Customer is null || _cart.Customer.IsWalkIn ? null : (int?)_cart.Customer.Id,
            CartJson = _cart.ToJson(),
            ItemCount = est.Items,
            EstimatedTotal = est.Grand,
        });
        // Only a transient failure keeps the bill on this device; a server refusal falls through
        // to the error below and leaves the cart untouched.
        if (!held.Success && held.IsTransient)
        {
            Queue.AddHeld(new LocalHeldBill
            {
                Label = label,
                CartJson = _cart.ToJson(),
                ItemCount = est.Items,
                EstimatedTotal = est.Grand,
            });
            NewBill();
            SetStatus("Offline - the bill is held on this device. F3 on an empty bill to resume.", true);
            return;
        }
        if (!held.Success)
        {
            SetStatus(held.Message, true);
            return;
        }
        // A bill that was resumed from a server hold has its old copy deleted only after the new
        // hold succeeds, so re-holding it leaves one copy, not two.
        if (_cart.HeldBillId is int previous)
            await Api.DeleteHeldAsync(previous);
        NewBill();
        SetStatus($"Bill held (#{held.Data.Id}). F3 on an empty bill to resume.", false);
    }

    /// <summary>Receives a payment against the customer's dues.</summary>
    private async Task ReceiveDueAsync()
    {
        var amount = TypedAmount(_dueAmount, 0m);
        // An amount of zero or less is refused before anything is sent.
        if (amount <= 0m)
        {
            _payError = "Type the amount received";
            return;
        }
        _busy = true;
        _payError = null;
        StateHasChanged();
        try
        {
            // _dueKey is not renewed in this method, so pressing Receive again after a dropped
            // connection resends the same request id.
            var result = await Api.CollectDueAsync(new PosDueRequest
            {
                ClientRequestId = _dueKey,
                CustomerId = _dues.CustomerId,
                Mode = _dueMode,
                Amount = amount,
                ReferenceNo = _dueRef,
                UpiCollectionId = _dueMode == "UPI" ? _dueBox?.Take() : null,
            });
            if (!result.Success || result.Data is null)
            {
                _payError = result.IsTransient ? "No connection. Press Receive again when you are online." : result.Message;
                return;
            }
            ShowSlip(result.Data);
            // Dues are reloaded without awaiting, so the slip shows at once.
            _ = LoadDuesAsync(_dues.CustomerId);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>Creates a new item on the server, adds it to the local catalogue
    /// and puts it on the bill.</summary>
    private async Task SaveNewItemAsync()
    {
        if (string.IsNullOrWhiteSpace(_niName))
        {
            _payError = "Type the item name";
            return;
        }
        // Invariant culture with NumberStyles.Number reads "1,250.50" as 1250.50.
        if (!decimal.TryParse(_niRate.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var rate) || rate <= 0m)
        {
            _payError = "Type the selling price";
            return;
        }
        decimal? mrp = null;
        if (!string.IsNullOrWhiteSpace(_niMrp))
        {
            if (!decimal.TryParse(_niMrp.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var typedMrp) || typedMrp <= 0m)
            {
                _payError = "MRP must be a number";
                return;
            }
            mrp = typedMrp;
        }
        // A tax choice of 0 or less parses here but is sent as no tax code.
        if (!int.TryParse(_niTax, out var taxCodeId))
        {
            _payError = "Choose the GST rate (or No GST)";
            return;
        }
        _busy = true;
        _payError = null;
        StateHasChanged();
        try
        {
            var result = await Api.QuickAddItemAsync(new PosQuickItemRequest
            {
                Name = _niName.Trim(),
                Rate = rate,
                Mrp = mrp,
                Barcode = _niBarcode.Trim(),
                TaxCodeId = taxCodeId > 0 ? taxCodeId : null,
            });
            if (!result.Success || result.Data is null)
            {
                _payError = result.IsTransient ? "No connection to the server. Try again when you are online." : result.Message;
                return;
            }
            await Catalog.AddAsync(result.Data);
            RefreshTileItems();
            _ov = Overlay.None;
            // A quantity typed before the item was created is applied, otherwise 1, then cleared,
            // and focus returns to the scan box.
            AddProduct(result.Data, _pendingQty ?? 1m, null);
            _pendingQty = null;
            _pendingFocus = "pos-scan";
        }
        finally
        {
            _busy = false;
        }
    }

    // ---------------------------------------------------------------------
    private enum Overlay { None, Payment, Customer, Discount, Held, Recent, Help, Settings, Confirm, Done, Return, Void, ReturnDone, Value, NewItem, NewCustomer, Due, Cash, Slip, Options }
    /// <summary>
    /// The screen's main stages, kept in a separate enum from Overlay.
    /// </summary>
    private enum View { Loading, OpenSession, Billing, CloseSession, ZReport }
}
