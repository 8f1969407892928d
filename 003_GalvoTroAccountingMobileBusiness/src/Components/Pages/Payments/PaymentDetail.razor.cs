/*
 * Code-behind for a Blazor page that shows one payment, chosen by the Id parameter, together with
 * its allocations, and lets the user share, post, cancel or delete it. LoadAsync runs each time
 * parameters are set and again after a successful post or cancel, so the status-derived flags
 * always reflect the server's latest state. Each action asks for confirmation through a dialog,
 * sets _busy for the duration of the service call, and shows a toast with the outcome. Deleting
 * navigates away instead of reloading.
 */
using Microsoft.AspNetCore.Components;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Payments;

public partial class PaymentDetail
{
    [Inject] private IVendorHttpService Vendors { get; set; } = null!;
    [Inject] private ICustomerHttpService Customers { get; set; } = null!;
    [Inject] private IApiClient Api { get; set; } = null!;
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private DialogService Dialogs { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IPaymentHttpService Payments { get; set; } = null!;
    [Parameter] public int Id { get; set; }

    /// <summary>
    /// _p stays null until the first successful load, and _allocs stays an empty list when
    /// allocations cannot be read.
    /// </summary>
    private JsonElement? _p; private List<JsonElement> _allocs = new();
    private bool _loading = true, _busy; private string? _error;

    private bool Posted =>
        _p is { } p && (J.Str(p, "postingStatus") ?? "").Equals("Posted", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Either status field counts, so a value such as "Cancelled" in workflowStatus alone makes the
    /// payment cancelled. CanEdit is false once the payment is posted or cancelled.
    /// </summary>
    private bool Cancelled => _p is { } p && new[] { "documentStatus", "workflowStatus" }.Any(k =>
        (J.Str(p, k) ?? "").Contains("Cancel", StringComparison.OrdinalIgnoreCase));
    private bool CanEdit => !Posted && !Cancelled;

    private GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.ShareSheet? _share;

    protected override Task OnParametersSetAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        // Capturing Id lets each await check whether the page has since moved to another payment,
        // and if so drop this stale result and leave state to the newer load.
        var id = Id;
        _loading = true; _error = null;
        var r = await Payments.GetPaymentAsync(id);
        if (id != Id) return;
        if (!r.Success || r.Data is null) { _loading = false; _error = J.Error(r, "Could not load this payment."); return; }
        _p = J.ToEl(r.Data);
        var allocResult = await Payments.GetAllocationsAsync(id);
        if (id != Id) return;
        // A failed allocation call does not set _error, so the payment still shows, just without
        // allocations.
        _allocs = allocResult.Success && allocResult.Data is not null ? J.ToEls(allocResult.Data) : new();
        _loading = false;
    }

    private async Task ShareAsync()
    {
        if (_p is null || _share is null) return;
        var p = _p.Value;
        // Only an exact "Inward" selects receipt wording and customer fields; every other value is
        // treated as an outward payment to a vendor.
        var inward = J.Str(p, "paymentDirection") == "Inward";
        var title = inward ? "Payment Receipt" : "Payment Advice";
        var no = J.Str(p, "documentNo", Id.ToString())!;
        var date = Fmt.Date(J.Date(p, "documentDate"));
        var amount = Fmt.Money(J.Dec(p, "amount"), true);
        var party = J.Str(p, inward ? "customerName" : "vendorName", "")!;
        var data = new
        {
            DocumentNo = no, Date = date, Party = party, Amount = amount,
            Mode = J.Str(p, "paymentType"),
            Reference = J.First(p, "referenceNo", "chequeNo", "transactionId"),
            Allocations = _allocs.Select(a => new
            {
                InvoiceNo = J.First(a, "invoiceNo", "documentNo"), Amount = J.Dec(a, "allocationAmount")
            }).ToList()
        };
        var message = inward
            ? $"Dear {party},{"\n"}Received {amount} on {date} (receipt {no}). Thank you."
            : $"Dear {party},{"\n"}We have paid {amount} on {date} (reference {no}).";
        // The contact lookup delegate is passed only when this id is positive, otherwise null.
        int? id = J.Int(p, inward ? "customerId" : "vendorId");

        // The PDF is requested only when the share sheet invokes the delegate. The file name
        // replaces spaces, so "Payment Receipt" with number 42 becomes "Payment_Receipt_42.pdf".
        await _share.OpenAsync(
            () => Api!.PostForBytesAsync("api/report-center/pdf",
                new { Title = title, Subtitle = $"{no} - {date}", Data = data }),
            $"{title.Replace(' ', '_')}_{no}.pdf",
            $"{title} {no}", message,
            id is null || id <= 0 ? null : async () =>
            {
                if (inward)
                {
                    var cr = await Customers.GetCustomerAsync(id.Value);
                    var c = J.One(cr);
                    // The party name comes from the payment, not the customer record, and a failed
                    // lookup yields the default tuple.
                    return !c.Success ? default : (party, J.First(c.Data, "email", "contactEmail"), J.First(c.Data, "mobile", "phone", "contactPhone"));
                }
                else
                {
                    var vr = await Vendors.GetVendorAsync(id.Value);
                    var c = J.One(vr);
                    return !c.Success ? default : (party, J.First(c.Data, "email", "contactEmail"), J.First(c.Data, "mobile", "phone", "contactPhone"));
                }
            });
    }

    private async Task PostAsync()
    {
        if (!await Dialogs.ConfirmAsync("Post payment?", "This creates the accounting entries.", "Post", false)) return;
        // _busy is cleared before the result is checked, so a failure does not leave the page
        // busy.
        _busy = true;
        var r = await Payments.PostToAccountingAsync(Id);
        _busy = false;
        if (!r.Success) { Toasts.Error(J.Error(r, "Could not post.")); return; }
        // Reloading refreshes Posted and CanEdit to match the new posting status.
        Toasts.Success("Posted to accounting"); await LoadAsync();
    }

    private async Task CancelAsync()
    {
        if (!await Dialogs.ConfirmAsync("Cancel payment?", "The payment will be marked cancelled.", "Cancel payment", danger: true)) return;
        _busy = true;
        var r = await Payments.CancelPaymentAsync(Id);
        _busy = false;
        if (!r.Success) { Toasts.Error(J.Error(r, "Could not cancel.")); return; }
        Toasts.Success("Payment cancelled"); await LoadAsync();
    }

    private async Task DeleteAsync()
    {
        if (!await Dialogs.ConfirmAsync("Delete payment?", "This can't be undone.", "Delete", danger: true)) return;
        _busy = true;
        var r = await Payments.DeletePaymentAsync(Id);
        _busy = false;
        if (!r.Success) { Toasts.Error(J.Error(r, "Could not delete.")); return; }
        // replace: true swaps the current history entry, so going back does not reopen the deleted
        // payment.
        Toasts.Success("Payment deleted"); Nav.NavigateTo("/payments", replace: true);
    }
}
