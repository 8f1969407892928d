using System.Collections.Generic;
using GalvoTro.Accounting.Model.Shortcuts;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>One shortcut: a key chord (or chord sequence) and the action it performs.</summary>
/// <param name="Group">Group heading shown in the sheet.</param>
/// <param name="Chord">Key chord, e.g. "ctrl+a" or the sequence "esc esc" / "q i".</param>
/// <param name="Label">Human label for the sheet and the palette.</param>
/// <param name="Route">Page route to open (may carry a query, e.g. ?dir=Inward), or null when the
/// chord has no page in this app or the user has no access to that page.</param>
public sealed record ShortcutDef(string Group, string Chord, string Label, string? Route)
{
    public bool IsAvailable => Route != null;
    /// <summary>
    /// A space separates the steps of a sequence, so "alt+n t" is two presses and "alt+s" is one.
    /// </summary>
    public bool IsSequence => Chord.Contains(' ');

    /// <summary>Renders the chord as a list of its steps, e.g. "q i" -> "Q, then I",
    /// "ctrl+s" -> "Ctrl + S".</summary>
    public string Display => string.Join(", then ",
        Chord.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(step =>
            string.Join(" + ", step.Split('+', System.StringSplitOptions.RemoveEmptyEntries).Select(Key))));

    /// <summary>
    /// Steps are never empty because Display drops empty entries, so k[0] always exists. "esc"
    /// becomes "Esc" and "q" becomes "Q".
    /// </summary>
    private static string Key(string k) => k.Length == 1 ? k.ToUpperInvariant()
        : char.ToUpperInvariant(k[0]) + k[1..]; // ctrl, alt, space, esc
}

/// <summary>
/// Hardware keyboard shortcuts for BusinessApp on the platforms that have a keyboard: Windows and
/// Mac Catalyst. The shared chords come from <see cref="ShortcutCatalog"/>; the pages they open
/// in this app are listed in <see cref="Routes"/>.
/// </summary>
public sealed class ShortcutService
{
    /// <summary>
    /// Only these two platforms report a hardware keyboard here; on phones and tablets the shortcut
    /// sheet is expected to stay hidden.
    /// </summary>
    public static bool IsSupported =>
        Microsoft.Maui.Devices.DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.WinUI
        || Microsoft.Maui.Devices.DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.MacCatalyst;

    /// <summary>The tab title for a shortcut handler prefix.
    /// Delegates to <see cref="ShortcutCatalog.PrefixTitle"/>.</summary>
    public static string? PrefixTitle(string? prefix) => ShortcutCatalog.PrefixTitle(prefix);

    /// <param name="access">A shortcut for a feature the user cannot access is returned
    /// without its Route, so the sheet shows it but does nothing on it.</param>
    public IReadOnlyList<ShortcutDef> GetAll(AccessService access) => ShortcutCatalog.All
        .Select(s =>
        {
            // Chords the app has no page for leave route null, so they still appear in the sheet
            // but are marked unavailable.
            Routes.TryGetValue(s.Chord, out var route);
            if (route != null)
            {
                // The query is stripped so "/payments/new?dir=Inward" is checked against the
                // access rule for "/payments/new".
                var feature = AccessService.FeatureForPath(route.Split('?')[0]);
                // A path with no mapped feature is not gated and stays open to every user.
                if (feature != null && !access.Can(feature)) route = null;
            }
            return new ShortcutDef(s.Group, s.Chord, s.Label, route);
        })
        .ToList();

    // Chord -> page route in this app.
    static readonly Dictionary<string, string> Routes = new(System.StringComparer.OrdinalIgnoreCase)
    {
        // Workflow
        ["alt+s"] = "/doc/sales-invoice/new",
        ["alt+o"] = "/doc/sales-order/new",
        ["alt+p"] = "/doc/purchase-invoice/new",
        ["alt+b"] = "/doc/purchase-order/new",
        ["alt+t"] = "/payments/new?dir=Inward",
        ["alt+y"] = "/payments/new?dir=Outward",

        // Create masters
        ["alt+c"] = "/m/customer/new",
        ["alt+v"] = "/m/vendor/new",
        ["alt+i"] = "/m/product/new",
        ["alt+n t"] = "/m/fund-transfer/new",

        // Create (remaining new-document/master pages)
        ["alt+n c"] = "/doc/sales-credit-note/new",
        ["alt+n d"] = "/doc/sales-debit-note/new",
        ["alt+n b"] = "/m/bank-transaction/new",
        ["alt+n a"] = "/m/bank-account/new",
        ["alt+n j"] = "/m/stock-adjustment/new",

        // Go to
        ["alt+g d"] = "/home",
        ["alt+g s"] = "/doc/sales-invoice",
        ["alt+g o"] = "/doc/sales-order",
        ["alt+g p"] = "/doc/purchase-invoice",
        ["alt+g c"] = "/m/customer",
        ["alt+g v"] = "/m/vendor",
        ["alt+g i"] = "/product-management",
        ["alt+g m"] = "/payments",
        ["alt+g r"] = "/payments",
        ["alt+g b"] = "/banking",
        ["alt+g n"] = "/product-management",

        // Masters (list pages)
        ["alt+m l"] = "/m/ledger",
        ["alt+m g"] = "/m/account-group",
        ["alt+m b"] = "/m/bank-account",
        ["alt+m h"] = "/m/cash-account",
        ["alt+m p"] = "/m/product",
        ["alt+m k"] = "/m/category",
        ["alt+m u"] = "/m/uom",
        ["alt+m w"] = "/m/warehouse",
        // Financial years and branches are sections of the company's page here.
        ["alt+m f"] = "/m/company",
        ["alt+m c"] = "/m/company",
        ["alt+m n"] = "/m/company",

        // Reports
        ["alt+r n"] = "/reports",
        ["alt+r t"] = "/reports/trial-balance",
        ["alt+r p"] = "/reports/profit-loss",
        ["alt+r b"] = "/reports/balance-sheet",
        ["alt+r s"] = "/reports/sales-register",
        ["alt+r u"] = "/reports/purchase-register",
        ["alt+r o"] = "/reports/receivable",
        ["alt+r c"] = "/reports/cash-book",
        ["alt+r i"] = "/reports/live-stock",
        ["alt+r g"] = "/reports/gstr1",
        ["alt+r h"] = "/reports/gstr3b",
        ["alt+r x"] = "/reports/tax-summary",

        // App-only extensions
        ["alt+q"] = "/pos",
        ["alt+n q"] = "/doc/sales-quotation/new",
        ["alt+n r"] = "/rfq/new",
        ["alt+n v"] = "/doc/vendor-quotation/new",
        ["alt+n k"] = "/doc/purchase-credit-note/new",
        ["alt+n u"] = "/doc/purchase-debit-note/new",
        ["alt+g q"] = "/doc/sales-quotation",
        ["alt+g y"] = "/payments",
        ["alt+g t"] = "/m/fund-transfer",
        ["alt+k s"] = "/sales",
        ["alt+k p"] = "/purchases",
        ["alt+k b"] = "/banking",
        ["alt+k i"] = "/product-management",
        ["alt+k r"] = "/banking/reconcile",
    };
}
