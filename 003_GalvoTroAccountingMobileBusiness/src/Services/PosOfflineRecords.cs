using System.Text.Json;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Outcome of one drain pass over the queue.</summary>
public sealed record SyncOutcome(int Synced, int Rejected, bool StillOffline);

/// <summary>
/// A sale captured while the connection was down: the cart, the chosen payment, and the
/// provisional number given to the cashier so it could be handed over and printed.
/// </summary>
public sealed class QueuedBill
{
    public string Id { get; set; } = "";
    /// <summary>
    /// The provisional number the cashier handed over and printed while the sale was offline.
    /// </summary>
    public string TempNo { get; set; } = "";
    public CreatePosBillRequest Request { get; set; } = new();
    public PosBillResponse Provisional { get; set; } = new();
    public string Status { get; set; } = "Pending";
    public string? Error { get; set; }
    public int Attempts { get; set; }
    public DateTime CreatedOn { get; set; }
}

/// <summary>
/// A cart the cashier set aside without paying — the morning regular while ten people are in
/// line. Held locally, because the app has to open a cart offline and because a hold that
/// vanished with the tab would be the one that got forgotten.
/// </summary>
public sealed class LocalHeldBill
{
    /// <summary>
    /// Generated at construction, so every hold has its own key; "N" gives 32 hex digits with no
    /// hyphens.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string? Label { get; set; }
    public string CartJson { get; set; } = "";
    public int ItemCount { get; set; }
    public decimal EstimatedTotal { get; set; }
    /// <summary>
    /// Local time of the device.
    /// </summary>
    public DateTime CreatedOn { get; set; } = DateTime.Now;
}
