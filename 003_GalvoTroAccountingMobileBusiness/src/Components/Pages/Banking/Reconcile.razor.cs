/*
 * Lets the user pick a bank account, lists that account's unreconciled transactions, and marks
 * them reconciled one at a time. Rendering checks the page state in a fixed order: no account
 * chosen, loading, error, empty list, then the list itself. Choosing an account sets _bankId and
 * calls LoadAsync, which fills _items from the banking service. Each row's button runs
 * ReconcileAsync, which asks for confirmation and sends a reconcile request. On success the row is
 * removed locally instead of reloading the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Banking;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Banking;

[Route("/banking/reconcile")]
public class Reconcile : ComponentBase
{
    [Inject] private DialogService Dialogs { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private IBankingHttpService Banking { get; set; } = default!;

    /// <summary>
    /// Null means no account is chosen yet. The page then shows the prompt, and LoadAsync returns
    /// without calling the service.
    /// </summary>
    private int? _bankId;
    private List<UnreconciledBankTransactionItem> _items = new();
    private bool _loading;
    private string? _error;
    /// <summary>
    /// Holds the Id of the transaction whose reconcile request is in flight, so only that row's
    /// button is disabled. It is reset to null once the request returns, whether or not it
    /// succeeded.
    /// </summary>
    private long? _busyId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Bank reconciliation")));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", "Reconciliation");
        builder.AddComponentParameter(8, "Subtitle", "Match bank transactions with your statement");
        builder.AddComponentParameter(9, "BackHref", "/banking");
        builder.CloseComponent();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "card pad");
        builder.OpenComponent<LookupField>(13);
        builder.AddComponentParameter(14, "Kind", LookupKind.BankAccount);
        builder.AddComponentParameter(15, "Label", "Bank account");
        builder.AddComponentParameter(16, "Value", _bankId);
        builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<int?>(this, OnBankChanged));
        builder.AddComponentParameter(18, "Placeholder", "Choose an account");
        builder.CloseComponent();
        builder.CloseElement();

        // The order of these branches decides what wins. A failed load leaves the old _items in
        // place, but the error branch is checked before the list, so stale rows are never shown
        // beside an error.
        if (_bankId is null)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card mt");
            builder.OpenComponent<States>(21);
            builder.AddComponentParameter(22, "Title", "Pick a bank account");
            builder.AddComponentParameter(23, "Message", "Unreconciled transactions will be listed here.");
            builder.AddComponentParameter(24, "IconName", "bank");
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (_loading)
        {
            builder.OpenComponent<States>(25);
            builder.AddComponentParameter(26, "Mode", "loading");
            builder.AddComponentParameter(27, "Rows", 4);
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(28);
            builder.AddComponentParameter(29, "Mode", "error");
            builder.AddComponentParameter(30, "Message", _error);
            // Retry reruns LoadAsync for the current _bankId. Because it is an EventCallback, the
            // component re-renders when that task completes.
            builder.AddComponentParameter(31, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_items.Count == 0)
        {
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "card mt");
            builder.OpenComponent<States>(34);
            builder.AddComponentParameter(35, "Title", "All caught up");
            builder.AddComponentParameter(36, "Message", "No unreconciled transactions for this account.");
            builder.AddComponentParameter(37, "IconName", "check-circle");
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // Only an exact, case-sensitive "Credit" counts as positive; every other type is
            // subtracted. For example, a Credit of 100 and a Debit of 30 give a net of 70.
            var net = _items.Sum(i => i.TransactionType == "Credit" ? i.Amount : -i.Amount);

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "section-title");
            builder.AddMarkupContent(40, "<span>Unreconciled</span>");
            builder.OpenElement(41, "span");
            builder.AddContent(42, _items.Count);
            builder.AddContent(43, " · ");
            builder.AddContent(44, Fmt.Money(net, true));
            builder.AddContent(45, " net");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "card list");
            foreach (var t in _items)
            {
                // This one flag drives the avatar class, the icon name, the sign prefix and the
                // "pos" amount class.
                var credit = t.TransactionType == "Credit";

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "list-item");
                builder.AddAttribute(51, "style", "cursor:default");

                builder.OpenElement(52, "span");
                builder.AddAttribute(53, "class", "avatar " + (credit ? "ok" : "warn"));
                builder.OpenComponent<Icon>(54);
                builder.AddComponentParameter(55, "Name", credit ? "trending-down" : "trending-up");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(57, "span");
                builder.AddAttribute(58, "class", "li-body");
                builder.OpenElement(59, "span");
                builder.AddAttribute(60, "class", "li-title");
                builder.AddAttribute(61, "style", "display:block");
                // The title uses the description when it is not blank. Otherwise it falls back to
                // the reference number, and then to the transaction type if the reference is null.
                builder.AddContent(62, !string.IsNullOrWhiteSpace(t.Description)
                    ? t.Description
                    : t.ReferenceDocumentNo ?? t.TransactionType);
                builder.CloseElement();
                builder.OpenElement(64, "span");
                builder.AddAttribute(65, "class", "li-sub");
                builder.AddAttribute(66, "style", "display:block");
                builder.AddContent(67, Fmt.Date(t.TransactionDate));
                builder.AddContent(68, " · ");
                builder.AddContent(69, t.ReferenceDocumentNo);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(71, "span");
                builder.AddAttribute(72, "class", "li-trail");
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, "class", "li-amount " + (credit ? "pos" : ""));
                builder.AddAttribute(75, "style", "display:block");
                // The sign is written as separate content before the formatted amount, and the
                // amount is passed to Money unchanged.
                builder.AddContent(76, credit ? "+" : "−");
                builder.AddContent(77, Fmt.Money(t.Amount, true));
                builder.CloseElement();
                builder.OpenElement(79, "button");
                builder.AddAttribute(80, "class", "write btn btn-sm btn-ok");
                builder.AddAttribute(81, "disabled", _busyId == t.Id);
                // The lambda captures this iteration's t, so each button reconciles its own row.
                builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReconcileAsync(t)));
                builder.AddContent(83, "Reconcile");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Bound to the lookup's ValueChanged callback. If the account is cleared to null, LoadAsync
    /// does nothing, and the null _bankId makes the render show the prompt again.
    /// </summary>
    private async Task OnBankChanged(int? id)
    {
        _bankId = id;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        if (_bankId is null) return;
        // StateHasChanged is called before the await so the loading skeleton appears while the
        // request runs. Clearing _error here stops an earlier failure from masking the loading
        // state.
        _loading = true; _error = null; StateHasChanged();
        var r = await Banking.GetUnreconciledBankTransactionsAsync(_bankId.Value);
        // _loading is cleared before the result is checked, so both the failure path and the
        // success path end in a non-loading state.
        _loading = false;
        // On failure, _error is set and _items is left untouched. The error branch in the render
        // is what hides the old list.
        if (!r.Success || r.Data is null) { _error = J.Error(r, "Could not load transactions."); return; }
        _items = r.Data;
    }

    private async Task ReconcileAsync(UnreconciledBankTransactionItem t)
    {
        var ok = await Dialogs.ConfirmAsync("Mark as reconciled?",
            $"{Fmt.Money(t.Amount, true)} on {Fmt.Date(t.TransactionDate)} will be matched with the statement.", "Reconcile");
        // Cancelling the dialog leaves _busyId, _items and the server untouched.
        if (!ok) return;

        _busyId = t.Id;
        // The statement values are copied from the transaction itself, namely its date, reference
        // number and amount, so the match is one-to-one with what was listed.
        var r = await Banking.ReconcileBankTransactionAsync(t.Id, new ReconcileBankTransactionRequest
        {
            StatementDate = t.TransactionDate,
            StatementRefNo = t.ReferenceDocumentNo,
            StatementAmount = t.Amount
        });
        // Cleared before the result is checked, so a failed request re-enables the button and the
        // user can try again.
        _busyId = null;

        if (!r.Success) { Toasts.Error(J.Error(r, "Could not reconcile.")); return; }
        Toasts.Success("Transaction reconciled");
        // Removes the same instance that was rendered. The count and the net in the section title
        // are recomputed from the shorter list on the next render, and the empty state appears
        // once the last item is gone.
        _items.Remove(t);
    }
}
