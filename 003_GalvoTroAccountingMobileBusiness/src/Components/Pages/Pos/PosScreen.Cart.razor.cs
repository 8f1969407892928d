/*
 * Runs the cart, overlays and bill-side actions of the point-of-sale screen by changing the
 * component's private state (the cart, the open overlay `_ov`, the element id in `_pendingFocus`,
 * `_payError` and the status line), which the page then renders. Overlays follow one pattern: an
 * Open method resets that overlay's fields, sets `_ov` and a focus id, and an Apply or Save method
 * parses the typed text with the invariant culture. On bad input it sets `_payError` and keeps the
 * overlay open; on success it sets `_ov` back to `Overlay.None`. Server calls go through `Api`,
 * and a transient failure is told apart from a server message so the cashier knows when the
 * connection is the problem.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

public partial class PosScreen
{
    // -- sale ------------------------------------------------------------

    private void AddProduct(PosProductDto p, decimal qty, PosSaleOption? option = null)
    {
        // The chosen sale option's rate wins over the product rate. A null, zero or negative price
        // returns before the cart is touched, so for example option null and `p.Rate` 0 adds
        // nothing.
        var price = option?.Rate ?? p.Rate;
        if (price is null or <= 0)
        {
            // No sale or mrp price. Never bill at zero, tell them to set it.
            SetStatus($"{p.Name} has no selling price - set it in Products", error: true);
            return;
        }

        var line = _cart.Add(p, qty, option);
        _lastAdded = line;
        // The returned line is looked up in the current list so the selection highlights it
        // wherever the cart placed it.
        _sel = _cart.Lines.ToList().IndexOf(line);
        // The note is added only when the line is short of stock. Its wording depends on
        // `AllowNegativeStock`, and any note turns the status into an error.
        var note = ShortOfStock(line)
            ? $"  (only {p.StockQty:0.###} in stock{(_session?.AllowNegativeStock == true ? "" : " - the bill will be refused")})"
            : "";
        SetStatus($"{line.Name} x {qty:0.###}{note}", error: note.Length > 0);
        _ = ScrollSelAsync();
    }

    /// <summary>
    /// Untracked products and a null stock count are never short. With `StockQty` 2 and
    /// `StockUnits` 3 the line is short.
    /// </summary>
    private static bool ShortOfStock(PosCartLine l) =>
        l.Product.StockTracked && l.Product.StockQty is { } q && q < l.StockUnits;

    /// <summary>Touch tap / Enter on a picked row: "3*dove" adds straight from that menu.</summary>
    private void ClickProduct(PosProductDto p)
    {
        // Group 1 of `QtyPrefix` holds the typed quantity, so "3*dove" gives 3. An unparsable,
        // zero or negative value falls back to the F-key preset or 1.
        var m = QtyPrefix.Match(_query.Trim());
        var qty = m.Success && decimal.TryParse(m.Groups[1].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var n) && n > 0
            ? n
            : _pendingQty ?? 1;   // F-key preset if there is one, else 1

        PickProduct(p, qty);
        // `PickProduct` may have opened an overlay; focus goes back to the scan box only when none
        // is open.
        if (_ov == Overlay.None)
        {
            _pendingFocus = "pos-scan";
        }
    }

    /// <summary>
    /// `Math.Max` keeps the upper bound at 0 for an empty cart, because `Math.Clamp` throws when
    /// the maximum is below the minimum.
    /// </summary>
    private void ClampSelection() => _sel = Math.Clamp(_sel, 0, Math.Max(0, _cart.Lines.Count - 1));

    private void Step(PosCartLine line, int by)
    {
        // The cart decides what a quantity of zero or less means; the selection is clamped again
        // in case the line count changed.
        _cart.SetQty(line, line.Qty + by);
        ClampSelection();
    }

    private void RemoveLine(PosCartLine line)
    {
        _cart.Remove(line);
        // Removing the last row moves the selection to the new last row.
        ClampSelection();
        SetStatus("Removed " + line.Name, error: false);
    }

    // -- simple overlays -------------------------------------------------

    private void OpenValue(int index, bool rate)
    {
        _sel = index;
        _valueLine = _cart.Lines[index];
        _valueIsRate = rate;
        _payError = null;
        // One overlay edits either the rate or the quantity, prefilled without trailing zeros
        // (2.500 shows as "2.5").
        _valueText = (rate ? _valueLine.Rate : _valueLine.Qty)
            .ToString("0.###", CultureInfo.InvariantCulture);
        _ov = Overlay.Value;
        _pendingFocus = "pos-value";
    }

    private void ApplyValue()
    {
        if (_valueLine is null)
        {
            _ov = Overlay.None;
            return;
        }
        // Unparsable or negative input keeps the overlay open. Zero is accepted and passed to the
        // cart.
        if (!decimal.TryParse(_valueText.Trim(), NumberStyles.Number,
                CultureInfo.InvariantCulture, out var v) || v < 0)
        {
            _payError = "Type a number";
            return;
        }

        if (_valueIsRate)
        {
            // `SetRate` returns an error text or null.
            _payError = _cart.SetRate(_valueLine, v);
            if (_payError is not null)
            {
                return; // Price below purchase: explain, don't close.
            }
        }
        else
        {
            _cart.SetQty(_valueLine, v);
        }
        // Setting a quantity can change the line count, so the selection is re-clamped.
        ClampSelection();

        _payError = null;
        _ov = Overlay.None;
        _pendingFocus = "pos-scan";
    }

    // -- bill actions ----------------------------------------------------

    /// <summary>Bill tile / ENTER on a non-matching query: create a new item, then ask the price.</summary>
    private async Task OpenNewItemAsync(string typed)
    {
        if (_session?.AllowQuickAdd != true)
        {
            SetStatus("This counter does not allow adding items", error: true);
            return;
        }

        // Tax options are fetched only for a bill type that charges tax, and only once; later
        // calls reuse `_taxOptions`.
        var charges = PosBillTypes.ChargesTax(_session.BillType);
        if (charges && _taxOptions.Count == 0)
        {
            var tax = await Api.GetTaxOptionsAsync();
            if (!tax.Success)
            {
                // A transient failure means offline, so the new item is refused with a hint
                // instead of the server message.
                SetStatus(tax.IsTransient
                    ? "A new item needs the connection. Bill it after you are back online."
                    : tax.Message, error: true);
                return;
            }
            _taxOptions = tax.Data ?? [];
        }

        // A number is a fresh barcode (gun scan) - 6+ digits so quantities don't trigger it.
        var anyDigits = typed.Length >= 6 && typed.All(char.IsDigit);
        // "8901234567890" becomes the barcode with an empty name; "dove" becomes the name; "12345"
        // (five digits) is also taken as a name.
        _niBarcode = anyDigits ? typed : "";
        _niName = anyDigits ? "" : typed;
        _niRate = _niMrp = "";
        _payError = null;
        _niTax = charges ? "" : "0"; // A taxed bill type makes the cashier pick a rate.
        ClearInput();
        _ov = Overlay.NewItem;
        // Focus goes to the name when a barcode was scanned or nothing was typed, otherwise
        // straight to the rate.
        _pendingFocus = anyDigits || typed.Length == 0 ? "pos-ni-name" : "pos-ni-rate";
    }

    /// <summary>New customer from the lookup: digits go to the phone, anything else to the name.</summary>
    private void OpenNewCustomer()
    {
        if (_session?.AllowQuickAdd != true)
        {
            SetStatus("This counter does not allow adding customers", error: true);
            return;
        }

        var typed = _custQuery.Trim();
        // Digits with spaces such as "98765 43210" count as a phone. An empty query fills neither
        // field and focuses the phone.
        var isPhone = typed.Length > 0 && typed.All(c => char.IsDigit(c) || c == ' ');
        _ncPhone = isPhone ? typed : "";
        _ncName = isPhone ? "" : typed;
        _payError = null;
        _ov = Overlay.NewCustomer;
        _pendingFocus = isPhone ? "pos-nc-name" : "pos-nc-phone";
    }

    private async Task SaveNewCustomerAsync()
    {
        // Busy is set and rendered before the await so the overlay shows it; `finally` clears it
        // on every path.
        _busy = true; _payError = null;
        StateHasChanged();

        try
        {
            var result = await Api.QuickAddCustomerAsync(new PosQuickCustomerRequest
            {
                Name = _ncName.Trim(),
                Phone = _ncPhone.Trim(),
            });

            if (!result.Success || result.Data is null)
            {
                _payError = result.IsTransient ? "No connection to the server. A new customer needs it." : result.Message;
                return;
            }

            // Choosing the new customer also closes the overlay and attaches them to the cart.
            ChooseCustomer(result.Data);
        }
        finally { _busy = false; }
    }

    // -- customer + discount --------------------------------------------

    private void OpenCustomer()
    {
        _custQuery = "";
        _custResults = [];
        _custIdx = 0;
        _ov = Overlay.Customer;
        _pendingFocus = "pos-cust";
    }

    private async Task OnCustInputAsync(ChangeEventArgs e)
    {
        _custQuery = e.Value?.ToString() ?? "";
        // Each keystroke cancels the previous search so only the latest query can fill the
        // results.
        _custCts?.Cancel();
        _custCts = new CancellationTokenSource();
        var ct = _custCts.Token;

        // The earlier token is already cancelled here, so a pending search for a longer query is
        // dropped too.
        if (_custQuery.Trim().Length < 3)
        {
            // Too short to search; a walk-in sale is always there to tap.
            _custResults = [];
            return;
        }
        try
        {
            // The 250 ms wait debounces typing; a new keystroke cancels it and ends in the caught
            // `TaskCanceledException`.
            await Task.Delay(250, ct);
            var result = await Api.LookupCustomersAsync(_custQuery.Trim(), ct);
            // A search cancelled after the lookup returned must not overwrite newer results.
            if (!ct.IsCancellationRequested)
            {
                _custResults = result.Success && result.Data is not null ? result.Data : [];
                _custIdx = 0;
            }
        }
        catch (TaskCanceledException) { }
    }

    private void ChooseCustomer(PosCustomerDto customer)
    {
        _cart.Customer = customer;
        _ov = Overlay.None;
        _pendingFocus = "pos-scan";
        // Dues are cleared so the previous customer's balance is not shown while the new one
        // loads.
        _dues = null;
        SetStatus("Customer: " + (customer?.Name ?? "Walk-in customer"), error: false);

        // A known customer: the tile row shows what they owe and can take a payment.
        if (customer is not null && !customer.IsWalkIn)
        {
            // Fire-and-forget; `LoadDuesAsync` discards its result if the customer changed
            // meanwhile.
            _ = LoadDuesAsync(customer.Id);
        }
    }

    private async Task LoadTilesAsync()
    {
        _tiles = await Catalog.LoadTilesAsync();
        RefreshTileItems();
        // The re-render goes through `InvokeAsync` so it runs on the component's dispatcher after
        // the await.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Shows at most 40 tiles for the current category.
    /// </summary>
    private void RefreshTileItems() => _tileItems = Catalog.Tiles(_tiles, _categoryId, 40);

    /// <summary>Shows the tiles of one category (null for all).</summary>
    private void PickCategory(int? categoryId)
    {
        _categoryId = categoryId;
        RefreshTileItems();
        _pendingFocus = "pos-scan";
    }

    /// <summary>Pins or unpins a product as a favourite tile, then reloads the tiles.</summary>
    private async Task TogglePinAsync(int productId)
    {
        // With tiles not yet loaded the product counts as unpinned, so the call pins it.
        var wasPinned = _tiles?.FavouriteIds.Contains(productId) == true;
        var result = await Api.SetFavouriteAsync(productId, !wasPinned);
        if (!result.Success)
        {
            SetStatus(result.IsTransient ? "Pinning needs the connection." : result.Message, error: true);
            return;
        }
        await LoadTilesAsync();
    }

    private async Task LoadDuesAsync(int customerId)
    {
        var result = await Api.GetDuesAsync(customerId);
        if (_cart.Customer?.Id != customerId)
        {
            return; // Changed again while fetching.
        }
        // A failed fetch leaves no dues shown rather than stale ones.
        _dues = result.Success ? result.Data : null;
        await InvokeAsync(StateHasChanged);
    }

    private void OpenDue()
    {
        // Opens only for a customer with a positive outstanding balance.
        if (_dues is not { Outstanding: > 0 })
        {
            return;
        }
        // Cash first (enter). The amount defaults to the whole balance but takes a part payment.
        _dueMode = "Cash";
        // Formatted without trailing zeros, e.g. 1250.50 shows as "1250.5".
        _dueAmount = _dues.Outstanding.ToString("0.##", CultureInfo.InvariantCulture);
        _dueRef = "";
        // A fresh key is made each time the overlay opens.
        _dueKey = Guid.NewGuid().ToString("N");
        _payError = null;
        _ov = Overlay.Due;
        _pendingFocus = "pos-due";
    }

    /// <summary>Other income or expense. Cash in the till or a transfer from a bank - both go through your books.</summary>
    private async Task OpenCashAsync()
    {
        var result = await Api.GetCashOptionsAsync();
        if (!result.Success || result.Data is null)
        {
            SetStatus(result.IsTransient ? "Cash in / out needs the connection." : result.Message, error: true);
            return;
        }

        _cashOptions = result.Data;
        // The overlay starts on money going out, as an expense.
        SetCash(isIn: false);
        _cashAmount = _cashNote = "";
        _cashKey = Guid.NewGuid().ToString("N");
        _payError = null;
        _ov = Overlay.Cash;
        _pendingFocus = "pos-cash";
    }

    private void SetCash(bool isIn)
    {
        _cashIn = isIn;
        _cashKind = isIn ? "Income" : "Expense";
        // The head is cleared so one chosen for the other direction is not carried over.
        _cashHead = "";
    }

    private async Task SaveCashAsync()
    {
        // Unparsable, zero or negative text falls back to 0, which is refused below.
        var amount = TypedAmount(_cashAmount, 0);
        if (amount <= 0)
        {
            _payError = "Type the amount";
            return;
        }

        // A bank entry needs no head - the other kinds do.
        var head = int.TryParse(_cashHead, out var h) ? h : (int?)null;
        if (_cashKind != "Bank" && head is null)
        {
            _payError = _cashIn ? "Choose what it was received for" : "Choose what it was spent on";
            return;
        }

        _busy = true; _payError = null;
        StateHasChanged();

        try
        {
            // `_cashKey` is made only in `OpenCashAsync`, so pressing Save again after a failure
            // sends the same request id.
            var result = await Api.RecordCashAsync(new PosCashRequest
            {
                ClientRequestId = _cashKey,
                Direction = _cashIn ? "In" : "Out",
                Kind = _cashKind,
                HeadId = head,
                Amount = amount,
                Note = _cashNote,
            });

            if (!result.Success || result.Data is null)
            {
                _payError = result.IsTransient ? "No connection. Press Save again when you are online." : result.Message;
                return;
            }

            // On success the overlay switches to the slip for printing or sharing.
            ShowSlip(result.Data);
        }
        finally { _busy = false; }
    }

    /// <summary>The slip print/share works from - a receipt for a customer payment, a voucher otherwise.</summary>
    private void ShowSlip(PosShiftEntryDto entry)
    {
        _slip = entry;
        _doneNote = null;
        _ov = Overlay.Slip;
        // The slip has no input, so no element gets focus.
        _pendingFocus = null;

        if (Settings.AutoPrint)
        {
            // Fire-and-forget; printing runs only when a printer is set up and thermal printing is
            // supported.
            _ = AutoPrintSlipAsync();
        }
    }

    /// <summary>Prints the slip if a printer is set up and thermal printing is supported.</summary>
    private async Task AutoPrintSlipAsync()
    {
        if (Settings.PrinterConfigured && ReceiptPrintService.ThermalSupported)
        {
            await PrintSlipAsync();
        }
    }

    private async Task PrintSlipAsync()
    {
        if (_slip is null)
        {
            return;
        }
        // The printer's message is shown on the slip, whether it succeeded or failed.
        _doneNote = (await Printer.PrintEntryAsync(_slip)).Message;
        await InvokeAsync(StateHasChanged);
    }

    private static string SlipTitle(PosShiftEntryDto e)
        => e.EntryType switch { "Due" => "Payment received", "CashIn" => "Cash in", _ => "Cash out" };

    /// <summary>Opens WhatsApp with the slip typed in - the cashier still presses send once.</summary>
    private async Task OpenWhatsAppAsync(string? phone, string text)
    {
        try
        {
            await Launcher.Default.OpenAsync(PosShare.WhatsAppUrl(phone, text));
        }
        catch (Exception ex)
        {
            // A failure to launch is shown in the status line instead of escaping the handler.
            SetStatus("Could not open WhatsApp: " + ex.Message, error: true);
        }
    }

    /// <summary>The slip shared on WhatsApp as text, straight to the customer's number.</summary>
    private Task ShareSlipAsync()
    {
        if (_slip is null)
        {
            return Task.CompletedTask;
        }
        var e = _slip;
        // With Amount 500 and BalanceAfter 200 the message ends "Still due: Rs 200.00"; a null
        // balance leaves that line out.
        var text = $"*{e.CompanyName}*\n" +
                   $"Received Rs {e.Amount:0.00} from {e.CustomerName} on {e.CreatedOn:dd-MM-yyyy} ({e.Mode})." +
                   (e.BalanceAfter is { } b ? $"\nStill due: Rs {b:0.00}" : "") + "\nThank you!";
        return OpenWhatsAppAsync(e.CustomerPhone, text);
    }

    /// <summary>Sends a recent saved bill to the customer: loads it (queued or synced) then opens WhatsApp.</summary>
    private async Task ShareRecentAsync()
    {
        if (_recentRows.Count == 0)
        {
            return;
        }

        var row = _recentRows[_recentIdx];
        // A queued row uses the provisional bill kept on the device; a synced row has no queue id
        // and is fetched by its bill id.
        var bill = row.QueueId is null ? null : Queue.Bills.FirstOrDefault(b => b.Id == row.QueueId)?.Provisional;
        if (bill is null)
        {
            var loaded = await Api.GetBillAsync(row.BillId);
            if (!loaded.Success || loaded.Data is null)
            {
                SetStatus(loaded.Message, error: true);
                return;
            }
            bill = loaded.Data;
        }

        // A walk-in bill opens WhatsApp with no number, so the cashier picks the chat.
        await OpenWhatsAppAsync(bill.IsWalkIn ? null : bill.CustomerPhone, PosShare.Text(bill));
    }

    private static decimal TypedAmount(string text, decimal fallback) =>
        decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) && v > 0 ? decimal.Round(v, 2) : fallback;

    private Task UpiUtrAsync(string utr)
    {
        _refText = utr;
        // The reference is stored and also written into the input through the `dpPos` script,
        // keeping field and screen in step.
        return JS.InvokeVoidAsync("dpPos.setValue", "pos-ref", utr).AsTask();
    }

    /// <summary>UPI payment confirmed: add it as a leg and complete the bill once nothing is due.</summary>
    private async Task UpiVerifiedAsync()
    {
        // The verification may arrive after the cashier left the payment overlay, switched mode or
        // started completing.
        if (_ov != Overlay.Payment || _payMode != "UPI" || _busy)
        {
            return; // Stepped away meanwhile.
        }
        AddLeg();
        if (Due <= 0)
        {
            // Once nothing is due the bill completes without another key press.
            await CompleteAsync();
        }
        StateHasChanged();
    }

    /// <summary>Cancel any UPI intent that went out for these legs - they left the payment.</summary>
    private async Task DropLegsAsync(IReadOnlyList<PosPaymentRequest> gone)
    {
        foreach (var g in gone)
        {
            // Only legs with a UPI collection are cancelled; each result is discarded.
            if (g.UpiCollectionId is { } id)
            {
                _ = await Upi.CancelAsync(id);
            }
        }
    }

    /// <summary>Status phrase shown at the top of the screen (tap it for recent bills).</summary>
    private void SetStatus(string text, bool error = false)
    {
        _status = text;
        _statusErr = error;
    }

    /// <summary>NEW: a fresh bill for the next customer.</summary>
    private void NewBillAsk()
    {
        // An empty cart clears straight away; a non-empty one asks first.
        if (_cart.IsEmpty)
        {
            NewBill();
            SetStatus("New bill");
            return;
        }
        Ask("Clear this bill?", () =>
        {
            NewBill();
            SetStatus("New bill");
            return Task.CompletedTask;
        });
    }

    private void OpenDiscount()
    {
        if (_cart.IsEmpty)
        {
            SetStatus("Add an item first", error: true);
            return;
        }
        _discText = "";
        // Starts as a bill-wide discount; the overlay can switch it to the selected line.
        _discLine = false;
        _ov = Overlay.Discount;
        _pendingFocus = "pos-disc";
    }

    private void ApplyDiscount()
    {
        var s = _discText.Trim();
        decimal pct = 0, amt = 0;
        if (s.Length > 0)
        {
            // "10%" sets a percentage of 10, "50" an amount of 50, and empty text sets both to
            // zero, which removes the discount. At most one of the two is non-zero.
            if (s.EndsWith('%'))
            {
                if (!decimal.TryParse(s[..^1], NumberStyles.Number, CultureInfo.InvariantCulture, out pct)
                    || pct is < 0 or > 100)
                {
                    _payError = "Enter a percentage between 0 and 100";
                    return;
                }
            }
            else if (!decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out amt) || amt < 0)
            {
                _payError = "Enter an amount like 50 or a percentage like 10%";
                return;
            }
        }
        _payError = null;
        if (_discLine)
        {
            // The discount goes to the selected line, with the index clamped into the list.
            var target = _cart.Lines[Math.Clamp(_sel, 0, _cart.Lines.Count - 1)];
            target.DiscPct = pct;
            target.DiscAmt = amt;
            // A zero percentage plus zero amount means the discount was removed.
            SetStatus(pct + amt == 0
                ? "Discount removed from " + target.Product.Name
                : "Discount on " + target.Product.Name + ": " + (pct > 0 ? pct.ToString("0.##") + "%" : M(amt)));
        }
        else
        {
            _cart.BillDiscPct = pct;
            _cart.BillDiscAmt = amt;
            SetStatus(pct + amt == 0
                ? "Bill discount removed"
                : "Bill discount: " + (pct > 0 ? pct.ToString("0.##") + "%" : M(amt)));
        }
        _ov = Overlay.None;
    }

    private async Task OpenRecentAsync()
    {
        // This shift's bills, the ones queued on this device on top until the server has taken them.
        var rows = new List<RecentRow>();
        // Queued bills come first, newest first, marked "Rejected" or "Offline" and carrying their
        // queue id and any error.
        rows.AddRange(Queue.Bills
            .OrderByDescending(b => b.CreatedOn)
            .Select(b => new RecentRow(0, b.Id, b.TempNo, b.Provisional.CustomerName,
                b.Provisional.GrandTotal, b.Status == "Rejected" ? "Rejected" : "Offline", b.CreatedOn, b.Error)));

        // Up to 30 server bills for this session are added below. A transient failure still shows
        // the queued bills; any other failure shows its message and leaves the overlay closed.
        var result = await Api.GetRecentBillsAsync(_session?.Id, 30);
        if (result.Success)
        {
            rows.AddRange((result.Data ?? []).Select(b => new RecentRow(
                b.PosBillId, null, b.BillNo, b.CustomerName, b.GrandTotal, b.Status, b.BillDate.ToLocalTime(), null)));
        }
        else if (result.IsTransient)
        {
            SetStatus("Offline - showing the bills waiting on this device only.", error: true);
        }
        else
        {
            SetStatus(result.Message, error: true);
            return;
        }

        _recentRows = rows;
        _recentIdx = 0;
        // With no rows the overlay stays closed and the status says so.
        if (rows.Count == 0)
        {
            SetStatus("No bills in this shift yet");
            return;
        }
        _ov = Overlay.Recent;
    }

    /// <summary>CTRL+P: the bill on screen, else the shift's last bill, fetched from the server.</summary>
    private async Task PrintLastAsync(bool a4)
    {
        var bill = _lastBill;
        if (bill is null)
        {
            // Fresh screen: pull the shift's newest bill from the server.
            var recent = await Api.GetRecentBillsAsync(_session?.Id, 1);
            if (recent.Success && recent.Data is { Count: > 0 } rows)
            {
                var fetched = await Api.GetBillAsync(rows[0].PosBillId);
                if (fetched.Success)
                {
                    // The fetched bill is cached in `_lastBill`, so the next print needs no server
                    // call.
                    bill = _lastBill = fetched.Data;
                }
            }
        }

        if (bill is null)
        {
            SetStatus("No bill to print yet", error: true);
            return;
        }
        await PrintAsync(bill, a4, false);
    }

    private async Task PrintAsync(PosBillResponse bill, bool a4, bool openDrawer)
    {
        SetStatus($"Printing {bill.BillNo}…");
        // A4 and thermal use different printer calls; only the thermal one can also open the
        // drawer.
        var outcome = a4
            ? await Printer.PrintA4Async(bill)
            : await Printer.PrintBillAsync(bill, openDrawer);

        SetStatus(outcome.Message, error: !outcome.Ok);
        _doneNote = outcome.Message;
    }

    private async Task DrawerAsync()
    {
        var outcome = await Printer.OpenDrawerAsync();
        SetStatus(outcome.Ok ? "Cash drawer opened" : outcome.Message, error: !outcome.Ok);
    }

    // -- payment ---------------------------------------------------------

    private void OpenPayment()
    {
        if (_cart.IsEmpty)
        {
            SetStatus("Add an item first", error: true);
            return;
        }
        // Legs left from an earlier opening are dropped and their UPI requests cancelled. A copy
        // is passed because `_legs` is cleared on the next line while the cancellations still run.
        _ = DropLegsAsync(_legs.ToList());
        _legs.Clear();
        _payError = null;
        _payMode = "Cash";
        _refText = "";
        // The amount box starts at the estimated grand total and is also written into the input
        // through the script.
        _amtText = Est.Grand.ToString("0.##", CultureInfo.InvariantCulture);
        _ov = Overlay.Payment;
        _pendingFocus = "pos-pay";
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-pay", _amtText);
    }

    // Picking a method fills the amount box with what is still due.
    private void PickMode(string mode)
    {
        // Credit needs a named customer. The error leaves the previous mode selected.
        if (mode == "Credit")
        {
            var cust = _cart.Customer;
            if (cust is null || cust.IsWalkIn)
            {
                _payError = "Credit needs a customer - close this, press F4 and pick one";
                return;
            }
        }

        _payError = null;
        _payMode = mode;
        // When nothing is due the amount box is left blank.
        _amtText = Due > 0 ? Due.ToString("0.##", CultureInfo.InvariantCulture) : "";
        _refText = "";
        _pendingFocus = "pos-pay";
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-pay", _amtText);
        // The reference is cleared both in the field and in the input on screen.
        _ = JS.InvokeVoidAsync("dpPos.setValue", "pos-ref", "");
    }
}
