/*
 * Renders, through a hand-built render tree, a page for entering one voucher in one of two shapes
 * picked by the Kind route value: a contra transfer between two accounts, or a journal of as many
 * debit/credit rows as the user adds. On first initialization LoadAsync resolves the matching
 * voucher type id and, in contra mode, the ledger accounts behind the bank and cash registers. A
 * failure sets _error, and the render then shows an error state with a retry in place of the form.
 * Inputs write straight into component fields, Ready gates the save button from them, and
 * SaveAsync turns either shape into one list of ledger/debit/credit entries, asks for
 * confirmation, posts it and opens the new voucher.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using DAL = GalvoTro.Accounting.Model.DTOs;
using V2 = GalvoTro.Accounting.Model.DTOs.Voucher;


namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Vouchers;

/// <summary>A voucher typed by hand — opening or adjusting balances, or moving money between schedules.
/// It posts straight away: there is no draft to come back to, so the two sides must agree before the button lights up.</summary>
[Route("/vouchers/new/{Kind}")]
public class VoucherForm : ComponentBase
{
    /// <summary>
    /// Journal rows start as two blank lines, the fewest a double entry can have; the Remove button
    /// is rendered only when there are more than two, so the form never offers to go below two.
    /// </summary>
    private readonly List<Line> _lines = new() { new Line(), new Line() };
    /// <summary>
    /// Pairs of ledger account id and display name for the contra pickers; only LoadAsync fills it,
    /// and only in contra mode.
    /// </summary>
    private List<(int Id, string Name)> _accounts = new();
    [Inject] private DialogService Dialogs { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IBankingHttpService Banking { get; set; } = default!;
    [Inject] private IVoucherHttpService Vouchers { get; set; } = default!;
    /// <summary>
    /// Anything other than "contra" in any letter case, including an unknown word, renders the
    /// journal form.
    /// </summary>
    [Parameter] public string Kind { get; set; } = "journal";
    private DateOnly _date = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// _from and _to hold ledger account ids picked in contra mode, with 0 meaning the "Select…"
    /// option; _typeId stays 0 when no matching voucher type was found.
    /// </summary>
    private int _from, _to, _typeId;
    private decimal? _amount;
    private string? _narration, _error;
    /// <summary>
    /// _busy covers the whole save, confirmation dialog included, so a second click cannot start
    /// another post.
    /// </summary>
    private bool _loading, _busy;

    private bool IsContra => Kind.Equals("contra", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Blank amounts count as zero, e.g. rows of debit 100, credit 60 and credit 40 give 100 on
    /// both sides.
    /// </summary>
    private decimal TotalDebit => _lines.Sum(l => l.Debit ?? 0);
    private decimal TotalCredit => _lines.Sum(l => l.Credit ?? 0);
    /// <summary>
    /// The positive-total test keeps two blank rows (0 equals 0) from showing as balanced.
    /// </summary>
    private bool Balanced => TotalDebit > 0 && TotalDebit == TotalCredit;
    /// <summary>
    /// In journal mode each row needs a ledger and exactly one positive side: the != between the
    /// two comparisons acts as an exclusive or, so a row with debit 50 and credit 50, or with both
    /// blank, blocks saving even when totals match.
    /// </summary>
    private bool Ready => IsContra
        ? _from > 0 && _to > 0 && _from != _to && (_amount ?? 0) > 0
        : Balanced && _lines.All(l => l.Ledger is > 0 && (l.Debit ?? 0) >= 0 && (l.Credit ?? 0) >= 0
            && (l.Debit ?? 0) > 0 != ((l.Credit ?? 0) > 0));

    protected override Task OnInitializedAsync() => LoadAsync();

    /// <summary>
    /// Draws the title and header, then exactly one of the loading state, the error state or the
    /// form.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "New voucher")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page");
        builder.OpenComponent<PageHeader>(5);
        builder.AddComponentParameter(6, "Title", IsContra ? "Cash / bank transfer" : "Journal voucher");
        builder.AddComponentParameter(7, "Subtitle", IsContra ? "Contra entry" : "Debit and credit must match");
        builder.AddComponentParameter(8, "BackHref", "/vouchers");
        builder.CloseComponent();

        if (_loading)
        {
            builder.OpenComponent<States>(9);
            builder.AddComponentParameter(10, "Mode", "loading");
            builder.CloseComponent();
        }
        else if (_error != null)
        {
            builder.OpenComponent<States>(11);
            builder.AddComponentParameter(12, "Mode", "error");
            builder.AddComponentParameter(13, "Message", _error);
            // Retry reruns LoadAsync, which clears the error and shows loading again.
            builder.AddComponentParameter(14, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "field");
            builder.AddMarkupContent(17, "<label>Date</label>");
            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "type", "date");
            builder.AddAttribute(20, "class", "input");
            // HTML date inputs carry values as yyyy-MM-dd, so the value is written and parsed back
            // with that format in the invariant culture.
            builder.AddAttribute(21, "value", BindConverter.FormatValue(_date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly v) => _date = v, _date, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            if (IsContra)
            {
                // Each helper call opens its own region, so the helpers can reuse sequence numbers
                // 0 to 12 without clashing with each other or this method.
                AccountPicker(builder, 23, "From (money goes out)", _from, v => _from = v);
                AccountPicker(builder, 24, "To (money comes in)", _to, v => _to = v);
                AmountField(builder, 25, "Amount", _amount, v => _amount = v);
            }
            else
            {
                foreach (var line in _lines)
                {
                    builder.OpenElement(26, "div");
                    builder.AddAttribute(27, "class", "card pad mb");
                    // Every row reuses the same sequence numbers, so keying on the Line object
                    // keeps each rendered row paired with its own Line when a row in the middle is
                    // removed.
                    builder.SetKey(line);
                    builder.OpenComponent<LookupField>(28);
                    builder.AddComponentParameter(29, "Kind", LookupKind.Ledger);
                    builder.AddComponentParameter(30, "Label", "Ledger");
                    builder.AddComponentParameter(31, "Required", true);
                    builder.AddComponentParameter(32, "Value", line.Ledger);
                    // The lambda captures this row's Line, so the picked ledger lands on the right
                    // row.
                    builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? v) => line.Ledger = v));
                    builder.CloseComponent();

                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, "class", "grid-2");
                    AmountField(builder, 36, "Debit", line.Debit, v => line.Debit = v);
                    AmountField(builder, 37, "Credit", line.Credit, v => line.Credit = v);
                    builder.CloseElement();

                    if (_lines.Count > 2)
                    {
                        builder.OpenElement(38, "button");
                        builder.AddAttribute(39, "class", "btn btn-sm btn-danger");
                        // The handler runs after rendering has finished, so removing from _lines
                        // does not disturb the loop; the event callback then triggers a fresh
                        // render.
                        builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _lines.Remove(line); }));
                        builder.OpenComponent<Icon>(41);
                        builder.AddComponentParameter(42, "Name", "trash");
                        builder.AddComponentParameter(43, "Size", 16);
                        builder.CloseComponent();
                        builder.AddContent(44, " Remove");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }

                builder.OpenElement(45, "button");
                builder.AddAttribute(46, "class", "btn btn-block mb");
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _lines.Add(new Line()); }));
                builder.OpenComponent<Icon>(48);
                builder.AddComponentParameter(49, "Name", "plus");
                builder.CloseComponent();
                builder.AddContent(50, " Add entry");
                builder.CloseElement();

                builder.OpenElement(51, "div");
                // Banner style and icon follow Balanced, recomputed on every render as amounts
                // change.
                builder.AddAttribute(52, "class", "banner " + (Balanced ? "ok" : "warn") + " mb");
                builder.OpenComponent<Icon>(53);
                builder.AddComponentParameter(54, "Name", Balanced ? "check-circle" : "alert");
                builder.CloseComponent();
                builder.OpenElement(55, "span");
                builder.AddContent(56, "Debit ");
                builder.AddContent(57, Fmt.Money(TotalDebit));
                builder.AddMarkupContent(58, " · Credit ");
                builder.AddContent(59, Fmt.Money(TotalCredit));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "field");
            builder.AddMarkupContent(62, "<label>Narration</label>");
            builder.OpenElement(63, "textarea");
            builder.AddAttribute(64, "class", "input");
            builder.AddAttribute(65, "rows", "2");
            builder.AddAttribute(66, "maxlength", "500");
            builder.AddAttribute(67, "value", BindConverter.FormatValue(_narration));
            builder.AddAttribute(68, "onchange", EventCallback.Factory.CreateBinder(this, (string? v) => _narration = v, _narration));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(69, "button");
            builder.AddAttribute(70, "class", "btn btn-primary btn-block");
            // Stays disabled until Ready holds and no save is in progress.
            builder.AddAttribute(71, "disabled", !Ready || _busy);
            builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddContent(73, _busy ? "Saving…" : "Save to books");
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Draws a labelled select bound to an int id; the first option posts 0, which Ready treats as
    /// nothing chosen, followed by one option per loaded account.
    /// </summary>
    private void AccountPicker(RenderTreeBuilder builder, int region, string label, int value, Action<int> set)
    {
        builder.OpenRegion(region);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field");
        builder.AddMarkupContent(2, $"<label>{label}</label>");
        builder.OpenElement(3, "select");
        builder.AddAttribute(4, "class", "input");
        builder.AddAttribute(5, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, set, value));
        builder.SetUpdatesAttributeName("value");
        builder.OpenElement(7, "option");
        builder.AddAttribute(8, "value", "0");
        builder.AddMarkupContent(9, "Select…");
        builder.CloseElement();
        foreach (var account in _accounts)
        {
            builder.OpenElement(10, "option");
            builder.AddAttribute(11, "value", account.Id);
            builder.AddContent(12, account.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Uses oninput rather than onchange so totals, the banner and Ready update on each keystroke;
    /// the invariant culture matches the dot decimal separator of number inputs, and a cleared box
    /// binds as null.
    /// </summary>
    private void AmountField(RenderTreeBuilder builder, int region, string label, decimal? value, Action<decimal?> set)
    {
        builder.OpenRegion(region);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "field");
        builder.AddMarkupContent(2, $"<label>{label}</label>");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "number");
        builder.AddAttribute(5, "inputmode", "decimal");
        builder.AddAttribute(6, "min", "0");
        builder.AddAttribute(7, "step", "0.01");
        builder.AddAttribute(8, "class", "input");
        builder.AddAttribute(9, "value", BindConverter.FormatValue(value, CultureInfo.InvariantCulture));
        builder.AddAttribute(10, "oninput", EventCallback.Factory.CreateBinder(this, set, value, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private async Task LoadAsync()
    {
        _loading = true; _error = null;
        // The journal type has to exist before a balance can be posted against it.
        var word = IsContra ? "Contra" : "Journal";
        var types = await Vouchers.GetVoucherTypesAsync();
        var t = types.Success
            ? J.ToEls(types.Data).FirstOrDefault(t => (J.Str(t, "voucherClass") ?? "").Contains(word, StringComparison.OrdinalIgnoreCase)
                || (J.Str(t, "typeName") ?? "").Contains(word, StringComparison.OrdinalIgnoreCase))
            : default;
        // A failed request or no match leaves a default JsonElement, whose kind is Undefined
        // rather than Object, so _typeId falls to 0.
        _typeId = t.ValueKind == System.Text.Json.JsonValueKind.Object ? J.Int(t, "id") ?? 0 : 0;
        if (_typeId == 0)
        {
            // The message tells a missing voucher type apart from a request that failed.
            _error = types.Success ? $"The {word} voucher type is not set up for this company." : "Could not load voucher types.";
        }
        else if (IsContra)
        {
            // A contra moves money BETWEEN a company's own accounts — bank and cash only.
            var banks = await Banking.GetBankAccountsAsync(null, 1, 50);
            // Cash registers are fetched with the same arguments as the bank ones.
            var cash = await Banking.GetCashAccountsAsync(null, 1, 50);
            var ok = banks.Success && cash.Success;
            // Detail calls for every listed account run together under Task.WhenAll, banks first
            // and then cash, and none are made if either list failed; the kept accounts drop any
            // without a ledger id and keep the first entry for each ledger id.
            var detail = ok
                ? await Task.WhenAll(J.ToEls(banks.Data).Select(async a => J.One<DAL.Banking.BankAccountResponse>(await Banking.GetBankAccountAsync(J.Int(a, "id") ?? 0)))
                    .Concat(J.ToEls(cash.Data).Select(async a => J.One<DAL.Banking.CashAccountResponse>(await Banking.GetCashAccountAsync(J.Int(a, "id") ?? 0)))))
                : Array.Empty<ApiResult<System.Text.Json.JsonElement>>();
            // The detail endpoint is what links a register to its ledger schedule — that is what posting needs.
            _accounts = detail.Where(d => d.Success).Select(d => (J.Int(d.Data, "ledgerAccountId") ?? 0, J.First(d.Data, "cashAccountName", "ledgerAccountName", "bankName") ?? "Account"))
                .Where(a => a.Item1 > 0).DistinctBy(a => a.Item1).ToList();
            // Accounts whose detail did load stay in _accounts, but any failure still replaces the
            // form with the error state.
            if (!ok || detail.Any(d => !d.Success)) _error = "Could not load your cash and bank accounts.";
        }
        _loading = false;
    }

    private async Task SaveAsync()
    {
        // Repeats the button's guard, since a click could be handled before the disabled state is
        // re-rendered.
        if (_busy || !Ready) return;
        // Contra debits the To account and credits the From account for the same amount; journal
        // rows keep their screen order, and Ledger!.Value is backed by Ready having required a
        // ledger above 0.
        List<(int Ledger, decimal Debit, decimal Credit)> entries = IsContra
            ? new List<(int Ledger, decimal Debit, decimal Credit)>
            {
                // A contra is a debit and a credit of the same amount: money IN to one account, OUT of the other.
                (_to, _amount!.Value, 0),
                (_from, 0, _amount!.Value),
            }
            : _lines.Select(l => (l.Ledger!.Value, l.Debit ?? 0, l.Credit ?? 0)).ToList();
        // For a contra of 250 the total is 250, and the credit sum below is also 250.
        var total = entries.Sum(e => e.Debit);

        // Setting _busy before the dialog is awaited lets the button render as "Saving…" and
        // disabled while the user decides.
        _busy = true;
        if (!await Dialogs.ConfirmAsync("Save voucher?", $"{Fmt.Money(total)} on {Fmt.Date(_date)} goes into the books at once.", "Save"))
        {
            // Cancelling clears _busy so the form can be saved later.
            _busy = false; return;
        }
        // SortOrder numbers the lines from 1 in entry order; a null narration stays null and other
        // text is trimmed.
        var r = await Vouchers.CreateVoucherAsync(new V2.CreateVoucherRequest
        {
            VoucherTypeId = _typeId,
            VoucherDate = _date,
            Narration = _narration?.Trim(),
            TotalDebit = total,
            TotalCredit = entries.Sum(e => e.Credit),
            IsActive = true,
            Lines = entries.Select((e, i) => new V2.CreateVoucherLineRequest
            {
                SortOrder = i + 1,
                LedgerAccountId = e.Ledger,
                DebitAmount = e.Debit,
                CreditAmount = e.Credit,
                IsActive = true,
            }).ToList(),
        });
        // _busy is cleared before the result is checked, so after a failure the user can press
        // save again.
        _busy = false;
        if (!r.Success || r.Data is null)
        {
            // Shows the error through J.Error, with "Could not save the voucher." as its fallback
            // text.
            Toasts.Error(J.Error(r, "Could not save the voucher.")); return;
        }
        Toasts.Success("Voucher saved");
        // replace: true swaps this page out of history, so Back does not return to the posted
        // form.
        Nav.NavigateTo($"/vouchers/{r.Data.Id}", replace: true);
    }

    /// <summary>
    /// Fields are nullable so blank inputs stay blank rather than showing 0, and each instance's
    /// reference is its row's render key.
    /// </summary>
    private sealed class Line { public int? Ledger { get; set; } public decimal? Debit { get; set; } public decimal? Credit { get; set; } }
}
