/*
 * Holds the app's fixed navigation menus as static lists of links and trims them to what the
 * current user's AccessService permits. Each NavLink may name a Feature, and Allowed and Locked
 * look that feature up on the access service. The pseudo-feature "reports-any" stands for either
 * "reports" or "reports-bi". For rebuilds groups from their filtered links and drops any group
 * left empty, while Creatable applies a create-permission and plan check to the quick-add actions.
 * The two records at the end carry a report's date range and its loaded JSON result.
 */
using System.Text.Json;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>Drawer navigation types and model.</summary>
public sealed record NavLink(string Title, string Icon, string Href, string Color = "c1", string? Sub = null, string? Feature = null);
/// <summary>
/// For builds a new NavGroup around a filtered copy of Links, so the group in the static list keeps
/// its full link list.
/// </summary>
public sealed record NavGroup(string Title, List<NavLink> Links);

public static class NavModel
{
    /// <summary>
    /// These are the drawer sections. "Reports" is gated by "reports-any", so it passes Allowed
    /// when either report feature is shown. The Entities section repeats the hrefs of the Entities
    /// list below, with different title casing and no colour or subtitle.
    /// </summary>
    public static readonly List<NavGroup> SidebarGroups = new()
    {
        new("Overview", new()
        {
            new("Home", "home", "/home"),
            new("Work", "activity", "/transactions"),
            new("Find", "search", "/search"),
            new("Reports", "bar-chart", "/reports", Feature: "reports-any"),
        }),
        new("Entities", new()
        {
            new("Account groups", "layers", "/m/account-group", Feature: "account-group"),
            new("Ledger accounts", "book", "/m/ledger", Feature: "ledger"),
            new("Customers", "users", "/m/customer", Feature: "customer"),
            new("Vendors", "truck", "/m/vendor", Feature: "vendor"),
            new("Product management", "package", "/product-management", Feature: "product"),
        }),
        new("Setup", new() { new("Company setup", "building", "/setup", Feature: "company-setup") }),
        new("Transactions", new()
        {
            new("Sales", "file-text", "/sales", Feature: "sales"),
            new("Purchases", "cart", "/purchases", Feature: "purchases"),
            new("Payments", "card", "/payments", Feature: "payments"),
            new("Banking", "bank", "/banking", Feature: "banking"),
            new("Vouchers", "book", "/vouchers", Feature: "ledger"),
        }),
    };

    /// <summary>
    /// The positional arguments after Href are Color, Sub and Feature, so each entry carries a
    /// colour class, a subtitle and the feature that gates it.
    /// </summary>
    public static readonly List<NavLink> Entities = new()
    {
        new("Account Groups", "layers", "/m/account-group", "c4", "Chart of accounts groups", "account-group"),
        new("Ledger Accounts", "book", "/m/ledger", "c1", "All ledgers", "ledger"),
        new("Customers", "users", "/m/customer", "c2", "Parties you sell to", "customer"),
        new("Vendors", "truck", "/m/vendor", "c3", "Parties you buy from", "vendor"),
        new("Product Management", "package", "/product-management", "c6", "Products, stock, warehouses", "product"),
    };

    /// <summary>
    /// These document links set no Feature, so filtering them through For passes a null feature to
    /// AccessService.Shows.
    /// </summary>
    public static readonly List<NavLink> SalesDocs = new()
    {
        new("Quotations", "file-text", "/doc/sales-quotation", "c6"),
        new("Sales Orders", "clipboard", "/doc/sales-order", "c1"),
        new("Sales Invoices", "file-text", "/doc/sales-invoice", "c2"),
        new("Credit Notes", "receipt", "/doc/sales-credit-note", "c3"),
        new("Debit Notes", "receipt", "/doc/sales-debit-note", "c5"),
        new("Dispatches", "truck", "/logistics/dispatch", "c2"),
        new("Trade tools", "layers", "/trade", "c4"),
    };

    public static readonly List<NavLink> PurchaseDocs = new()
    {
        new("RFQ & Compare", "clipboard", "/rfqs", "c4"),
        new("Vendor Quotations", "file-text", "/doc/vendor-quotation", "c6"),
        new("Purchase Orders", "clipboard", "/doc/purchase-order", "c1"),
        new("Goods Receipts", "truck", "/logistics/receipt", "c4"),
        new("Purchase Invoices", "file-text", "/doc/purchase-invoice", "c2"),
        new("Credit Notes", "receipt", "/doc/purchase-credit-note", "c3"),
        new("Debit Notes", "receipt", "/doc/purchase-debit-note", "c5"),
    };

    public static readonly List<NavLink> BankingLinks = new()
    {
        new("Bank Accounts", "bank", "/m/bank-account", "c1"),
        new("Cash Accounts", "wallet", "/m/cash-account", "c2"),
        new("Bank Transactions", "activity", "/m/bank-transaction", "c4"),
        new("Fund Transfers", "repeat", "/m/fund-transfer", "c3"),
        new("Reconciliation", "check-circle", "/banking/reconcile", "c6"),
    };

    /// <summary>
    /// These are the quick-create actions. Both payment entries share the "payments" feature and
    /// differ only in the dir query string in Href.
    /// </summary>
    public static readonly List<NavLink> QuickAdd = new()
    {
        new("Quotation", "file-text", "/doc/sales-quotation/new", "c6", Feature: "sales"),
        new("Scan a bill / quote", "upload", "/import", "c4", Feature: "purchases"),
        new("Sales Invoice", "file-text", "/doc/sales-invoice/new", "c2", Feature: "sales"),
        new("Purchase Invoice", "cart", "/doc/purchase-invoice/new", "c3", Feature: "purchases"),
        new("Receive Payment", "dollar", "/payments/new?dir=Inward", "c1", Feature: "payments"),
        new("Make Payment", "send", "/payments/new?dir=Outward", "c5", Feature: "payments"),
        new("Customer", "users", "/m/customer/new", "c4", Feature: "customer"),
        new("Product", "package", "/m/product/new", "c6", Feature: "product"),
    };

    // ---- Access filtering -------------------------------------------------
    public static List<NavLink> For(AccessService access, IEnumerable<NavLink> links)
        => links.Where(l => Allowed(access, l.Feature)).ToList();

    /// <summary>
    /// A quick-add link is kept only when the user can create its feature and the link is not
    /// plan-locked. If PlanForPath returns null, the pattern fails and the link is kept. Because
    /// &amp;&amp; short-circuits, PlanForPath is not called for a link that CanCreate rejects. For
    /// example, "Receive Payment" first needs CanCreate("payments"); only then is the plan for
    /// "/payments/new?dir=Inward" checked.
    /// </summary>
    public static List<NavLink> Creatable(AccessService access)
        => QuickAdd.Where(l => access.CanCreate(l.Feature)
                               && !(AccessService.PlanForPath(l.Href) is string p && access.PlanLocked(p)))
                   .ToList();

    /// <summary>Feature-locked; the reports hub is locked when no report feature is available.</summary>
    public static bool Locked(AccessService access, NavLink l)
    { bool any = l.Feature == "reports-any"; return (any ? !access.CanAny("reports", "reports-bi") : access.State(l.Feature) == FeatureState.Locked); }

    /// <summary>
    /// Groups whose links are all filtered out are removed from the result instead of being
    /// returned with an empty list.
    /// </summary>
    public static List<NavGroup> For(AccessService access, IEnumerable<NavGroup> groups)
        => groups.Select(g => new NavGroup(g.Title, For(access, g.Links))).Where(g => g.Links.Count > 0).ToList();
    /// <summary>
    /// Visibility goes through Shows or ShowsAny, which are separate calls from the State and
    /// CanAny checks that Locked uses.
    /// </summary>
    public static bool Allowed(AccessService access, string? feature)
    { bool any = feature == "reports-any"; return (any ? access.ShowsAny("reports", "reports-bi") : access.Shows(feature)); }
}

/// <summary>Report date range and result.</summary>
public sealed record DateRange(DateOnly From, DateOnly To);
/// <summary>
/// Data is a JsonElement, which is why System.Text.Json is imported. Success and Message let a
/// caller report a failed load alongside whatever data came back.
/// </summary>
public sealed record ReportResult(bool Success, string Message, JsonElement Data);
