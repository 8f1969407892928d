/*
 * Exercises the POS catalog cache and the offline bill queue over the fake Api with a signed-in
 * device. PosCatalog downloads all catalog pages in the background after StartAsync, searches by
 * words and codes, and saves a copy that a new instance reads back. PosOfflineQueue numbers bills,
 * syncs them one at a time, keeps rejected ones, and writes its list to a JSON file that Load
 * reads back and sets aside when unreadable.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace BusinessApp.Tests;

public class PosTests
{
    static object Product(int id, string name, string code, string? barcode = null) =>
        new { id, name, code, barcode, taxPercent = 5, rate = 10, options = Array.Empty<object>() };

    [Fact]
    public async Task Catalog_downloads_every_page_and_finds_by_words_and_codes()
    {
        var (auth, api) = await Device.SignedInAsync();
        // Page 1 returns two products and reports 2 pages. Any other page returns the third
        // product, so the catalog must go on to page 2 to hold all three.
        Api.On("GET /api/Pos/products/catalog", r => r.Query.Contains("page=1&")
            ? (200, Api.Paged([Product(1, "Basmati Rice 5kg", "RICE5"), Product(2, "Rice Bran Oil", "OIL1")], 1, 2))
            : (200, Api.Paged([Product(3, "Brown Rice", "RICE2", "8901234567890")], 2, 2)));
        var catalog = new PosCatalog(new PosHttpService(api), auth);

        await catalog.StartAsync();
        // StartAsync can return before the download ends. The loop polls Refreshing for at most
        // 250 x 20 ms, which is 5 seconds.
        for (int i = 0; i < 250 && catalog.Refreshing; i++) await Task.Delay(20);

        Assert.Equal(3, catalog.Count);
        // Both words must match, ignoring case and extra spaces. Only the product whose name has
        // both "rice" and "brown" qualifies.
        Assert.Equal(["Brown Rice"], catalog.Search("RICE  brown").Select(p => p.Name));
        Assert.Equal(["Rice Bran Oil", "Basmati Rice 5kg", "Brown Rice"], catalog.Search("rice").Select(p => p.Name));
        // Exact matches a full barcode as well as a code.
        Assert.Equal(3, catalog.Exact("8901234567890")!.Id);
        Assert.Empty(catalog.Search("  "));

        // A failed page keeps the complete copy already held, and the cached file serves a restart.
        Api.On("GET /api/Pos/products/catalog", 500, "");
        // A 500 during refresh must leave the three products already held in place.
        await catalog.RefreshAsync();
        Assert.Equal(3, catalog.Count);
        var restarted = new PosCatalog(new PosHttpService(api), auth);
        // The new instance serves the three products from the saved copy, even though every
        // catalog request now fails.
        await restarted.StartAsync();
        Assert.Equal(3, restarted.Count);
    }

    [Fact]
    public async Task Offline_bills_sync_in_order_keeping_rejected_and_stopping_when_offline()
    {
        var (auth, api) = await Device.SignedInAsync();
        var queue = new PosOfflineQueue(new PosHttpService(api), auth);
        queue.Load();
        foreach (var id in new[] { "a", "b", "c" })
        {
            // Each queued bill takes the next temporary number for counter C1 as its bill number.
            queue.Enqueue(new CreatePosBillRequest { ClientRequestId = id, Notes = id },
                new PosBillResponse { BillNo = queue.NextTempNo("C1") });
        }
        // Temporary numbers run OFF-C1- followed by a three-digit sequence from 001.
        Assert.Equal(["OFF-C1-001", "OFF-C1-002", "OFF-C1-003"], queue.Bills.Select(b => b.TempNo));

        Api.On("POST /api/Pos/bills", r =>
            r.Body.Contains("\"notes\":\"a\"") ? (200, Api.Ok(new { billNo = "B-1" }))
            : r.Body.Contains("\"notes\":\"b\"") ? (400, new { success = false, message = "Session closed" })
            : (503, ""));

        // Bill a is accepted and removed, and bill b gets a 400 and stays as Rejected with the
        // server's message. Bill c gets a 503, and the test expects the run to stop there with c
        // still pending. SyncOutcome(1, 1, true) is the result the test expects for that run.
        var outcome = await queue.SyncAsync();

        Assert.Equal(new SyncOutcome(1, 1, true), outcome);
        // Every bill the queue posts is marked fromOfflineQueue true.
        Assert.All(Api.Calls.Where(c => c.Path == "/api/Pos/bills"), c => Assert.Contains("\"fromOfflineQueue\":true", c.Body));
        Assert.Equal(["b", "c"], queue.Bills.Select(b => b.Id));
        Assert.Equal(("Rejected", "Session closed"), (queue.Bills[0].Status, queue.Bills[0].Error));
        Assert.Equal(1, queue.PendingCount);

        // What is left survives a restart, and a retried bill goes back to pending.
        var again = new PosOfflineQueue(new PosHttpService(api), auth);
        again.Load();
        // Retry puts rejected bill b back to pending under session 42, giving 2 pending. Numbering
        // then continues at 004 after the three numbers already issued, even though bill a was
        // removed.
        again.Retry("b", 42);
        Assert.Equal(2, again.PendingCount);
        Assert.Equal(42, again.Bills[0].Request.SessionId);
        Assert.Equal("OFF-C1-004", again.NextTempNo("C1"));

        // A file that no longer reads is set aside whole, not overwritten by the next save.
        string folder = Microsoft.Maui.Storage.FileSystem.AppDataDirectory;
        // A truncated JSON list written where this company's queue file lives.
        File.WriteAllText(Path.Combine(folder, "pos-offline-7.json"), "{\"bills\":[");
        new PosOfflineQueue(new PosHttpService(api), auth).Load();
        // Load is expected to move the unreadable file aside under a name ending in .bad, with its
        // content unchanged.
        Assert.Equal("{\"bills\":[", File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "pos-offline-7.json.*.bad"))));
    }
}
