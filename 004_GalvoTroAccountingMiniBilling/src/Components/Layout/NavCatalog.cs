/*
 * Holds a fixed table of navigation pages, each carrying a group, route, title, subtitle, icon
 * name and extra search words, and looks pages up by route. Find scans the array in order and
 * returns the first page whose route matches, ignoring case.
 */
using System;
using System.Linq;

namespace GalvoTro.Accounting.MiniBilling.Components.Layout;

/// <summary>
/// Words is an optional space-separated list of extra terms for the page.
/// </summary>
public sealed record NavPage(string Group, string Route, string Title, string Subtitle, string Icon, string Words = "");

public static class NavCatalog
{
    /// <summary>
    /// The New order page has an empty route, so Find("") returns it. The other routes differ from
    /// each other, so the first-match rule never has to choose between pages.
    /// </summary>
    public static readonly NavPage[] Pages =
    {
        new("Sell","dashboard","Dashboard","How the shop is doing today","home","overview insights"),
        new("Sell","","New order","Item, Enter, quantity, Enter","bolt","bill sale invoice counter"),
        new("Sell","orders","Bills","Find, print, share or cancel","file","invoice reprint pdf"),
        new("Stock","items","Items","What you sell and at what rate","package","product price barcode stock"),
        new("Stock","purchases","Purchases","Goods bought from vendors","cart","buy inward"),
        new("People","customers","Customers","Who you sell to","users","party mobile"),
        new("People","vendors","Vendors","Who you buy from","truck","supplier"),
        new("Money","money","Money","Collect and pay what is due","rupee","receipt payment udhaar credit"),
        new("Money","reports","Reports","Sales, tax, stock and dues","chart","gst csv pdf"),
        new("System","move","Move to Accounting","Take your data to GalvoTro Accounting","send","migration upgrade export"),
        new("System","backup","Backup","Keep your data safe","archive","restore copy"),
        new("System","health","Health","The app checks and repairs itself","pulse","support problem log"),
        new("System","subscription","Subscription","Licence and updates","shield","renew activate version"),
        new("System","settings","Settings","Shop, order, print and lock","settings","printer gst pin")
    };

    /// <summary>
    /// A null or unknown route matches nothing and yields null, while "DASHBOARD" finds the
    /// Dashboard page.
    /// </summary>
    public static NavPage Find(string route) =>
        Pages.FirstOrDefault(p => p.Route.Equals(route, StringComparison.OrdinalIgnoreCase));
}
