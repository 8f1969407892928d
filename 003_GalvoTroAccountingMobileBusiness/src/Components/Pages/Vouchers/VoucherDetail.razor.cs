/*
 * Shows one voucher at /vouchers/{Id}. The page has a header with its number and date, a summary
 * card with type, total debit and narration, a list of its entry lines, and a button that shares
 * it as a PDF. LoadAsync fetches the voucher first and its lines second through
 * IVoucherHttpService. It fills _v, _lines, _loading and _error, which BuildRenderTree reads to
 * choose between the loading, error and content views. It runs on every parameter set, so a new Id
 * reloads the page. ShareAsync reuses the loaded _v and _lines to build a PDF request and hands it
 * to the ShareSheet captured during rendering.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Voucher;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Vouchers;

/// <summary>
/// The int constraint means only numeric ids match this route, and the matched value binds to Id.
/// </summary>
[Route("/vouchers/{Id:int}")]
public class VoucherDetail : ComponentBase
{
    [Parameter] public int Id { get; set; }

    [Inject] private IApiClient Api { get; set; } = default!;
    [Inject] private IVoucherHttpService Vouchers { get; set; } = default!;

    /// <summary>
    /// Holds the Data of the header request and stays null until that request first succeeds; both
    /// the content branch and the share button depend on it.
    /// </summary>
    private JsonElement? _v;
    private List<JsonElement> _lines = new();
    private bool _loading = true;
    private string? _error;
    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it is null until the
    /// first render completes; ShareAsync checks for that.
    /// </summary>
    private ShareSheet? _share;

    /// <summary>
    /// Each integer passed to the builder is a fixed sequence number that Blazor's diff uses to
    /// match old and new output; the loop body reuses 41–56 on every iteration, so the numbers must
    /// stay literal and not vary with the data.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Voucher")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        // Before the header loads, the title is the literal "Voucher" and the subtitle is null.
        builder.AddComponentParameter(7, "Title", _v is JsonElement head ? J.Str(head, "voucherNo", "Voucher") : "Voucher");
        builder.AddComponentParameter(8, "Subtitle", _v is JsonElement when ? Fmt.Date(J.Date(when, "voucherDate")) : null);
        builder.AddComponentParameter(9, "BackHref", "/vouchers");
        builder.AddAttribute(10, "Actions", (RenderFragment)(actions =>
        {
            // A failed lines request sets _error after _v is already filled, so this check hides
            // the share button even though the header is present.
            if (_v.HasValue && _error is null)
            {
                actions.OpenElement(11, "button");
                actions.AddAttribute(12, "class", "icon-btn");
                actions.AddAttribute(13, "aria-label", "Share voucher");
                actions.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareAsync));
                actions.OpenComponent<Icon>(15);
                actions.AddComponentParameter(16, "Name", "share");
                actions.CloseComponent();
                actions.CloseElement();
            }
        }));
        builder.CloseComponent();

        // The checks run in the order loading, error, content, so an error hides the card even
        // when _v holds data.
        if (_loading)
        {
            builder.OpenComponent<States>(17);
            builder.AddComponentParameter(18, "Mode", "loading");
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(19);
            builder.AddComponentParameter(20, "Mode", "error");
            builder.AddComponentParameter(21, "Message", _error);
            // Retry reruns the whole of LoadAsync, fetching both the header and the lines again.
            builder.AddComponentParameter(22, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_v is JsonElement v)
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "hero-card");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "lbl");
            builder.AddContent(27, J.First(v, "voucherTypeName", "typeName") ?? "Voucher");
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n            ");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "val");
            // The headline amount is the voucher's totalDebit, not a sum computed over _lines.
            builder.AddContent(31, Fmt.Money(J.Dec(v, "totalDebit"), true));
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n            ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "sub");
            builder.OpenElement(35, "span");
            builder.AddContent(36, J.Str(v, "narration"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n        ");
            builder.AddMarkupContent(38, "<div class=\"section-title\"><span>Entries</span></div>\r\n        ");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "card list");
            foreach (var line in _lines)
            {
                // A line shows as a debit when debitAmount is positive and otherwise as a credit
                // with the creditAmount value. For example, debit 0 and credit 250 reads "Credit"
                // with 250, and a line with both amounts at zero also reads "Credit".
                var debit = J.Dec(line, "debitAmount");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "list-item");
                builder.AddAttribute(43, "style", "cursor:default");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "li-body");
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "li-title");
                builder.AddContent(48, J.First(line, "ledgerAccountName", "accountName"));
                builder.CloseElement();
                builder.AddMarkupContent(49, "\r\n                        ");
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "li-sub");
                builder.AddContent(52, debit > 0 ? "Debit" : "Credit");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(53, "\r\n                    ");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "li-amount");
                builder.AddContent(56, Fmt.Money(debit > 0 ? debit : J.Dec(line, "creditAmount"), true));
                builder.CloseElement();
                builder.CloseElement();
            }
            // The placeholder sits inside the same card, so a voucher with no lines still shows
            // the Entries section.
            if (_lines.Count == 0)
            {
                builder.AddMarkupContent(57, "<div class=\"pad muted\">No entries.</div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(58, "\r\n        ");
            builder.AddMarkupContent(59, "<p class=\"muted small mt\">To change or cancel a voucher, use the web app.</p>");
        }

        builder.CloseElement();
        builder.AddMarkupContent(60, "\r\n\r\n");

        builder.OpenComponent<ShareSheet>(61);
        builder.AddComponentReferenceCapture(62, sheet => _share = (ShareSheet)sheet);
        builder.CloseComponent();
    }

    /// <summary>
    /// OnParametersSetAsync fires on each parameter set, so navigating from one voucher to another
    /// reuses this component and loads the new Id.
    /// </summary>
    protected override Task OnParametersSetAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        // The flags are reset before any await, so the render during the request shows the loading
        // view rather than a stale error.
        _loading = true;
        _error = null;

        var h = J.One(await Vouchers.GetVoucherAsync(Id));
        if (!h.Success)
        {
            _loading = false;
            // A header failure returns before the lines request, so _lines keeps whatever it held
            // before.
            _error = J.Error(h, "Could not load this voucher.");
            return;
        }

        _v = h.Data;

        var l = await Vouchers.GetVoucherLinesAsync(Id);
        // Loading ends before the lines result is checked, so a lines failure shows the error view
        // while the header stays in _v.
        _loading = false;
        if (!l.Success)
        {
            _error = "Could not load the entries.";
            return;
        }

        // Lines are replaced only when their request succeeds.
        _lines = J.ToEls<VoucherLineListItem>(l.Data);
    }

    private async Task ShareAsync()
    {
        // Nothing happens if the header is missing or the sheet reference has not been captured
        // yet.
        if (_v is not JsonElement v || _share is null) return;

        // The voucher number names the PDF file and appears in its subtitle and share text; for
        // example, number JV-7 gives the file name "Voucher_JV-7.pdf".
        var no = J.Str(v, "voucherNo", Id.ToString());
        var date = Fmt.Date(J.Date(v, "voucherDate"));

        // The payload carries both the debit and the credit for each line, unlike the on-screen
        // list, which shows only one of them.
        var data = new
        {
            narration = J.Str(v, "narration"),
            lines = _lines.Select(l => new
            {
                account = J.First(l, "ledgerAccountName", "accountName"),
                debit = J.Dec(l, "debitAmount"),
                credit = J.Dec(l, "creditAmount"),
            }).ToList(),
        };

        // A delegate that posts to api/report-center/pdf is passed instead of ready-made bytes, so
        // ShareSheet decides when the request runs.
        await _share.OpenAsync(
            () => Api.PostForBytesAsync(
                "api/report-center/pdf",
                new { title = "Voucher", subtitle = $"{no} - {date}", data }),
            $"Voucher_{no}.pdf",
            $"Voucher {no}",
            $"Please find voucher {no} dated {date}.",
            null);
    }
}
