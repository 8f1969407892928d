/*
 * Keeps the trade front page's tiles as one static, ordered list of records. It is built once,
 * when the class is first used, and a page reads it and lays the tiles out under their Group
 * headings. Nothing else here does any work.
 */
namespace GalvoTro.Accounting.Trade.UI;

/// <summary>One tile of the trade front page.</summary>
public sealed record TradeLink(string Group, string Title, string Href, string Note);

/// <summary>The pages of this library, in the groups the front page (/trade) shows them in.</summary>
public static class TradeLinks
{
    /// <summary>
    /// Entries that share a Group sit together, in display order. This gives four runs: Orders (4),
    /// Credit and collections (3), Parties (2) and Products (4). The list is exposed as
    /// IReadOnlyList, so callers cannot add or remove tiles through this reference.
    /// </summary>
    public static readonly IReadOnlyList<TradeLink> All =
    [
        new("Orders", "Quick sales order", "/quick-order", "Customer, items, review: an order in a few keys"),
        new("Orders", "Quick purchase order", "/quick-order/purchase", "The same for a vendor"),
        new("Orders", "Take an order", "/trade/order", "For the salesman on the phone"),
        new("Orders", "Delivery challan", "/trade/challan", "Items and parcels on a dispatch, with LR and transport"),
        new("Credit and collections", "Credit control", "/trade/credit", "Limits, overdue holds and owner approvals"),
        new("Credit and collections", "Payment reminders", "/trade/dues", "Who owes what, bill by bill"),
        new("Credit and collections", "Overdue interest", "/trade/interest", "Interest on late bills, as a working sheet"),
        new("Parties", "Party rates", "/trade/rates", "Price list, broker and special rates of a customer"),
        new("Parties", "Brokers and commission", "/trade/agents", "Brokers, mechanics and salesmen, and what they earn"),
        new("Products", "Units and packs", "/trade/units", "Box, strip, bale: packs of the base unit"),
        new("Products", "Product trade settings", "/trade/products", "Part numbers, warranty, GST slab, schemes"),
        new("Products", "Lots, serials and variants", "/trade/lots", "Lot stock, expiry, warranty trace"),
        new("Products", "Barcode labels", "/trade/labels", "Many items, many copies, one print"),
    ];
}
