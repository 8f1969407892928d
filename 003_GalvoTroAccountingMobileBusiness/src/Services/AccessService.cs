using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>What the signed-in user may reach. Both documents are fetched with the user's
/// access token and cached per company, so <c>accessState: Locked</c> in the navigation
/// document is the signal acted on here.
/// Hints are deliberately coarse: each one is a path the area serves, so getting it wrong can
/// only ever *show* something — it can never leave a loaded feature locked, because a feature
/// outside the hint sets always opens.</summary>
public sealed class AccessService
{
    /// <summary>
    /// Path prefixes per feature, lower-case so the ordinal compare in Matches works on normalized
    /// routes. The reports and reports-bi entries share their routes, which is why State checks the
    /// reports-bi entitlement before route presence.
    /// </summary>
    private static readonly Dictionary<string, string[]> Hints = new()
    {
        ["account-group"] = ["/accounting/account-groups"],
        ["ledger"] = ["/accounting/ledger-accounts"],
        ["customer"] = ["/customers"],
        ["vendor"] = ["/vendors"],
        ["product"] = ["/products", "/product-management", "/catalog", "/inventory"],
        ["company-setup"] = ["/company-setup", "/organization"],
        ["sales"] = ["/sales"],
        ["purchases"] = ["/purchases"],
        ["payments"] = ["/payments"],
        ["banking"] = ["/banking"],
        ["reports"] = ["/reports", "/report-center", "/intelligence"],
        ["reports-bi"] = ["/intelligence", "/report-center", "/reports"],
    };

    /// <summary>Entitlement codes per feature, consulted when none of the feature's hint routes
    /// is in the navigation document: a locked code makes it Locked, otherwise it is Hidden.</summary>
    private static readonly Dictionary<string, string[]> Codes = new()
    {
        ["account-group"] = ["ACC.ACCTMASTER"],
        ["ledger"] = ["ACC.ACCTMASTER", "ACC.VOUCHER"],
        ["customer"] = ["ACC.COMMERCIAL"],
        ["vendor"] = ["ACC.COMMERCIAL"],
        ["product"] = ["ACC.PRODUCT", "ACC.INVENTORY"],
        ["company-setup"] = ["ACC.SETUP", "ACC.ORG"],
        ["sales"] = ["ACC.SALES"],
        ["purchases"] = ["ACC.PUR"],
        ["payments"] = ["ACC.PAY"],
        ["banking"] = ["ACC.BANK"],
        ["reports"] = ["ACC.RPT", "ACC.REPORTS"],
        ["reports-bi"] = ["ACC.BI", "ACC.INTELLIGENCE"],
    };

    /// <summary>
    /// A user counts as look-only only when every role is one of these or USER.
    /// </summary>
    private static readonly string[] LookOnlyRoles = ["ACC_VIEWER", "ACC_AUDITOR"];

    private readonly AuthService _auth;
    /// <summary>
    /// A timeout surfaces as an exception, which FetchAsync turns into null and so into a fallback
    /// to the cache.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(30) };
    /// <summary>
    /// Null means no navigation document was read. IsRestricted is then false and every feature is
    /// Open.
    /// </summary>
    private HashSet<string>? _routes;
    private HashSet<string>? _readOnlyRoutes;
    private HashSet<string> _lockedCodes = new(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, string> _planFeatures = new(StringComparer.OrdinalIgnoreCase);
    private bool _enforced;

    public AccessService(AuthService auth)
    {
        _auth = auth;
        // Only sign-out (Session null) clears here. A new session keeps the old lists until
        // LoadAsync runs.
        _auth.Changed += () =>
        {
            if (_auth.Session is null)
            {
                Clear();
            }
        };
    }

    public event Action? Changed;

    /// <summary>Roles straight from the access token's claims, collection or singular,
    /// short or namespaced.</summary>
    public IReadOnlyList<string> Roles { get; private set; } = Array.Empty<string>();

    /// <summary>The nearest end of the plan items that are still usable, cached per tenant.</summary>
    public DateTime? PlanEndsUtc { get; private set; }

    /// <summary>
    /// True when any plan module or feature is in Grace.
    /// </summary>
    public bool PlanInGrace { get; private set; }

    private bool IsSuperAdmin => Roles.Contains("SUPER_ADMIN");
    public bool IsAdmin => IsSuperAdmin || Roles.Contains("ACC_ADMIN");
    /// <summary>
    /// For example, [ACC_VIEWER, USER] is look-only, [ACC_VIEWER, ACCOUNTANT] is not, and [USER]
    /// alone is not.
    /// </summary>
    public bool IsLookOnly => Roles.Any(r => LookOnlyRoles.Contains(r)) && Roles.All(r => LookOnlyRoles.Contains(r) || r == "USER");

    /// <summary>The first role other than USER, in readable form, for the header.</summary>
    public string RoleName => Roles.Where(r => r != "USER").Select(r => r switch
    {
        "SUPER_ADMIN" => "Super admin",
        "ACC_ADMIN" or "ADMIN_ROLE" => "Administrator",
        "ACC_MANAGER" => "Manager",
        "ACCOUNTANT" => "Accountant",
        "ACC_AUDITOR" => "Auditor",
        "ACC_VIEWER" => "Viewer",
        "CASHIER" => "Cashier",
        "SALES_MANAGER" => "Sales manager",
        "SALES_PERSON" => "Sales person",
        _ => r,
    }).FirstOrDefault() ?? "User";

    /// <summary>A document with nothing on it (brand-new company, nothing locked and no menu at
    /// all) must mean "no opinion", not "everything is locked".</summary>
    private bool IsRestricted => _routes is not null && (_lockedCodes.Count > 0 || Hints.Values.SelectMany(h => h).Any(h => Matches(_routes, h)));

    /// <summary>
    /// Checks run in this order: unknown feature or no restriction gives Open, then the reports-bi
    /// lock, then route presence, then locked codes. An empty or unmapped name is always Open.
    /// </summary>
    public FeatureState State(string feature)
    {
        if (string.IsNullOrEmpty(feature) || !IsRestricted || !Hints.TryGetValue(feature, out var hints))
        {
            return FeatureState.Open;
        }

        // A locked analytics entitlement wins over the shared report routes unless
        // /intelligence itself is listed.
        if (feature is "reports-bi" && IsCodeLocked(feature) && !Matches(_routes!, "/intelligence"))
        {
            return FeatureState.Locked;
        }

        // ReadOnly needs every listed hint route to be read-only, and at least one to be listed.
        // With /products read-only and /inventory open, product is Open.
        if (hints.Any(h => Matches(_routes!, h)))
        {
            return hints.All(h => !Matches(_routes!, h) || Matches(_readOnlyRoutes!, h)) && hints.Any(h => Matches(_readOnlyRoutes!, h))
                ? FeatureState.ReadOnly
                : FeatureState.Open;
        }

        // No route matched, so a locked entitlement keeps the feature visible as Locked instead of
        // Hidden.
        return IsCodeLocked(feature) ? FeatureState.Locked : FeatureState.Hidden;
    }

    /// <summary>
    /// This is a prefix match. A locked "ACC.SALES.INVOICE" locks sales via "ACC.SALES".
    /// </summary>
    private bool IsCodeLocked(string feature) =>
        Codes.TryGetValue(feature, out var codes) && _lockedCodes.Any(c => codes.Any(p => c.StartsWith(p, StringComparison.OrdinalIgnoreCase)));

    /// <summary>True when the plan is enforced and lists the code in a state other than
    /// Active, Grace or ReadOnly; never for a super admin.</summary>
    public bool PlanLocked(string code) =>
        _enforced && !IsSuperAdmin && _planFeatures.TryGetValue(code, out var state)
        && state is not ("Active" or "Grace" or "ReadOnly");

    /// <summary>May the user reach it *at all*, including read-only copies?</summary>
    public bool Can(string feature) => State(feature) is FeatureState.Open or FeatureState.ReadOnly;

    /// <summary>May the user *create* one — false also for look-only roles, where the document
    /// stays reachable but the writes refuse.</summary>
    public bool CanCreate(string feature) => State(feature) == FeatureState.Open && !IsLookOnly;

    /// <summary>
    /// Locked features still show, so the user can see what the plan withholds.
    /// </summary>
    public bool Shows(string feature) => State(feature) != FeatureState.Hidden;

    /// <summary>
    /// With no arguments, both methods return false.
    /// </summary>
    public bool CanAny(params string[] features) => features.Any(Can);
    public bool ShowsAny(params string[] features) => features.Any(Shows);

    /// <summary>
    /// After this, every feature reads Open until the next LoadAsync. The per-company v2 caches are
    /// not removed.
    /// </summary>
    public void Clear()
    {
        _routes = null;
        _readOnlyRoutes = null;
        _lockedCodes.Clear();
        _planFeatures.Clear();
        _enforced = false;
        Roles = Array.Empty<string>();
        PlanEndsUtc = null;
        PlanInGrace = false;
        Preferences.Default.Remove("access.routes.v1");
        Changed?.Invoke();
    }

    /// <summary>
    /// With no company, the suffix is 0, for example "access.nav.v2.0". With company 42 it is
    /// "access.nav.v2.42".
    /// </summary>
    private string CacheKey(string kind) => $"access.{kind}.v2.{_auth.CompanyId ?? 0}";

    /// <summary>Failures never propagate: an unreadable document just leaves the previous one (or
    /// the fail-open stance) in place, so login cannot be blocked by this service.</summary>
    public async Task LoadAsync()
    {
        // Roles come from the token alone, so they are set even when both fetches fail.
        Roles = ReadRoles(_auth.AccessToken);
        var appId = _auth.Session?.ApplicationId ?? JwtReader.Read(_auth.AccessToken)?.AppId;
        var query = $"?applicationId={appId}" + (_auth.CompanyId is { } companyId ? $"&externalTenantId={companyId}" : "");
        // Without an application id nothing is fetched and only the cached documents are used.
        var nav = appId is null ? null : await FetchAsync("api/navigation/me" + query, CacheKey("nav"));
        var plan = appId is null ? null : await FetchAsync("api/billing/entitlements/me" + query, CacheKey("plan"));
        // A null fetch falls back to the last cached copy. With no cache, "" resets to the
        // no-document state.
        ReadNavigation(nav ?? Preferences.Default.Get(CacheKey("nav"), ""));
        ReadPlan(plan ?? Preferences.Default.Get(CacheKey("plan"), ""));
        Changed?.Invoke();
    }

    private async Task<string?> FetchAsync(string path, string cacheKey)
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Get, AppConfig.AuthApiBaseUrl + path);
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _auth.AccessToken);
            using var resp = await _http.SendAsync(req);
            // A non-success status leaves the existing cache untouched.
            if (!resp.IsSuccessStatusCode)
            {
                return null;
            }

            using var doc = JsonDocument.Parse(await resp.Content.ReadAsStringAsync());
            // Only a "data" object is cached. Any other shape counts as a failed fetch.
            if (!doc.RootElement.TryGetProperty("data", out var data) || data.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            var raw = data.GetRawText();
            Preferences.Default.Set(cacheKey, raw);
            return raw;
        }
        catch
        {
            return null;
        }
    }

    private void ReadNavigation(string raw)
    {
        // Reset first, so an empty or unparsable document can never leave stale routes or codes
        // behind.
        _routes = null;
        _readOnlyRoutes = null;
        _lockedCodes = new(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(raw))
        {
            return;
        }

        try
        {
            using var doc = JsonDocument.Parse(raw);
            var open = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var readOnly = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Collect(doc.RootElement, open, readOnly);
            _routes = open;
            _readOnlyRoutes = readOnly;
        }
        catch
        {
            // _readOnlyRoutes is left as it is, but with _routes null, State returns before
            // reading it.
            _routes = null;
        }
    }

    /// <summary>
    /// Walks every property at any depth, not just known child lists. Children of a locked node are
    /// still visited.
    /// </summary>
    private void Collect(JsonElement e, HashSet<string> open, HashSet<string> readOnly)
    {
        if (e.ValueKind == JsonValueKind.Array)
        {
            foreach (var item in e.EnumerateArray())
            {
                Collect(item, open, readOnly);
            }

            return;
        }

        if (e.ValueKind != JsonValueKind.Object)
        {
            return;
        }

        // A locked node with a code is recorded by its code only; its route never counts
        // as reachable.
        var state = Text(e, "accessState");
        var locked = false;
        if (state == "Locked")
        {
            // menuCode wins over moduleCode when both are present.
            var code = Text(e, "menuCode") ?? Text(e, "moduleCode");
            // A Locked node without either code is not recorded as locked. Its route falls through
            // and counts as reachable.
            if (code is not null)
            {
                _lockedCodes.Add(code);
                locked = true;
            }
        }

        if (!locked)
        {
            var leaf = Text(e, "routePath") ?? Text(e, "route");
            // Skips "/" and one-character routes.
            if (leaf is not null && leaf.Length > 1)
            {
                open.Add(Normalize(leaf));
                // Read-only routes are always also in the open set.
                if (state == "ReadOnly")
                {
                    readOnly.Add(Normalize(leaf));
                }
            }
        }

        foreach (var child in e.EnumerateObject())
        {
            Collect(child.Value, open, readOnly);
        }
    }

    private void ReadPlan(string raw)
    {
        _planFeatures = new(StringComparer.OrdinalIgnoreCase);
        _enforced = false;
        PlanEndsUtc = null;
        PlanInGrace = false;
        if (string.IsNullOrEmpty(raw))
        {
            return;
        }

        try
        {
            using var doc = JsonDocument.Parse(raw);
            var root = doc.RootElement;
            // Enforcement needs the exact, case-sensitive value "Enforce". Anything else leaves
            // PlanLocked false.
            _enforced = Text(root, "enforcementMode") == "Enforce";
            // Both lists feed one map. A code present in both keeps its state from "features".
            foreach (var list in new[] { "modules", "features" })
            {
                if (!root.TryGetProperty(list, out var items) || items.ValueKind != JsonValueKind.Array)
                {
                    continue;
                }

                foreach (var item in items.EnumerateArray())
                {
                    // A missing state becomes "", which PlanLocked treats as locked when enforced.
                    var state = Text(item, "state") ?? "";
                    if (Text(item, "code") is { } code) _planFeatures[code] = state;
                    if (state is "Grace") PlanInGrace = true;
                    // The nearest end of anything still usable.
                    if ((state is "Active" or "Grace")
                        && DateTime.TryParse(Text(item, "validToUtc"), CultureInfo.InvariantCulture,
                                             DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var end)
                        && (PlanEndsUtc is null || end < PlanEndsUtc))
                    {
                        // This keeps the earliest end. With items ending on the 10th and the 3rd,
                        // PlanEndsUtc is the 3rd.
                        PlanEndsUtc = end;
                    }
                }
            }
        }
        catch
        {
            // _enforced and the end date keep what was read before the failure. With an empty map,
            // PlanLocked is false for every code.
            _planFeatures.Clear();
        }
    }

    private static string[] ReadRoles(string? token)
    {
        // The claims are in the second dot-separated segment of the token.
        var parts = (token ?? "").Split('.');
        if (parts.Length < 2)
        {
            return Array.Empty<string>();
        }

        try
        {
            // Converts base64url to base64 and restores padding: length 22 becomes 24 with "==". A
            // remainder of 1 cannot be decoded, so it throws and yields no roles.
            var b64 = parts[1].Replace('-', '+').Replace('_', '/');
            b64 += (b64.Length % 4) switch { 2 => "==", 3 => "=", _ => "" };
            using var doc = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(b64)));
            var root = doc.RootElement;
            // Accepts "roles", "role" and namespaced claims ending in "/role". Duplicates are
            // removed case-sensitively.
            return root.EnumerateObject()
                .Where(p => p.Name is "roles" or "role" || p.Name.EndsWith("/role", StringComparison.Ordinal))
                .SelectMany(p => p.Value.ValueKind == JsonValueKind.Array
                    ? p.Value.EnumerateArray().ToArray()
                    : new[] { p.Value })
                .Where(v => v.ValueKind == JsonValueKind.String)
                .Select(v => v.GetString()!)
                .Distinct()
                .ToArray();
        }
        catch
        {
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Returns null for a missing property or a non-string value.
    /// </summary>
    private static string? Text(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    /// <summary>
    /// For example, " /Sales/Invoices/?tab=1 " becomes "/sales/invoices".
    /// </summary>
    private static string Normalize(string r)
    {
        r = r.Trim().ToLowerInvariant();
        var cut = r.IndexOfAny(new[] { '?', '#' });
        if (cut >= 0)
        {
            r = r[..cut];
        }

        if (!r.StartsWith('/'))
        {
            r = "/" + r;
        }

        return r.TrimEnd('/');
    }

    /// <summary>
    /// Matches either way round: route "/sales/invoices" matches hint "/sales", and route
    /// "/accounting" matches hint "/accounting/ledger-accounts". The first is a plain prefix, so
    /// "/sales-returns" also matches "/sales".
    /// </summary>
    private static bool Matches(HashSet<string> routes, string hint) =>
        routes.Any(r => r.StartsWith(hint, StringComparison.Ordinal)
            || r.Length > 1 && hint.StartsWith(r + "/", StringComparison.Ordinal));

    /// <summary>Path → plan feature code. Only the POS and import areas are mapped; anything
    /// else returns null.</summary>
    public static string? PlanForPath(string path) =>
        path.StartsWith("/pos", StringComparison.OrdinalIgnoreCase) ? "POS"
            : path.StartsWith("/import", StringComparison.OrdinalIgnoreCase) ? "DOCUMENT_IMPORT"
            : null;

    /// <summary>Route → feature, so screens can ask before navigating somewhere they cannot be.</summary>
    public static string? FeatureForPath(string path)
    {
        // Returns null for unmapped paths, which State treats as Open. Query strings are not
        // stripped here.
        path = path.ToLowerInvariant();
        // Administration routes: match the exact segment after /m/, never a prefix.
        if (path.StartsWith("/m/"))
        {
            // "/m/ledger/5" splits into ["", "m", "ledger", "5"], so index 2 is the segment after
            // /m/.
            return path.Split('/').ElementAtOrDefault(2) switch
            {
                "account-group" => "account-group",
                "ledger" => "ledger",
                "customer" => "customer",
                "vendor" => "vendor",
                "stock-balance" or "category" or "employee" or "product" or "uom" or "warehouse"
                    or "attribute" or "valuation" or "brand" or "collection" or "stock-transaction"
                    or "stock-adjustment" or "material-issue" or "reservation" or "batch-serial" => "product",
                "branch" or "company" or "financial-year" => "company-setup",
                "fund-transfer" or "bank-transaction" or "bank-account" or "cash-account" => "banking",
                _ => null,
            };
        }

        // One typed-document shell serves every voucher/order/invoice/challan page, whatever
        // its customer-facing title — the family is in the name of the document, not the label.
        if (path.StartsWith("/doc/"))
        {
            // Any segment not starting with "sales", including an empty one, maps to purchases.
            return path.Split('/').ElementAtOrDefault(2) is { } doc && doc.StartsWith("sales") ? "sales" : "purchases";
        }

        if (path.StartsWith("/product-management")) return "product";
        if (path.StartsWith("/setup")) return "company-setup";
        // POS screens fall under the sales feature here. Their plan check is the separate "POS"
        // code from PlanForPath.
        if (path.StartsWith("/pos")) return "sales";
        if (path.StartsWith("/sales")) return "sales";
        if (path.StartsWith("/logistics/dispatch")) return "sales";
        if (path.StartsWith("/logistics/receipt")) return "purchases";
        // Vouchers are shared, so one feature governs them all.
        if (path.StartsWith("/vouchers")) return "ledger";
        if (path.StartsWith("/purchases") || path.StartsWith("/rfq")) return "purchases";
        if (path.StartsWith("/payments")) return "payments";
        if (path.StartsWith("/banking")) return "banking";
        // Must precede "/reports/", which would otherwise claim the BI paths.
        if (path.StartsWith("/reports/bi-") || path.StartsWith("/reports/insights-data")) return "reports-bi";
        if (path.StartsWith("/reports/")) return "reports";
        return null;
    }
}
