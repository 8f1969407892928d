/*
 * Drives a point-of-sale UPI payment. It creates a server-side collection for the current amount,
 * shows a QR image for it, and polls the server until the collection turns Verified; the cashier
 * can also upload a proof picture instead. A collection belongs to one amount only, so when Amount
 * changes the old one is dropped, and it is cancelled on the server if it is still Awaiting and
 * was not taken. With auto-confirm on, creation starts 700 ms after the amount settles. Take hands
 * the collection id to the caller and stops polling, and after that a drop no longer cancels the
 * collection.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.DTOs.Upi;
using GalvoTro.Accounting.Model.Pos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

public partial class UpiPayBox : ComponentBase, IAsyncDisposable
{
    [Inject] private IUpiHttpService Upi { get; set; } = default!;

    [Parameter, EditorRequired] public PosSessionDto Session { get; set; } = default!;
    [Parameter] public decimal Amount { get; set; }
    [Parameter] public string Purpose { get; set; } = "Counter";
    [Parameter] public int? CustomerId { get; set; }
    [Parameter] public string? Note { get; set; } = "";

    [Parameter] public EventCallback<string> OnUtr { get; set; }
    [Parameter] public EventCallback OnVerified { get; set; }

    /// <summary>
    /// The server collection, which counts only while madeFor equals Amount; the public getters and
    /// QrImage both check this.
    /// </summary>
    private UpiCollectionDto? current;
    /// <summary>
    /// The amount the collection was requested for. It is recorded from a value captured before the
    /// create call, so an Amount change during the request leaves the two unequal.
    /// </summary>
    private decimal madeFor;
    private bool busy;
    /// <summary>
    /// Set by Take. It stops a pending auto-create and keeps DropAsync from cancelling the
    /// collection on the server.
    /// </summary>
    private bool taken;
    /// <summary>
    /// Makes VerifiedAsync fire OnVerified once per collection; it is reset when a collection is
    /// made or dropped.
    /// </summary>
    private bool announced;
    /// <summary>
    /// Set when creation fails, so QrImage falls back to a locally built pay link even with
    /// auto-confirm on.
    /// </summary>
    private bool makeFailed;
    private bool disposed;
    private string? error;
    /// <summary>
    /// The link that qrData was rendered from; the image is rebuilt only when the link changes.
    /// </summary>
    private string? qrFor;
    private string? qrData;
    private CancellationTokenSource? watch;
    /// <summary>
    /// Serializes EnsureAsync so overlapping callers cannot create two collections for one amount.
    /// </summary>
    private readonly SemaphoreSlim making = new(1, 1);

    /// <summary>
    /// Null when there is no collection or it was made for another amount, e.g. created at 250
    /// while Amount is now 300.
    /// </summary>
    public int? CollectionId => current is not null && madeFor == Amount ? current.Id : null;
    public bool IsVerified => current?.Status == "Verified" && madeFor == Amount;

    public int? Take()
    {
        var id = CollectionId;
        if (id is not null)
        {
            taken = true;
            watch?.Cancel();
        }
        return id;
    }

    private string? QrImage
    {
        get
        {
            // Prefers the server's pay link. With auto-confirm on and no failure, it waits with
            // null for the server collection; otherwise it builds a static link from the session's
            // UPI details.
            var link = current?.PayLink is { } l && madeFor == Amount
                ? l
                : (Session.UpiAutoConfirm && !makeFailed ? null
                   : PosUpi.Link(Session.UpiId, Session.UpiName, Amount, Note, Session.UpiMerchantCode));
            if (link is null)
                return current?.Status == "Verified" ? qrData : null;
            if (link != qrFor)
            {
                qrFor = link;
                qrData = PosUpi.QrImage(link);
            }
            return qrData;
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // Dropping first makes the check below see no collection, so a new one is scheduled for
        // the new amount.
        if (current is not null && madeFor != Amount) await DropAsync();
        // Fire-and-forget, and every parameter set may start one; the pause and the amount check
        // in MakeAfterPauseAsync let through only calls whose amount still stands.
        if (Session.UpiAccountId is not null && Session.UpiAutoConfirm && Amount > 0 && current is null)
            _ = MakeAfterPauseAsync(Amount);
    }

    private async Task MakeAfterPauseAsync(decimal amount)
    {
        await Task.Delay(700);
        // Debounce: typing 1, 12 and 120 within 700 ms starts three calls, and only the one for
        // 120 still matches Amount when it wakes.
        if (amount != Amount || taken || current is not null || disposed) return;
        // Runs on the renderer's context because EnsureAsync changes component state.
        await InvokeAsync(async () =>
        {
            await EnsureAsync();
            StateHasChanged();
        });
    }

    private async Task<bool> EnsureAsync()
    {
        await making.WaitAsync();
        try
        {
            // A second caller waiting on the semaphore returns here once the first has created the
            // collection.
            if (current is not null && madeFor == Amount) return true;
            // Captured so madeFor records the amount actually sent, even if Amount changes while
            // the request is out.
            var amount = Amount;
            var res = await Upi.CreateAsync(new CreateUpiCollectionRequest
            {
                Amount = amount, Purpose = Purpose, CustomerId = CustomerId,
                UpiAccountId = Session.UpiAccountId, Note = Note
            });
            if (!res.Success || res.Data is null) { error = res.Message; makeFailed = true; return false; }
            current = res.Data;
            madeFor = amount; error = null; makeFailed = false; taken = false; announced = false;
            if (Session.UpiAutoConfirm)
            {
                // Only one watcher runs at a time: the previous collection's poll is cancelled
                // first.
                watch?.Cancel();
                watch = new CancellationTokenSource();
                _ = WatchAsync(current.Id, watch.Token);
            }
            return true;
        }
        finally { making.Release(); }
    }

    private async Task WatchAsync(int id, CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                // Polls every 3 seconds. Failed or unverified replies just wait for the next round
                // until cancelled.
                await Task.Delay(TimeSpan.FromSeconds(3), ct);
                var res = await Upi.GetAsync(id, ct);
                if (ct.IsCancellationRequested || !res.Success || res.Data is null) continue;
                if (res.Data.Status != "Verified") continue;
                // The new status is applied and announced on the renderer context, then polling
                // stops.
                await InvokeAsync(async () => { current = res.Data; await VerifiedAsync(); StateHasChanged(); });
                return;
            }
        }
        catch (OperationCanceledException) { }
        catch (ObjectDisposedException) { }
    }

    private async Task VerifiedAsync()
    {
        if (announced || current?.Status != "Verified") return;
        announced = true;
        // OnUtr fires only when the server supplied a UTR, and before OnVerified.
        if (current.Utr is { } utr) await OnUtr.InvokeAsync(utr);
        await OnVerified.InvokeAsync();
    }

    private async Task AttachAsync(InputFileChangeEventArgs e)
    {
        error = null;
        // 5 * 1024 * 1024 = 5,242,880 bytes, and the same limit is passed to OpenReadStream.
        if (e.File.Size > 5 * 1024 * 1024)
        {
            error = "The picture is larger than 5 MB.";
            return;
        }
        busy = true;
        try
        {
            // Creates the collection on demand, so proof can be attached even without
            // auto-confirm; a create failure leaves its message in error.
            if (!await EnsureAsync()) return;
            using var memory = new MemoryStream();
            await using (var stream = e.File.OpenReadStream(5 * 1024 * 1024))
                await stream.CopyToAsync(memory);
            var add = await Upi.AddProofAsync(current!.Id, memory.ToArray(), e.File.Name,
                e.File.ContentType);
            if (!add.Success || add.Data is null) { error = add.Message; return; }
            current = add.Data;
            if (current.Utr is { } utr) await OnUtr.InvokeAsync(utr);
            await VerifiedAsync();
        }
        catch (IOException)
        {
            error = "The picture could not be read. Try again.";
        }
        finally
        {
            busy = false;
        }
    }

    private async Task DropAsync()
    {
        watch?.Cancel();
        // The old state is captured before clearing, so the server cancel is decided on it while
        // the component already shows no collection.
        var old = current;
        var was = taken;
        current = null;
        taken = false;
        announced = false;
        if (old is not null && !was && old.Status == "Awaiting")
            await Upi.CancelAsync(old.Id);
    }

    public async ValueTask DisposeAsync()
    {
        // Keeps a pending MakeAfterPauseAsync from creating a collection after disposal.
        disposed = true;
        // Exceptions from a torn-down connection or cancellation during the cancel call are
        // ignored so disposal still completes.
        try { await DropAsync(); }
        catch (Exception ex) when (ex is JSDisconnectedException or OperationCanceledException or ObjectDisposedException or InvalidOperationException) { }
        watch?.Dispose();
    }
}
