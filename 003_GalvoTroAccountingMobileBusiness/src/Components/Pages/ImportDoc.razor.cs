/*
 * Lets the user photograph or pick a bill, order or quote, sends it to the analysis service with
 * the selected document type, and keeps the returned draft so the user can correct it before
 * converting it into a real document. Each party or product change sends the whole draft back for
 * recalculation, and the returned draft replaces the local one. Creation is gated by Ready. When
 * the page is opened from an RFQ and the type is PurchaseQuotation, the draft stays linked to that
 * RFQ and the user is sent back there after creation. The _busy flag is raised around each service
 * call.
 */
using GalvoTro.Accounting.Model.DTOs.DocumentImport;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

/// <summary>
/// Scans a bill / order / vendor quote and turns it into a document.
/// </summary>
[Route("/import")]
public partial class ImportDoc
{
    /// <summary>
    /// Default type, which OnInitialized may replace with the query preset or with the first type
    /// the user is allowed.
    /// </summary>
    private string _type = "PurchaseInvoice";
    private ImportDraft? _draft;
    private bool _busy;
    private string? _error;
    private string? _pickedPartyName;

    [SupplyParameterFromQuery(Name = "type")] public string? PresetType { get; set; }
    [SupplyParameterFromQuery(Name = "rfq")] public int? RfqId { get; set; }
    [SupplyParameterFromQuery(Name = "vendor")] public int? RfqVendorId { get; set; }

    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AccessService Access { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private IQuotationHttpService Api { get; set; } = default!;

    /// <summary>
    /// Counts lines whose ProductId is null or not positive. For example, lines with ProductId 5,
    /// null and 0 give 2. It is 0 when there is no draft.
    /// </summary>
    private int _unmatched => _draft?.Lines.Count(l => (l.ProductId ?? 0) <= 0) ?? 0;
    private bool Ready => _draft is { PartyId: > 0 } && (_draft.Lines.Count > 0)
        && _unmatched == 0 && !_draft.Issues.Any(i => i.Severity == "Error");
    /// <summary>
    /// Uses the draft's type once a draft exists, otherwise the selected type. An unknown key
    /// yields "document".
    /// </summary>
    private string TypeLabel => Types.FirstOrDefault(t => t.Key == (_draft?.DocumentType ?? _type))?.Label.ToLowerInvariant() ?? "document";

    private static readonly TypeOpt[] Types =
    [
        new("PurchaseInvoice", "Purchase bill"),
        new("PurchaseQuotation", "Vendor quote"),
        new("PurchaseOrder", "Purchase order"),
        new("SalesOrder", "Sales order"),
        new("SalesInvoice", "Sales invoice"),
    ];

    private sealed record TypeOpt(string Key, string Label);

    protected override void OnInitialized()
    {
        // A preset is taken only if it is a known import type, and it is still subject to the
        // permission check on the next line.
        if (PresetType is not null && ImportDocumentTypes.All.Contains(PresetType)) _type = PresetType;
        if (!Allowed(_type)) _type = Types.First(t => Allowed(t.Key)).Key;
    }

    /// <summary>
    /// Purchase types need the "purchases" permission and all other types need "sales".
    /// </summary>
    private bool Allowed(string key) => ImportDocumentTypes.IsPurchase(key) ? Access.Can("purchases") : Access.Can("sales");

    private async Task TakePhotoAsync()
    {
        try
        {
            var photo = await MediaPicker.Default.CapturePhotoAsync();
            // A null photo means the user cancelled, so nothing is analyzed.
            if (photo is not null) await AnalyzeAsync(photo);
        }
        catch (Exception e) { _error = "The camera could not be opened: " + e.Message; }
    }

    private async Task PickFileAsync()
    {
        try
        {
            // The filters differ by platform: MIME types on Android, uniform type identifiers on
            // iOS and Mac Catalyst, and file extensions on WinUI.
            var types = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
            {
                { DevicePlatform.Android, new[] { "application/pdf", "image/*" } },
                { DevicePlatform.iOS, new[] { "com.adobe.pdf", "public.image" } },
                { DevicePlatform.WinUI, new[] { ".pdf", ".png", ".jpg", ".jpeg", ".webp" } },
                { DevicePlatform.MacCatalyst, new[] { "com.adobe.pdf", "public.image" } },
            });
            var file = await FilePicker.Default.PickAsync(new PickOptions { PickerTitle = "Choose a bill or order", FileTypes = types });
            if (file is not null) await AnalyzeAsync(file);
        }
        catch (Exception e) { _error = "The file could not be opened: " + e.Message; }
    }

    private async Task AnalyzeAsync(FileResult file)
    {
        // Clears any earlier error so a new attempt starts clean.
        _busy = true; _error = null;
        try
        {
            await using var ms = new MemoryStream();
            await using (var s = await file.OpenReadAsync()) await s.CopyToAsync(ms);
            // The size is checked only after the whole file is copied into memory. The limit is
            // 12,582,912 bytes, and a file of exactly that size passes.
            if (ms.Length > 12 * 1024 * 1024) { _error = "The file is larger than 12 MB."; return; }

            // Falls back to application/octet-stream when the platform reports no content type.
            var result = await Api.AnalyzeDocumentAsync(ms.ToArray(), file.FileName, file.ContentType ?? "application/octet-stream", _type);
            if (result.Success && result.Data is not null)
            {
                _draft = result.Data;
                // Started from an RFQ: keep it linked so the quote lands back there.
                if (RfqId is > 0 && _type == "PurchaseQuotation")
                {
                    _draft.RfqId = RfqId;
                    if (RfqVendorId is > 0)
                    {
                        // The preset vendor is recorded as a manual match and the draft is
                        // recalculated. If recalculation fails, the analyzed draft with the party
                        // set is kept.
                        _draft.PartyId = RfqVendorId;
                        _draft.PartyMatchedBy = "Manual";
                        var r = await Api.RecalculateImportAsync(_draft);
                        if (r.Success && r.Data is not null) _draft = r.Data;
                    }
                }
            }
            else _error = string.IsNullOrWhiteSpace(result.Message) ? "The document could not be read." : result.Message;
        }
        finally { _busy = false; }
    }

    private async Task CreateAsync()
    {
        // Repeats the Ready gate so a call made while the draft is incomplete does nothing.
        if (_draft is null || !Ready) return;
        _busy = true;
        var result = await Api.ConvertImportAsync(_draft);
        _busy = false;
        if (!result.Success || result.Data is null)
        {
            Toasts.Error(string.IsNullOrWhiteSpace(result.Message) ? "Could not create the document." : result.Message);
            return;
        }

        // A vendor quote scanned from an RFQ returns to that RFQ.
        if (RfqId is > 0 && result.Data.DocumentType == "PurchaseQuotation")
        {
            Toasts.Success(result.Data.DocumentNo + " added to the RFQ");
            _draft = null;
            Nav.NavigateTo($"/rfq/{RfqId}");
            return;
        }

        Toasts.Success(result.Data.DocumentNo + " created");
        // Any type not listed here, including a quote not started from an RFQ, has no route and
        // leads to /home.
        var route = result.Data.DocumentType switch
        {
            "PurchaseInvoice" => "purchase-invoice",
            "PurchaseOrder" => "purchase-order",
            "SalesOrder" => "sales-order",
            "SalesInvoice" => "sales-invoice",
            _ => null,
        };
        _draft = null;
        if (route is not null) Nav.NavigateTo($"/doc/{route}/{result.Data.DocumentId}");
        else Nav.NavigateTo("/home");
    }

    /// <summary>
    /// OnPartyAsync reads this name, so the name it applies is whatever this callback stored last.
    /// </summary>
    private void OnPartyPicked(LookupItem? item) => _pickedPartyName = item?.Name;

    private async Task OnPartyAsync(int? id)
    {
        if (_draft is null) return;
        _draft.PartyId = id;
        // Clearing the party also clears its name and marks the match as "None".
        _draft.PartyName = id is null ? null : (_pickedPartyName ?? _draft.PartyName);
        _draft.PartyMatchedBy = id is null ? "None" : "Manual";
        await RecalcAsync();
    }

    private async Task OnItemAsync(ImportDraftLine line, int? productId)
    {
        // The line is changed in place, so the new product remains even if the recalculation below
        // fails.
        line.ProductId = productId;
        await RecalcAsync();
    }

    private async Task RecalcAsync()
    {
        if (_draft is null) return;
        _busy = true;
        var result = await Api.RecalculateImportAsync(_draft);
        _busy = false;
        // On failure the locally edited draft stays and only a toast reports the error.
        if (result.Success && result.Data is not null) _draft = result.Data;
        else Toasts.Error(string.IsNullOrWhiteSpace(result.Message) ? "Could not update the document." : result.Message);
    }

    private async Task AutoCreateAsync()
    {
        if (_draft is null) return;
        _busy = true;
        // Asks the service to create both the missing party and the missing products.
        var result = await Api.CreateMissingAsync(new CreateMissingRequest { Draft = _draft, CreateParty = true, CreateProducts = true });
        _busy = false;
        if (!result.Success || result.Data is null)
        {
            Toasts.Error(string.IsNullOrWhiteSpace(result.Message) ? "Could not add the missing records." : result.Message);
            return;
        }
        _draft = result.Data.Draft;
        // Shows at most three created names. For five records, the first three are followed by
        // "…".
        Toasts.Success(result.Data.Created.Count == 0
            ? "Nothing was missing."
            : $"Added: {string.Join(", ", result.Data.Created.Take(3))}" + (result.Data.Created.Count > 3 ? "…" : ""));
    }

    private void Reset()
    {
        // Returns the page to the capture step while keeping the selected type.
        _draft = null;
        _error = null;
    }
}
