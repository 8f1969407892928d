using System.Text.Json;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Bills made while the internet is down.
///
/// The cashier rings up the bill exactly as usual; it prints, and it waits here in a
/// local queue kept per company. Numbers come from the app rather than the server
/// (OFF-counter-NNN), so the receipt can be handed over immediately.
/// When the link is back, SyncAsync posts each pending one, oldest first. A server rejection
/// leaves the bill here flagged "Rejected" so the cashier sees it instead of it quietly vanishing.
///
/// Held bills made offline are kept here too, on this device only, and are never uploaded.
/// </summary>
public sealed class PosOfflineQueue
{
    private readonly IPosHttpService _api;
    private readonly AuthService _auth;
    private int? _companyId;
    /// <summary>
    /// Sync passes use this semaphore with a zero wait, so an overlapping call returns at once
    /// instead of queuing behind the running pass.
    /// </summary>
    private readonly SemaphoreSlim _sync = new(1, 1);
    private Store _store = new();

    public PosOfflineQueue(IPosHttpService api, AuthService auth)
    {
        _api = api;
        _auth = auth;
    }

    /// <summary>Raised whenever the queue changes so a page can refresh its badge/panel.</summary>
    public event Action? Changed;

    public IReadOnlyList<QueuedBill> Bills => _store.Bills;

    /// <summary>Bills held on this device while the link is down. Never uploaded.</summary>
    public IReadOnlyList<LocalHeldBill> Held => _store.Held;

    public int PendingCount => _store.Bills.Count(b => b.Status == "Pending");
    public int RejectedCount => _store.Bills.Count(b => b.Status == "Rejected");
    public int WaitingCount => _store.Bills.Count;

    /// <summary>
    /// Each company gets its own file. With no company the name has nothing between "pos-offline-"
    /// and ".json".
    /// </summary>
    private string PathFor(int? company) =>
        Path.Combine(FileSystem.AppDataDirectory, $"pos-offline-{company}.json");

    public void Load()
    {
        var c = _auth.CompanyId;
        // This skips the reload only when the company is unchanged and something is already in
        // memory. An empty store is read from disk again on every call.
        if (c == _companyId && (_store.Bills.Count + _store.Held.Count) > 0) return;
        _companyId = c;
        try
        {
            // Any read or parse failure moves the unreadable file aside and starts an empty store.
            _store = File.Exists(PathFor(c))
                ? JsonSerializer.Deserialize<Store>(File.ReadAllText(PathFor(c))) ?? new Store()
                : new Store();
        }
        catch
        {
            try { File.Move(PathFor(c), $"{PathFor(c)}.{DateTime.Now:yyyyMMddHHmmss}.bad"); } catch { }
            _store = new Store();
        }
        Changed?.Invoke();
    }

    private void Save()
    {
        // If the write fails, the in-memory store carries on and Changed is still raised.
        try { File.WriteAllText(PathFor(_companyId), JsonSerializer.Serialize(_store)); }
        catch { /* best effort; in-memory copy is still live */ }
        Changed?.Invoke();
    }

    /*-----------------------------------------------------------------------------------------------------------------
    Sequence for temporary bill numbers. It only ever counts up, and is saved before the number is handed out.
    -----------------------------------------------------------------------------------------------------------------*/
    public string NextTempNo(string counterCode)
    {
        // The sequence is saved before the number is returned, so a restart never hands the same
        // number out twice. The counter is shared by all counter codes of the company. For
        // example, TempSeq 7 with "C1" gives "OFF-C1-007", and 1000 gives "OFF-C1-1000".
        _store.TempSeq++;
        Save();
        return $"OFF-{counterCode}-{_store.TempSeq:000}";
    }

    public void Enqueue(CreatePosBillRequest request, PosBillResponse provisional)
    {
        _store.Bills.Add(new QueuedBill
        {
            Id = request.ClientRequestId ?? Guid.NewGuid().ToString("N"),
            TempNo = provisional.BillNo,
            CreatedOn = DateTime.Now,
            Request = request,
            Provisional = provisional,
        });
        Save();
    }

    /// <summary>Throws away a bad entry — use sparingly; the cashier decides.</summary>
    public void Discard(string id)
    {
        _store.Bills.RemoveAll(b => b.Id == id);
        Save();
    }

    /// <summary>
    /// Puts a stuck bill back in line for the next sync, optionally against the
    /// session that is open now.
    /// </summary>
    public void Retry(string id, int? sessionId)
    {
        var bill = _store.Bills.FirstOrDefault(b => b.Id == id);
        if (bill == null) return;
        bill.Status = "Pending";
        bill.Error = null;
        // This swaps in a copy of the request that carries the new session. Every other field is
        // kept.
        if (sessionId.HasValue) bill.Request = bill.Request with { SessionId = sessionId };
        Save();
    }

    /*-----------------------------------------------------------------------------------------------------------------
    Sitting cached for no-internet mode. Remembered only for the login it was made under - signing
    in as someone else must have to go online first.
    -----------------------------------------------------------------------------------------------------------------*/
    public void CacheSession(PosSessionDto? s)
    {
        _store.Session = s;
        // Clearing the session also clears its owner.
        _store.SessionOwner = s == null ? null : _auth.Session?.Username;
        Save();
    }

    public PosSessionDto? CachedSession(string? signInName)
    {
        var s = _store.Session;
        if (s == null || s.Status != "Open") return null;
        // A null sign-in name never matches. Names are compared ignoring case.
        return signInName != null
               && string.Equals(_store.SessionOwner, signInName, StringComparison.OrdinalIgnoreCase)
            ? s : null;
    }

    /// <summary>Walk-in the server found, remembered so offline bills match online ones.</summary>
    public void CacheWalkIn(PosCustomerDto? c)
    {
        // A null is ignored so that a failed lookup keeps the last walk-in known.
        if (c == null) return;
        _store.WalkIn = c;
        Save();
    }

    public PosCustomerDto? CachedWalkIn() => _store.WalkIn;

    public void AddHeld(LocalHeldBill h)
    {
        _store.Held.Add(h);
        Save();
    }

    public void RemoveHeld(string id)
    {
        _store.Held.RemoveAll(h => h.Id == id);
        Save();
    }

    /// <summary>
    /// Posts the pending bills, oldest first. A transient failure stops the pass and reports
    /// the link as offline; a rejected bill stays here flagged so the cashier sees it.
    /// </summary>
    public async Task<SyncOutcome> SyncAsync()
    {
        // If a pass is already running, this returns zero counts and reports online.
        if (!await _sync.WaitAsync(0)) return new SyncOutcome(0, 0, false);
        int ok = 0, rejected = 0; bool offline = false;
        try
        {
            // This is a snapshot, because the loop removes accepted bills from the live list.
            foreach (var bill in _store.Bills.Where(x => x.Status == "Pending").OrderBy(x => x.CreatedOn).ToList())
            {
                // Transient failures also count as attempts.
                bill.Attempts++;
                // The offline flag goes on a copy. The stored request is left as it was.
                var outcome = await _api.CreateBillAsync(bill.Request with { FromOfflineQueue = true });
                if (outcome.Success)
                {
                    _store.Bills.Remove(bill);
                    ok++;
                    // Saving after each accepted bill keeps it from being posted again if the app
                    // stops mid-pass.
                    Save();
                }
                else
                {
                    // This bill stays Pending, and so do all the later ones in their order, for
                    // the next pass.
                    if (outcome.IsTransient)
                    {
                        offline = true;
                        Save();
                        break;
                    }
                    // A rejection does not stop the pass. The remaining bills are still tried.
                    bill.Status = "Rejected";
                    bill.Error = outcome.Message;
                    rejected++;
                    Save();
                }
            }
        }
        finally { _sync.Release(); }
        return new SyncOutcome(ok, rejected, offline);
    }

    /// <summary>
    /// This is the whole shape of the per-company JSON file. Renaming a property changes its key in
    /// files already saved.
    /// </summary>
    private sealed class Store
    {
        public int TempSeq { get; set; }
        public PosSessionDto? Session { get; set; }
        public string? SessionOwner { get; set; }
        public PosCustomerDto? WalkIn { get; set; }
        public List<QueuedBill> Bills { get; set; } = new();
        public List<LocalHeldBill> Held { get; set; } = new();
    }
}
