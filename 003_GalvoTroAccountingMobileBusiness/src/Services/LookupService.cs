/*
 * Turns master records from several HTTP services into LookupItem entries (id, name, subtitle) for
 * pickers, and maps ids saved on documents back to names. Customers, vendors, products and ledgers
 * are searched on the server, 30 per call. Every other kind is fetched in full once by
 * LoadAllAsync, cached per company and kind, and filtered in memory to at most 100 matches. Every
 * item produced by a search, a preload or ResolveAsync is also stored in a per-company id map, so
 * later resolves skip the network. ClearCache empties both maps and the remembered country id.
 */
using System.Linq;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Backs the searchable <see cref="Controls.SearchPickerView"/> pickers. Masters are
/// loaded once per session (name + subtitle) and filtered locally so every keystroke
/// is instant; very large masters (customers/vendors/products/ledgers) search server-side
/// instead.
/// </summary>
public sealed class LookupService
{
    private readonly ICustomerHttpService _customers;
    private readonly IVendorHttpService _vendors;
    private readonly ICommercialHttpService _commercial;
    private readonly ITaxHttpService _tax;
    private readonly IAccountingMastersHttpService _masters;
    private readonly IBankingHttpService _banking;
    private readonly IOrganizationHttpService _org;
    /// <summary>
    /// Supplies the company id that is part of every cache key.
    /// </summary>
    private readonly AuthService _auth;

    // Preloaded master caches, keyed by company so tenants never share items.
    private readonly Dictionary<(int Company, LookupKind Kind), List<LookupItem>> _cache = new();

    // Every item ever returned (preload, search hits, or ResolveAsync), so an id
    // saved on a document can always be shown back by name rather than a bare number.
    private readonly Dictionary<(int Company, LookupKind Kind, int Id), LookupItem> _resolved = new();
    /// <summary>
    /// Each of these three clients is used only by the Brand, Attribute or DocumentType preload.
    /// </summary>
    private readonly IBrandHttpService _brands;
    private readonly IProductAttributeHttpService _attrs;
    private readonly IProductMediaHttpService _media;

    public LookupService(ICustomerHttpService customers, IVendorHttpService vendors,
        ICommercialHttpService commercial, ITaxHttpService tax,
        IAccountingMastersHttpService masters, IBankingHttpService banking,
        IOrganizationHttpService org, AuthService auth,
        IBrandHttpService brands, IProductAttributeHttpService attrs, IProductMediaHttpService media)
    {
        _brands = brands;
        _attrs = attrs;
        _media = media;
        _customers = customers;
        _vendors = vendors;
        _commercial = commercial;
        _tax = tax;
        _masters = masters;
        _banking = banking;
        _org = org;
        _auth = auth;
    }

    /// <summary>
    /// With no company id, keys use 0, so anything loaded before a company is set is filed under
    /// company 0 until ClearCache runs.
    /// </summary>
    private int Company => _auth.CompanyId ?? 0;

    /// <summary>Drops cached masters (call on login and company switch).</summary>
    public void ClearCache()
    {
        _cache.Clear();
        _resolved.Clear();
        // Resetting the country id makes the next State load look up countries again.
        _indiaId = null;
    }

    /// <summary>
    /// Search for the picker. Small masters are preloaded once (cached per company)
    /// and filtered client-side; big, frequently-changing masters hit the API.
    /// </summary>
    public async Task<List<LookupItem>> SearchAsync(LookupKind kind, string? term,
        CancellationToken ct = default)
    {
        // Null stays null. A blank term becomes empty, which for preloaded kinds returns the first
        // 100 items unfiltered.
        term = term?.Trim();
        switch (kind)
        {
            case LookupKind.Customer:
            {
                // Only the first page of 30 is requested, so further matches appear only once the
                // term narrows the results.
                var page = await _customers.GetCustomersAsync(term, 1, 30, ct);
                // The trade name is shown, falling back to the legal name when the trade name is
                // blank.
                return Remember(kind, page.Data.Select(x => new LookupItem(x.Id,
                    Pick(x.TradeName, x.LegalName), x.CustomerCode)));
            }
            case LookupKind.Vendor:
            {
                var page = await _vendors.GetVendorsAsync(term, 1, 30, ct);
                return Remember(kind, page.Data.Select(x => new LookupItem(x.Id,
                    Pick(x.TradeName, x.LegalName), x.VendorCode)));
            }
            case LookupKind.Product:
            {
                var page = await _commercial.GetProductsAsync(term, 1, 30, null, null, true, null, ct);
                return Remember(kind, page.Data.Select(x => new LookupItem(x.Id, x.ProductName, x.ProductCode)));
            }
            case LookupKind.Ledger:
            {
                var page = await _masters.GetLedgersAsync(term, 1, 30, ct);
                // Search shows the account group as the subtitle, while ResolveAsync builds the
                // ledger with its account code. Whichever runs later overwrites the entry in the
                // id map.
                return Remember(kind, page.Data.Select(x => new LookupItem(x.Id,
                    x.AccountName, x.AccountGroupName)));
            }
            default:
            {
                var all = await LoadAllAsync(kind, ct);
                // An empty term yields the first 100 cached items in the order the API returned
                // them.
                if (string.IsNullOrEmpty(term)) return all.Take(100).ToList();
                // Case-insensitive substring match on the name or the subtitle. For example, "kg"
                // matches a unit named "Kilogram" whose code is "KG" through the subtitle alone.
                return all.Where(i => i.Name.Contains(term, StringComparison.OrdinalIgnoreCase)
                                      || (i.Sub?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false))
                          .Take(100).ToList();
            }
        }
    }

    /// <summary>Resolves a stored id back to a name for pickers bound to existing data.</summary>
    public async Task<LookupItem?> ResolveAsync(LookupKind kind, int id, CancellationToken ct = default)
    {
        // Zero or negative ids are rejected before any cache or network lookup.
        if (id <= 0) return null;
        // Items already seen in a search, preload or earlier resolve come back without a request.
        if (_resolved.TryGetValue((Company, kind, id), out var hit)) return hit;

        // The id came from a document, so it exists — go straight to the record. Resolving it
        // only through the active-items preload would find nothing for an inactive master and
        // leave an already-saved product/customer/vendor showing a bare number.
        LookupItem? item = null;
        switch (kind)
        {
            case LookupKind.Customer:
            {
                // A failed response, or one without data, leaves item null.
                var r = await _customers.GetCustomerAsync(id, ct);
                if (r.Success && r.Data is not null) item = new LookupItem(id, Pick(r.Data.TradeName, r.Data.LegalName), r.Data.CustomerCode);
                break;
            }
            case LookupKind.Vendor:
            {
                var r = await _vendors.GetVendorAsync(id, ct);
                if (r.Success && r.Data is not null) item = new LookupItem(id, Pick(r.Data.TradeName, r.Data.LegalName), r.Data.VendorCode);
                break;
            }
            case LookupKind.Product:
            {
                var r = await _commercial.GetProductAsync(id, ct);
                if (r.Success && r.Data is not null) item = new LookupItem(id, r.Data.ProductName, r.Data.ProductCode);
                break;
            }
            case LookupKind.Ledger:
            {
                var r = await _masters.GetLedgerAsync(id, ct);
                if (r.Success && r.Data is not null) item = new LookupItem(id, r.Data.AccountName, r.Data.AccountCode);
                break;
            }
            default:
            {
                // Small masters: a full preload already holds the readable name.
                var all = await LoadAllAsync(kind, ct);
                // Only ids present in the single preloaded page can be found here; any other id
                // resolves to null.
                item = all.FirstOrDefault(i => i.Id == id);
                break;
            }
        }
        // Misses are not stored, so the same id is requested again on the next call.
        if (item is not null) _resolved[(Company, kind, id)] = item;
        return item;
    }

    /// <summary>
    /// Materialises the projection once, records each item in the id map under the current company,
    /// and returns that same list.
    /// </summary>
    private List<LookupItem> Remember(LookupKind kind, IEnumerable<LookupItem> items)
    {
        var list = items.ToList();
        foreach (var item in list) _resolved[(Company, kind, item.Id)] = item;
        return list;
    }

    private async Task<List<LookupItem>> LoadAllAsync(LookupKind kind, CancellationToken ct)
    {
        // Loads one master per company and kind. Later calls reuse the cached list until
        // ClearCache runs.
        if (_cache.TryGetValue((Company, kind), out var cached)) return cached;

        // Each kind fetches a single unfiltered page of 200 to 500 records, so records beyond that
        // page never reach the picker. Kinds read with "?? []" tolerate a null Data. Bank accounts
        // show a masked number: "1234567890" becomes "•••• 7890", and numbers of four or fewer
        // characters are shown as is. A kind not listed yields an empty list.
        List<LookupItem> items = kind switch
        {
            LookupKind.Category => (await _commercial.GetCategoriesAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.CategoryName, x.CategoryCode)).ToList(),
            LookupKind.Uom => (await _commercial.GetUomsAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.UomName, x.UomCode)).ToList(),
            LookupKind.Warehouse => (await _commercial.GetWarehousesAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.WarehouseName, x.WarehouseCode)).ToList(),
            LookupKind.PaymentTerm => (await _commercial.GetPaymentTermsAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.TermName, $"{x.DueDays} days")).ToList(),
            LookupKind.PaymentMode => (await _commercial.GetPaymentModesAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.ModeName, x.ModeCode)).ToList(),
            LookupKind.TaxCode => (await _tax.GetTaxCodesAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.TaxName, x.TaxCode)).ToList(),
            LookupKind.HsnSac => (await _tax.GetHsnSacListAsync(null, 1, 300, ct))
                .Data.Select(x => new LookupItem(x.Id, x.HsnSacCode, x.Description)).ToList(),
            LookupKind.TaxTreatment => ((await _tax.GetTaxTreatmentsAsync(ct)).Data ?? [])
                .Select(x => new LookupItem(x.Id, x.TreatmentName, x.TreatmentCode)).ToList(),
            LookupKind.AccountGroup => (await _masters.GetAccountGroupsAsync(null, 1, 500, ct))
                .Data.Select(x => new LookupItem(x.Id, x.GroupName, x.NatureOfGroup)).ToList(),
            LookupKind.BankAccount => (await _banking.GetBankAccountsAsync(null, 1, 200, ct))
                .Data.Select(x => new LookupItem(x.Id, x.BankName, Mask(x.AccountNumber))).ToList(),
            LookupKind.CashBankAccount => (await _banking.GetCashBankAccountsAsync(null, 1, 200, ct))
                .Data.Select(x => new LookupItem(x.Id, x.AccountName, x.AccountType)).ToList(),
            LookupKind.CashAccount => (await _banking.GetCashAccountsAsync(null, 1, 200, ct))
                .Data.Select(x => new LookupItem(x.Id, x.CashAccountName, x.BranchName)).ToList(),
            LookupKind.Currency => ((await _org.GetCurrenciesAsync(ct)).Data ?? [])
                .Select(x => new LookupItem(x.Id, x.CurrencyName, x.CurrencyCode)).ToList(),
            LookupKind.State => await LoadStatesAsync(ct),
            LookupKind.PriceList => (await _commercial.GetPriceListsAsync(null, 1, 300, ct))
                .Data.Select(x => new LookupItem(x.Id, x.PriceListName, x.PriceListCode)).ToList(),
            LookupKind.FinancialYear => ((await _org.GetFinancialYearsAsync(Company, ct)).Data ?? [])
                .Select(x => new LookupItem(x.Id, x.YearName, x.IsCurrent ? "Current" : x.YearCode)).ToList(),
            // Brand / attribute / cost-centre / document-type masters stay small, so they
            // preload and search client-side like the other static lookups.
            LookupKind.Brand => (await _brands.GetBrandsAsync(null, 1, 300, ct))
                .Data.Select(x => new LookupItem(x.Id, x.BrandName, x.BrandCode)).ToList(),
            LookupKind.Attribute => (await _attrs.GetAttributesAsync(null, null, 1, 300, ct))
                .Data.Select(x => new LookupItem(x.Id, x.AttributeName, x.GroupName)).ToList(),
            LookupKind.CostCenter => (await _masters.GetCostCentersAsync(null, 1, 300, ct))
                .Data.Select(x => new LookupItem(x.Id, x.CenterName, x.CenterCode)).ToList(),
            LookupKind.DocumentType => ((await _media.GetDocumentTypesAsync(ct)).Data ?? [])
                .Select(x => new LookupItem(x.Id, x.Name, x.Code)).ToList(),
            _ => new List<LookupItem>()
        };

        // Empty results are not cached, so a load that returned nothing is tried again on the next
        // search.
        if (items.Count > 0) _cache[(Company, kind)] = items;
        // Preloaded items are recorded too, so ResolveAsync finds them without another request.
        foreach (var item in items) _resolved[(Company, kind, item.Id)] = item;
        return items;
    }

    /// <summary>
    /// Id of the country whose states are listed. It stays null until it is looked up, or when no
    /// country was returned.
    /// </summary>
    private int? _indiaId;

    // States are loaded for India, falling back to the first country when India is not listed.
    private async Task<List<LookupItem>> LoadStatesAsync(CancellationToken ct)
    {
        if (_indiaId is null)
        {
            // The country list is fetched only while no country id is known.
            var countries = (await _org.GetCountriesAsync(ct)).Data ?? new();
            // Takes the country with ISO code "IN" (case-insensitive), otherwise the first country
            // returned. An empty list leaves the id null.
            _indiaId = (countries.FirstOrDefault(c => string.Equals(c.IsoCode2, "IN",
                StringComparison.OrdinalIgnoreCase)) ?? countries.FirstOrDefault())?.Id;
        }
        // When no country is known, an empty list is returned. LoadAllAsync does not cache an
        // empty list, so the lookup is retried on the next call.
        if (_indiaId is null) return new List<LookupItem>();
        // The subtitle is the GST state code, falling back to the plain state code when that is
        // null.
        return ((await _org.GetStatesAsync(_indiaId.Value, ct)).Data ?? new())
            .Select(s => new LookupItem(s.Id, s.StateName, s.GstStateCode ?? s.StateCode)).ToList();
    }

    /// <summary>
    /// A whitespace-only first value counts as missing. Pick(" ", "B") gives "B", and Pick(null,
    /// null) gives an empty string rather than null.
    /// </summary>
    private static string Pick(string? a, string? b) =>
        string.IsNullOrWhiteSpace(a) ? (b ?? "") : a!;

    /// <summary>Masks all but the last 4 digits of an account number.</summary>
    private static string? Mask(string? acc) =>
        string.IsNullOrEmpty(acc) ? null
        : acc.Length > 4 ? "•••• " + acc[^4..] : acc;
}
