/*
 * Code-behind for a page that loads an RFQ's vendor comparison, lets the user choose one quotation
 * per RFQ line, totals those choices and submits them as an award. LoadAsync fills _cmp and
 * rebuilds _selected, which Pick, SelectedTotal and AwardAsync all read or change. AwardAsync asks
 * for confirmation, sends every selection with purchase orders requested, then reloads.
 */
using GalvoTro.Accounting.Model.DTOs.Quotation;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Rfq;

public partial class RfqDetail
{
    [Parameter] public int Id { get; set; }

    [Inject] ToastService Toasts { get; set; } = default!;
    [Inject] DialogService Dialogs { get; set; } = default!;
    [Inject] NavigationManager Nav { get; set; } = default!;
    [Inject] IQuotationHttpService Api { get; set; } = default!;

    /// <summary>
    /// Holds at most one quotation per line; a line with no key counts as unselected and is left
    /// out of both the total and the award.
    /// </summary>
    readonly Dictionary<int, int> _selected = new();   // rfqLineId → quotationId
    bool _loading = true;
    RfqComparisonResponse? _cmp;
    AwardRfqResult? _result;
    bool _busy;
    string? _error;

    protected override async Task OnParametersSetAsync() => await LoadAsync();

    async Task LoadAsync()
    {
        _loading = true; _error = null;
        var r = await Api.CompareRfqAsync(Id);
        // On failure _cmp keeps whatever an earlier load set.
        if (!r.Success || r.Data == null) { _error = string.IsNullOrWhiteSpace(r.Message) ? "Could not load the RFQ." : r.Message; _loading = false; return; }
        _cmp = r.Data;

        // Default to the recommended vendor where nothing is awarded yet.
        _selected.Clear();
        foreach (var ln in _cmp.Lines)
        {
            // An existing award takes precedence over the recommendation whatever the RFQ status.
            if (ln.AwardedQuotationId is int awarded) { _selected[ln.RfqLineId] = awarded; continue; }
            if (_cmp.Rfq.Status is "Draft" or "Open")
            {
                var best = ln.Offers.FirstOrDefault(o => o.IsRecommended);
                if (best != null) _selected[ln.RfqLineId] = best.QuotationId;
            }
        }
        _loading = false;
    }

    void Pick(int lineId, int quotationId)
    {
        // Clicking the offer that is already chosen clears the line; clicking any other offer
        // replaces the choice.
        if (_selected.GetValueOrDefault(lineId) == quotationId) _selected.Remove(lineId);
        else _selected[lineId] = quotationId;
    }

    /// <summary>
    /// Lines whose chosen quotation is not among their offers add 0, so 10 units at a 4.5 landed
    /// rate add 45.
    /// </summary>
    decimal SelectedTotal(RfqComparisonResponse c) => c.Lines
        .Where(l => _selected.ContainsKey(l.RfqLineId))
        .Sum(l => l.Quantity * (l.Offers.FirstOrDefault(o => o.QuotationId == _selected[l.RfqLineId])?.LandedRate ?? 0));

    /// <summary>
    /// A change of -12.34 gives "▼ 12.3% vs last purchase"; zero shows as a rise.
    /// </summary>
    static string Trend(ComparisonOffer o) => o.ChangeVsLastPct is decimal d
        ? (d >= 0 ? "▲ " : "▼ ") + Math.Abs(d).ToString("0.#") + "% vs last purchase"
        : "new price";

    async Task AwardAsync()
    {
        if (_cmp == null) return;
        // Counts distinct quotation ids, which is the figure shown as the number of vendors.
        var vendors = _selected.Values.Distinct().Count();
        if (!await Dialogs.ConfirmAsync("Award this RFQ?",
            $"{_selected.Count} item(s) will be ordered from {vendors} vendor(s). Other quotes are marked not chosen.",
            "Award", false)) return;

        _busy = true;
        var r = await Api.AwardRfqAsync(Id, new AwardRfqRequest
        {
            CreatePurchaseOrders = true,
            Awards = _selected.Select(s => new AwardLineRequest { RfqLineId = s.Key, QuotationId = s.Value }).ToList()
        });
        _busy = false;

        if (!r.Success || r.Data == null) { Toasts.Error(string.IsNullOrWhiteSpace(r.Message) ? "Could not award the RFQ." : r.Message); return; }
        _result = r.Data;
        Toasts.Success("RFQ awarded");
        // Reloading puts the awarded quotation ids into _selected.
        await LoadAsync();
    }
}
