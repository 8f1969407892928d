using GalvoTro.Accounting.Model.DTOs.Trade;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Trade.UI.Components;

/// <summary>
/// Puts the credit position directly on a screen that spends or receives the customer's money. The
/// teller should not first discover that a sale breaks the limit after the stock has been moved - or
/// that a payment range is wrong - by going to another screen.
///
/// It is a warning by default. Refusing a sale simply because someone owes money would frustrate
/// honest customers buying on account. The owner can require a hard block in Settings.
/// </summary>
public partial class CreditBanner : ComponentBase
{
    [Inject] private ITradeApi Api { get; set; } = null!;

    /// <summary>The customer being checked (zero while the sale is still a till sale).</summary>
    [Parameter] public int CustomerId { get; set; }

    /// <summary>The amount about to be given out. Nothing is checked while it is zero.</summary>
    [Parameter] public decimal Amount { get; set; }

    /// <summary>A sale already entered, so it is left out of the position. It was taken into account
    /// <i>because</i> it exists and must not be counted into the exposure a second time.</summary>
    [Parameter] public int? ExcludeInvoiceId { get; set; }

    private CreditCheckDto? check;
    private (int, decimal, int?) asked;
    private int turn;

    protected override async Task OnParametersSetAsync()
    {
        // Rounding to cents means a sub-cent change, such as 10.004 to 10.001 (both 10.00), sends
        // no new check.
        var now = (CustomerId, Math.Round(Amount, 2), ExcludeInvoiceId);
        if (now == asked) return;
        asked = now;
        // The turn is bumped before the early return below, so a call still running for earlier
        // values discards its answer.
        var mine = ++turn;

        // Nothing is checked without a customer and a positive amount, and any earlier banner is
        // cleared.
        if (CustomerId <= 0 || Amount <= 0m) { check = null; return; }

        // Held off a moment: Blazor calls OnParametersSet on every keystroke, and a call to the server
        // per character would hammer the screen for nothing. The latest value wins.
        await Task.Delay(300);
        if (mine != turn) return;

        // Invariant culture keeps the decimal point as '.', so 1234.5 is sent as "1234.5" whatever
        // the server's locale.
        var r = await Api.GetAsync<CreditCheckDto>(
            $"api/Credit/check?customerId={CustomerId}&amount={Amount.ToString(System.Globalization.CultureInfo.InvariantCulture)}" +
            (ExcludeInvoiceId is { } x ? $"&excludeInvoiceId={x}" : ""));

        // If the amount changed while the call was running, an answer for the old amount must not land
        // on the screen for the new one - the warning would lag a keystroke behind forever.
        if (mine == turn) check = r.Success ? r.Data : null;
    }
}
