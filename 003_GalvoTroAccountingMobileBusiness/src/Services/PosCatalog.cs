using System.Text.Json;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Pos;
using M = GalvoTro.Accounting.Model.Pos;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The cashier's local copy of the product catalogue, held in memory and mirrored to disk.
/// POS runs on this copy: a barcode resolves without a round trip, and so does a query once the
/// store opens — the server only answers the keystrokes that land before the catalogue arrives.
/// <para>
/// Tiles are loaded separately on every tile navigation rather than folded into this refresh, so
/// a category the catalogue hasn't reached yet still opens instantly. The catalogue is a fill-in
/// behind search, not a separate set of offline facts.
/// </para>
/// </summary>
public sealed class PosCatalog
{
    private readonly IPosHttpService _api;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private List<PosProductDto> _items = [];
    private Dictionary<string, PosProductDto> _exact = new(StringComparer.OrdinalIgnoreCase);
    private string[] _haystack = [];
    private readonly AuthService _auth;
    private int? _companyId;
    private PosTilesResponse? _tiles;

    public PosCatalog(IPosHttpService api, AuthService auth)
    {
        _api = api;
        _auth = auth;
    }

    /// <summary>Fires after a refresh lands, so a search in flight can redo itself.</summary>
    public event Action? Changed;

    public int Count => _items.Count;
    public DateTime? LoadedOn { get; private set; }
    public bool Refreshing { get; private set; }

    /// <summary>
    /// The catalogue belongs to one store. Cached on disk per company; the in-memory copy is
    /// keyed to the company it was loaded for and thrown away when that changes. If a new store
    /// has no cache yet, the dropdown is empty until the refresh below completes — which it does
    /// immediately when online, and not at all when there is nothing to download from.
    /// </summary>
    private string CachePath =>
        Path.Combine(FileSystem.AppDataDirectory, $"pos-catalog-{_companyId}.json");

    /// <summary>
    /// Whoever owns this may be constructed before login — the service is a singleton, but a
    /// company exists only once someone has signed in. So the caller tells us it is time to
    /// start, rather than this inferring it at construction.
    /// </summary>
    public async Task StartAsync()
    {
        // On a company switch the old store's items and lookups are emptied, and CachePath now
        // names the new company's file.
        if (_companyId != _auth.CompanyId)
        {
            _companyId = _auth.CompanyId;
            _items = [];
            Index();
        }

        // The disk copy is read only into an empty catalogue, so an in-memory copy from this
        // session is never replaced by an older file.
        if (_items.Count == 0 && File.Exists(CachePath))
        {
            try
            {
                var cached = JsonSerializer.Deserialize<List<PosProductDto>>(
                    await File.ReadAllTextAsync(CachePath));
                if (cached is { Count: > 0 })
                {
                    _items = cached;
                    Index();
                    // The file's write time reflects when that catalogue was fetched, not when it
                    // was read back.
                    LoadedOn = File.GetLastWriteTime(CachePath);
                    Changed?.Invoke();
                }
            }
            catch
            {
            }
        }

        // Not awaited: the caller gets control back once the cache is loaded, and the download
        // carries on in the background.
        _ = RefreshAsync();
    }

    /// <summary>
    /// Pages the catalogue off the server and swaps it in whole. A failed page aborts the whole
    /// thing: a half-done replacement is worse than the old one, because the old one was complete.
    /// </summary>
    public async Task RefreshAsync()
    {
        // A zero timeout never waits: if a refresh is already running, this call returns at once
        // instead of queueing a second download behind it.
        if (!await _gate.WaitAsync(0)) return;
        var company = _companyId;

        try
        {
            Refreshing = true;
            Changed?.Invoke();

            var all = new List<PosProductDto>();
            for (var page = 1;; page++)
            {
                var result = await _api.GetCatalogPageAsync(page);
                // Returning here leaves _items as it was, and the finally block still clears
                // Refreshing and releases the gate.
                if (!result.Success) return;

                all.AddRange(result!.Data);
                if (!result.HasNext) break;
            }

            // Pages fetched for a store that is no longer signed in are dropped.
            if (company != _companyId) return;

            // Index must follow every assignment of _items, because Search reads _haystack[i]
            // alongside _items[i] and relies on both lists having the same order and length.
            _items = all;
            Index();
            LoadedOn = DateTime.Now;

            try
            {
                await File.WriteAllTextAsync(CachePath, JsonSerializer.Serialize(all));
            }
            catch
            {
                // The cache is an optimisation — its failure cannot make the copy in memory wrong.
            }
        }
        finally
        {
            Refreshing = false;
            _gate.Release();
            Changed?.Invoke();
            if (company != _companyId) _ = RefreshAsync();
        }
    }

    /// <summary>
    /// Folds a product created in the store into the running catalogue, without waiting for the
    /// next refresh — that refresh is an hour away, and the item has to be sellable now.
    /// </summary>
    public async Task AddAsync(PosProductDto product)
    {
        // Any entry with the same Id is dropped first, so adding a product twice replaces it
        // rather than duplicating it.
        _items = [.. _items.Where(p => p.Id != product.Id), product];
        Index();
        Changed?.Invoke();

        try
        {
            await File.WriteAllTextAsync(CachePath, JsonSerializer.Serialize(_items));
        }
        catch
        {
            // The cache is an optimisation — its failure cannot make the copy in memory wrong.
        }
    }

    private string TilesPath =>
        Path.Combine(FileSystem.AppDataDirectory, $"pos-tiles-{_companyId}.json");

    /// <summary>
    /// Tiles are read on every tile navigation, not on the catalogue's hourly sync — so a new
    /// category or product is on the tiles the next time the cashier opens them, and falls back
    /// to the last good read when there's no connection.
    /// </summary>
    public async Task<PosTilesResponse> LoadTilesAsync()
    {
        // Same company check as StartAsync, so TilesPath and _items belong to the signed-in store.
        if (_companyId != _auth.CompanyId)
        {
            _companyId = _auth.CompanyId;
            _items = [];
            Index();
        }

        var response = await _api.GetTilesAsync();
        if (response.Success && response.Data is not null)
        {
            // Products are stripped before caching; Tiles resolves the ids against the catalogue
            // instead.
            _tiles = response.Data with { Products = [] };
            try
            {
                await File.WriteAllTextAsync(TilesPath, JsonSerializer.Serialize(_tiles));
            }
            catch
            {
            }
        }
        else if (File.Exists(TilesPath))
        {
            try
            {
                var json = await File.ReadAllTextAsync(TilesPath);
                _tiles = JsonSerializer.Deserialize<PosTilesResponse>(json);
            }
            catch
            {
            }
        }

        return _tiles ?? new PosTilesResponse();
    }

    /// <summary>
    /// Tiles for a category, or — without one — the Favourites + Top pool held by the central
    /// catalogue and resolved here against its product list.
    /// </summary>
    public List<PosProductDto> Tiles(PosTilesResponse tiles, int? categoryId, int take = 40)
    {
        if (categoryId is { } id)
        {
            return _items.Where(p => p.CategoryId == id)
                .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .Take(take)
                .ToList();
        }

        var byId = _items.ToDictionary(p => p.Id);
        // Favourites come before top sellers, and Distinct keeps an id's first position. Ids the
        // catalogue doesn't hold yet are skipped.
        var picked = tiles.FavouriteIds.Concat(tiles.TopIds).Distinct()
            .Where(byId.ContainsKey).Select(id => byId[id]).Take(take).ToList();

        // Short pools are padded alphabetically from the rest: with 12 picked and take 40, 28 more
        // are added.
        if (picked.Count < take)
        {
            var used = picked.Select(p => p.Id).ToHashSet();
            picked.AddRange(_items.Where(p => !used.Contains(p.Id))
                .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .Take(take - picked.Count));
        }

        return picked;
    }

    /// <summary>
    /// Rebuilds the exact-code lookup and the lower-cased search text of every item.
    /// </summary>
    private void Index()
    {
        _exact = new Dictionary<string, PosProductDto>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in _items)
        {
            // TryAdd keeps the first claim, so a code shared by two items resolves to the earlier
            // one in the list.
            foreach (var code in new[] { p.Barcode, p.Sku, p.Code })
            {
                if (!string.IsNullOrWhiteSpace(code)) _exact.TryAdd(code.Trim(), p);
            }
        }

        // An option's barcode is searchable too, so a case's sticker finds its product.
        _haystack = _items.Select(p =>
            $"{p.Name} {p.Code} {p.Barcode} {p.Sku} {string.Join(' ', p.Options.Select(o => o.Barcode))}"
                .ToLowerInvariant()).ToArray();
    }

    /// <summary>A stored product whose own key is this code — either carrier, or its SKU.</summary>
    public PosProductDto? Exact(string code)
        => _exact.TryGetValue(code.Trim(), out var p) ? p : null;

    /// <summary>An exact hit whether it is the product's own code or a case's.</summary>
    public (PosProductDto Product, PosSaleOption? Sale)? Match(string code)
    {
        var key = code.Trim();

        // A product's own codes win; option codes are tried only when nothing matched directly.
        return Exact(key) is { } p ? (p, null) : M.PosScan.Exact(_items, key);
    }

    /// <summary>The stored product a scaled code encodes a weight for, else null.</summary>
    public PosProductDto? ScaleItem(string itemCode) => M.PosScale.Find(_items, itemCode);

    /// <summary>Every word must appear somewhere in the item, so order doesn't matter.</summary>
    public List<PosProductDto> Search(string query, int take = 8)
    {
        var q = query.Trim().ToLowerInvariant();
        // A blank query returns nothing rather than the whole catalogue.
        if (q.Length == 0) return [];

        var words = q.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var hits = new List<(int Rank, PosProductDto P)>();

        for (var i = 0; i < _items.Count; i++)
        {
            var hay = _haystack[i];
            if (!words.All(w => hay.Contains(w))) continue;

            // Prefix matches above mid-string ones — with 30k rows the difference is the
            // whole ball game on which item ends up first.
            hits.Add((hay.StartsWith(words[0]) ? 0 : 1, _items[i]));
        }

        return hits.OrderBy(x => x.Rank).ThenBy(x => x.P.Name, StringComparer.OrdinalIgnoreCase)
            .Take(take).Select(x => x.P).ToList();
    }

    /// <summary>
    /// Asked only when the local copy has nothing, which is the store's first minutes with an
    /// empty cache. Matches the same way the API does — substring on name or code — so the two
    /// places don't disagree about what a word finds.
    /// </summary>
    public async Task<List<PosProductDto>> ServerLookupAsync(string query)
    {
        var result = await _api.LookupProductsAsync(query);

        // A failed call looks the same as no matches.
        return result.Success && result.Data is not null ? result.Data : [];
    }
}
