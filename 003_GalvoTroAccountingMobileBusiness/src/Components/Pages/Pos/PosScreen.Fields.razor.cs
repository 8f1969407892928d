using System.Text.RegularExpressions;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

/// <summary>
/// POS sale screen (phones & tablets).
/// Scan or pick from tiles → cart → pay (single / split: cash,
/// card, UPI, bank, wallet and on-account, each with its reference) →
/// receipt (print / WhatsApp / PDF) → next.
/// Held bills can also live on this device and sales are queued for sync.
/// </summary>
public partial class PosScreen : IAsyncDisposable
{
    // The visible mode ("" = cashier).
    private string _lastMode = "";

    // Start-of-day: the tills and the opening cash entered for them.
    private List<PosCounterDto> _counters = [];
    /// <summary>
    /// The opening cash is held as text like the other entry fields, and starts at "0" rather than
    /// empty so an untouched field still carries a number.
    /// </summary>
    private string _openCash = "0";

    // The scan→cart→pay model.
    private readonly PosCart _cart = new();

    private string _query = "";
    private List<PosProductDto> _sugg = [];

    // Keypad entry for both qty and cash (digits + dot).
    private string _valueText = "";

    // "New product" mini-form.
    private string _niName = "";
    private string _niRate = "";
    private string _niMrp = "";
    private string _niBarcode = "";
    private string _niTax = "";
    private List<PosLookupItem> _taxOptions = [];

    // New-customer mini-form.
    private string _ncName = "";
    private string _ncPhone = "";

    // The till's tiles + the in-till search results.
    private PosTilesResponse _tiles = new();
    private List<PosProductDto> _tileItems = [];

    // Due payment: mode, amount, reference and its idempotency key.
    private string _dueMode = "Cash";
    private string _dueAmount = "";
    private string _dueRef = "";
    private string _dueKey = "";

    // Cash at hand — Expense / Incoming, with its own idempotency key.
    private string _cashKind = "Expense";
    private string _cashHead = "";
    private string _cashAmount = "";
    private string _cashNote = "";
    private string _cashKey = "";

    // WhatsApp sheet.
    private string _waPhone = "";

    // Choose-from-stock popup qty.
    private decimal _chooseQty = 1m;

    // Take payment — the payment legs, the current entry and the customer finder.
    private readonly List<PosPaymentRequest> _legs = [];
    /// <summary>
    /// Every mode field (_payMode, _dueMode, _retMode) starts at "Cash", so cash is preselected
    /// until the cashier picks another mode.
    /// </summary>
    private string _payMode = "Cash";
    private string _amtText = "";
    private string _refText = "";
    private string _custQuery = "";
    private List<PosCustomerDto> _custResults = [];

    // Close bill: whole-bill discount.
    private string _discText = "";

    // Parked / Recent bills.
    private List<HeldRow> _heldRows = [];
    private List<RecentRow> _recentRows = [];

    // Sale return: qty per returnable line, the refund mode, the reason and the
    // idempotency key.
    private readonly Dictionary<int, decimal> _retQty = [];
    private string _retMode = "Cash";
    private string _retQtyText = "";
    private string _retReason = "";
    private string _retKey = "";

    // Delete / Reset confirmation word.
    private string _confirmText = "";

    // Shift sheet (X / Z) — the counted drawer cash.
    private string _counted = "";

    // Settings dialog — the Bluetooth printer this device prints to, the paper
    // width, and the footer line.
    private List<string> _printers = [];
    private string _setPrinter = "";
    /// <summary>
    /// The paper width starts at 80 until another width is chosen in the settings dialog.
    /// </summary>
    private int _setPaper = 80;
    private string _setFooter = "";

    // A leading quantity typed before a name ("2 * Red Apple" / "2x apple"):
    // captures the qty and the rest.
    private static readonly Regex QtyPrefix = new(
        @"^(\d+(?:\.\d+)?)\s*[*xX]\s*(.*)$", RegexOptions.Compiled);

    /// <summary>
    /// LocalId is nullable, so a parked bill can be listed with only its numeric Id.
    /// </summary>
    private sealed record HeldRow(int Id, string? LocalId, string Label,
        int Items, decimal Total, DateTime At);

    /// <summary>
    /// Error defaults to null, so a row built without it carries no error text. QueueId is
    /// nullable, so a row can exist with or without a queue entry.
    /// </summary>
    private sealed record RecentRow(int BillId, string? QueueId, string BillNo,
        string Customer, decimal Total, string Status, DateTime At, string? Error = null);
}
