/*
 * Holds the fixed list of keyboard chords the apps share, and names the group each two-step prefix
 * opens. A chord is either a single step such as "alt+s" or a prefix and a key joined by a space
 * such as "alt+g d", where the prefix picks the group. The single-step chords are all of Workflow
 * plus the first three of Create. Every entry passes null as its last argument. Some labels repeat
 * across groups with different chords, such as Products under Go to, Masters and Hubs, so a label
 * alone does not identify a chord.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Model.Shortcuts;

/// <summary>
/// The shared keyboard chords: group, chord and label of each. Which page a chord opens is up to
/// the app (see <see cref="ShortcutService"/>); a chord the app has no page for is still listed.
/// </summary>
public static class ShortcutCatalog
{
    /// <summary>Every chord, in the order the shortcut sheet lists them.</summary>
    public static IReadOnlyList<ShortcutDef> All { get; } =
    [
        new("Workflow", "alt+s", "New sales invoice", null),
        new("Workflow", "alt+o", "New sales order", null),
        new("Workflow", "alt+p", "New purchase invoice", null),
        new("Workflow", "alt+b", "New purchase order", null),
        new("Workflow", "alt+t", "New receipt", null),
        new("Workflow", "alt+y", "New payment", null),
        new("Workflow", "alt+q", "Point of sale", null),

        new("Create", "alt+c", "New customer", null),
        new("Create", "alt+v", "New vendor", null),
        new("Create", "alt+i", "New product", null),
        new("Create", "alt+n t", "New fund transfer", null),
        new("Create", "alt+n c", "New sales credit note", null),
        new("Create", "alt+n d", "New sales debit note", null),
        new("Create", "alt+n b", "New bank transaction", null),
        new("Create", "alt+n a", "New bank account", null),
        new("Create", "alt+n j", "New stock adjustment", null),
        new("Create", "alt+n q", "New sales quotation", null),
        new("Create", "alt+n r", "New request for quotation", null),
        new("Create", "alt+n v", "New vendor quotation", null),
        new("Create", "alt+n k", "New purchase credit note", null),
        new("Create", "alt+n u", "New purchase debit note", null),

        new("Go to", "alt+g d", "Dashboard", null),
        new("Go to", "alt+g s", "Sales invoices", null),
        new("Go to", "alt+g o", "Sales orders", null),
        new("Go to", "alt+g p", "Purchase invoices", null),
        new("Go to", "alt+g c", "Customers", null),
        new("Go to", "alt+g v", "Vendors", null),
        new("Go to", "alt+g i", "Inventory", null),
        new("Go to", "alt+g m", "Money", null),
        new("Go to", "alt+g r", "Receipts", null),
        new("Go to", "alt+g y", "Payments", null),
        new("Go to", "alt+g b", "Banking", null),
        new("Go to", "alt+g n", "Products", null),
        new("Go to", "alt+g q", "Sales quotations", null),
        new("Go to", "alt+g t", "Fund transfers", null),

        new("Masters", "alt+m l", "Ledgers", null),
        new("Masters", "alt+m g", "Account groups", null),
        new("Masters", "alt+m b", "Bank accounts", null),
        new("Masters", "alt+m h", "Cash accounts", null),
        new("Masters", "alt+m p", "Products", null),
        new("Masters", "alt+m k", "Categories", null),
        new("Masters", "alt+m u", "Units of measure", null),
        new("Masters", "alt+m w", "Warehouses", null),
        new("Masters", "alt+m f", "Financial years", null),
        new("Masters", "alt+m c", "Company", null),
        new("Masters", "alt+m n", "Branches", null),

        new("Reports", "alt+r n", "All reports", null),
        new("Reports", "alt+r t", "Trial balance", null),
        new("Reports", "alt+r p", "Profit and loss", null),
        new("Reports", "alt+r b", "Balance sheet", null),
        new("Reports", "alt+r s", "Sales register", null),
        new("Reports", "alt+r u", "Purchase register", null),
        new("Reports", "alt+r o", "Receivables", null),
        new("Reports", "alt+r c", "Cash book", null),
        new("Reports", "alt+r i", "Live stock", null),
        new("Reports", "alt+r g", "GSTR-1", null),
        new("Reports", "alt+r h", "GSTR-3B", null),
        new("Reports", "alt+r x", "Tax summary", null),

        new("Hubs", "alt+k s", "Sales", null),
        new("Hubs", "alt+k p", "Purchases", null),
        new("Hubs", "alt+k b", "Banking", null),
        new("Hubs", "alt+k i", "Products", null),
        new("Hubs", "alt+k r", "Bank reconciliation", null),
    ];

    /// <summary>
    /// Maps the first step of each two-step chord to its group title, and the titles match the
    /// group names used in All. Workflow has no entry because its chords are single steps. No
    /// single-step chord uses a prefix letter (n, g, m, r or k), so pressing a prefix never also
    /// completes a chord, and within each prefix every second key appears once. The comparer
    /// ignores case, so "ALT+G" finds "Go to". PrefixTitle checks for null first because a
    /// Dictionary throws on a null key. A whole chord such as "alt+g d" is not a key and gives
    /// null.
    /// </summary>
    static readonly Dictionary<string, string> Prefixes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["alt+n"] = "Create",
        ["alt+g"] = "Go to",
        ["alt+m"] = "Masters",
        ["alt+r"] = "Reports",
        ["alt+k"] = "Hubs",
    };

    /// <summary>The title of the group a chord prefix starts, such as "Go to" for "alt+g"; null
    /// for an unknown prefix.</summary>
    public static string? PrefixTitle(string? prefix) =>
        prefix is not null && Prefixes.TryGetValue(prefix, out string? title) ? title : null;
}
