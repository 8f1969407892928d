/*
 * Shows one logistics document, either a goods receipt or a dispatch, chosen by the Kind route
 * segment, and lets the user share it as a PDF. Each parameter change runs LoadAsync, which
 * fetches the header through the purchase or sales service and, for receipts only, fetches the
 * item lines through the API client. The render tree reads the shared fields _loading, _error, _d
 * and _lines to choose between the loading, error and content states. Facts builds the label and
 * value pairs used both on screen and in the PDF payload. ShareAsync relies on the ShareSheet
 * reference that rendering captures.
 */
using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Logistics;

/// <summary>
/// The int constraint means a path with a non-numeric Id does not match this page.
/// </summary>
[Route("/logistics/{Kind}/{Id:int}")]
public class LogisticsDetail : ComponentBase
{
    /// <summary>
    /// IsReceipt compares Kind to "receipt" ignoring case, so every other value, including unknown
    /// ones, takes the dispatch path.
    /// </summary>
    [Parameter] public string Kind { get; set; } = "dispatch"; // receipt | dispatch
    [Parameter] public int Id { get; set; }

    [Inject] private IApiClient Api { get; set; } = default!;
    [Inject] private IPurchaseHttpService Purchase { get; set; } = default!;
    [Inject] private ISalesHttpService Sales { get; set; } = default!;

    /// <summary>
    /// Stays null until a load succeeds. LoadAsync never clears it, only overwrites it on success.
    /// </summary>
    private JsonElement? _d;
    private List<JsonElement> _lines = new();
    private bool _loading = true;
    private string? _error;
    private ShareSheet? _share;

    private bool IsReceipt => Kind.Equals("receipt", StringComparison.OrdinalIgnoreCase);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var heading = IsReceipt ? "Goods receipt" : "Dispatch";

        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, heading)));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        // The title falls back to "Document" before the first successful load and when documentNo
        // is absent.
        builder.AddComponentParameter(7, "Title", _d is { } head ? J.Str(head, "documentNo", "Document") : "Document");
        builder.AddComponentParameter(8, "Subtitle", heading);
        builder.AddComponentParameter(9, "BackHref", "/logistics/" + Kind);
        builder.AddAttribute(10, "Actions", (RenderFragment)(b =>
        {
            // A failed item load sets _error while _d is already set, so the share button is
            // hidden in that case too.
            if (_d is not null && _error is null)
            {
                b.OpenElement(11, "button");
                b.AddAttribute(12, "class", "icon-btn");
                b.AddAttribute(13, "aria-label", "Share");
                b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareAsync));
                b.OpenComponent<Icon>(15);
                b.AddComponentParameter(16, "Name", "share");
                b.CloseComponent();
                b.CloseElement();
            }
        }));
        builder.CloseComponent();

        // Loading is checked first, then error, so a failed item load replaces the whole details
        // card with the error state.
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
            // Retry reruns the full load, including the header request.
            builder.AddComponentParameter(22, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else if (_d is { } d)
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "card pad");
            foreach (var (label, value) in Facts(d))
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "kv");
                builder.OpenElement(27, "span");
                builder.AddContent(28, label);
                builder.CloseElement();
                builder.OpenElement(29, "span");
                builder.AddContent(30, value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Only receipts have line data to list. Dispatch items are shown on the challan page
            // instead.
            if (IsReceipt)
            {
                builder.AddMarkupContent(31, "<div class=\"section-title\"><span>Items</span></div>");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "card list");
                foreach (var line in _lines)
                {
                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, "class", "list-item");
                    builder.AddAttribute(36, "style", "cursor:default");
                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "li-body");
                    builder.OpenElement(39, "div");
                    builder.AddAttribute(40, "class", "li-title");
                    builder.AddContent(41, J.Str(line, "productName"));
                    builder.CloseElement();
                    builder.OpenElement(43, "div");
                    builder.AddAttribute(44, "class", "li-sub");
                    builder.AddContent(45, "Received ");
                    // Received and rejected go in the subtitle, and the accepted quantity is shown
                    // as the right-hand amount.
                    builder.AddContent(46, Fmt.Num(J.Dec(line, "receivedQuantity")));
                    builder.AddMarkupContent(47, " · Rejected ");
                    builder.AddContent(48, Fmt.Num(J.Dec(line, "rejectedQuantity")));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(50, "div");
                    builder.AddAttribute(51, "class", "li-amount");
                    builder.AddContent(52, Fmt.Num(J.Dec(line, "acceptedQuantity")));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // The empty message is placed inside the list card so the card still renders.
                if (_lines.Count == 0)
                    builder.AddMarkupContent(53, "<div class=\"pad muted\">No items.</div>");
                builder.CloseElement();
                builder.AddMarkupContent(55, "<p class=\"muted small mt\">To change quantities, use the web app.</p>");
            }
            else
            {
                // The link passes this page's Id on to the challan route.
                builder.OpenElement(56, "a");
                builder.AddAttribute(57, "class", "btn btn-block mt");
                builder.AddAttribute(58, "href", $"/trade/challan/{Id}");
                builder.OpenComponent<Icon>(59);
                builder.AddComponentParameter(60, "Name", "package");
                builder.CloseComponent();
                builder.AddContent(61, " Items, parcels and challan");
                builder.CloseElement();
            }
        }

        builder.CloseElement();

        builder.OpenComponent<ShareSheet>(63);
        // _share is set only after this render, so ShareAsync returns early if it runs before
        // that.
        builder.AddComponentReferenceCapture(64, value => _share = (ShareSheet)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter change, so navigating to another Id or Kind on the same component
    /// reloads the data.
    /// </summary>
    protected override Task OnParametersSetAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        // Clearing _lines stops a previous document's items from showing while the new one loads.
        _loading = true; _error = null; _lines = new List<JsonElement>();
        var r = IsReceipt
            ? J.One(await Purchase.GetReceiptAsync(Id))
            : J.One(await Sales.GetDispatchAsync(Id));
        // A header failure returns before the lines request, so no item request is made.
        if (!r.Success) { _loading = false; _error = J.Error(r, "Could not load this document."); return; }
        _d = r.Data;

        if (IsReceipt)
        {
            var lines = await Api.GetAsync<JsonElement>($"api/purchase/receipts/{Id}/lines/all");
            // Lines are kept only when the response is a JSON array. Anything else is treated as a
            // failure, even though the header has already loaded.
            if (lines.Success && lines.Data.ValueKind == JsonValueKind.Array) _lines = lines.Data.EnumerateArray().ToList();
            else _error = "Could not load the items.";
        }

        _loading = false;
    }

    /// <summary>
    /// Receipt and dispatch field names are paired in one call, such as vendorName and
    /// customerName. Entries whose value is null or whitespace are dropped, so a dispatch without a
    /// vehicleNo shows no Vehicle row.
    /// </summary>
    private IEnumerable<(string, string)> Facts(JsonElement d) => new (string, string)[]
    {
        (IsReceipt ? "Vendor" : "Customer", J.First(d, "vendorName", "customerName")),
        ("Date", Fmt.Date(J.Date(d, "documentDate"))),
        ("Order", J.First(d, "purchaseOrderNo", "salesOrderNo")),
        ("Status", J.First(d, "receiptStatus", "dispatchStatus")),
        ("Warehouse", J.Str(d, "warehouseName")),
        ("Transporter", J.Str(d, "transporterName")),
        ("Vehicle", J.Str(d, "vehicleNo")),
        ("LR number", J.Str(d, "lrnumber")),
        ("Notes", J.Str(d, "notes"))
    }.Where(f => !string.IsNullOrWhiteSpace(f.Item2)).Select(f => (f.Item1, f.Item2));

    // Share / Save the logistics PDF through the share sheet.
    private async Task ShareAsync()
    {
        // Guards against sharing before data has loaded or before the sheet reference exists.
        if (_d is not { } d || _share is null) return;
        var title = IsReceipt ? "Goods Receipt" : "Dispatch";
        // Falls back to the numeric Id when documentNo is missing, so the file name and title
        // always have a number.
        var no = J.Str(d, "documentNo", Id.ToString());

        // For a dispatch, lines is an empty list because _lines is only filled for receipts.
        var data = new
        {
            facts = Facts(d).Select(f => new { label = f.Item1, value = f.Item2 }).ToList(),
            lines = _lines.Select(l => new
            {
                product = J.Str(l, "productName"),
                received = J.Dec(l, "receivedQuantity"),
                accepted = J.Dec(l, "acceptedQuantity"),
                rejected = J.Dec(l, "rejectedQuantity")
            }).ToList()
        };

        // The PDF request is passed as a delegate, not awaited here, so ShareSheet decides when to
        // fetch the bytes. For title "Goods Receipt" and number GR-12, the file name becomes
        // Goods_Receipt_GR-12.pdf.
        await _share.OpenAsync(
            download: () => Api.PostForBytesAsync("api/report-center/pdf",
                new { title, reportNo = no, data }),
            fileName: $"{title.Replace(' ', '_')}_{no}.pdf",
            title: $"{title} {no}",
            message: $"Please find {title.ToLowerInvariant()} {no} dated {Fmt.Date(J.Date(d, "documentDate"))}.");
    }
}
