using System.Collections.Generic;
using System.Linq;

namespace GalvoTro.Accounting.Model.DTOs.Trade;
//  Kept in one file because "price above N earns slab two" must never be
// written twice — two copies is two moments where the billing screens can
// stop agreeing.

/// <summary>
///  The tax line for one line item. Slab two is tried first: a line above its
/// threshold outranks the product's own rate, in either direction, downward
/// included.
/// </summary>
public static class GstSlab
{
    /// <summary>
    /// Returns (tax code id, percent). The price is per piece, so quantity never lifts a line into
    /// slab two: 5 pieces at 800 stay under a 1000 slab even though the line totals 4000.
    /// </summary>
    public static (int, decimal)? Pick(LineOptionsDto o, decimal pricePerPiece)
    {
        // Slab two needs price, code and percent all set, and missing any one falls through to the
        // default. The test is strictly above: with a slab of 1000, a price of 1000 keeps the
        // default and 1000.01 takes slab two.
        if (o.GstSlabPrice is decimal slab
            && o.GstAboveTaxCodeId is int aboveCode
            && o.GstAbovePercent is decimal above
            && pricePerPiece > slab)
            return (aboveCode, above);
        // Code and percent must both be present. A code with no percent gives null, not a zero
        // rate.
        if (o.DefaultTaxCodeId is int code && o.DefaultTaxPercent is decimal pct)
            return (code, pct);
        // Null is distinct from a zero percent. It means neither pair is configured for this item.
        return null;
    }
}

// ── Quick screens: shared shapes ──────────────────────────────────────────────

/// <summary>
///  One party, reduced to what a search-as-you-type dropdown needs.
/// </summary>
public sealed class QuickPartyDto
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string? Phone { get; set; }
    public string? Email { get; set; }
}

/// <summary>
///  Created from the search box when nothing matched — otherwise billing stops
/// for the length of a typing pause. Deliberately no ledger account and no GST
/// behaviour: the full screen is where those get set, and a party born here is
/// meant to be finished there.
/// </summary>
public sealed class QuickPartyRequest
{
    public bool Purchase { get; set; }
    public string Name { get; set; } = "";
    public string Phone { get; set; } = "";
}

public sealed class QuickProductDto
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string? Code { get; set; }
    public string? Unit { get; set; }
    /// <summary>Sale rate for sales, purchase rate for purchases — the screen asks for one door.</summary>
    public decimal? Rate { get; set; }
    public decimal TaxPercent { get; set; }
    public decimal Stock { get; set; }
    /// <summary>Preferred one is what a tile shows; null means the placeholder.</summary>
    public string? ImageUrl { get; set; }
}

/// <summary>
///  A picked product's thumbnail arrives as a photo straight off the camera, so
/// it travels as base64 in a small JSON body rather than a multipart file
/// field.
/// </summary>
public sealed class QuickImageRequest
{
    public string Base64 { get; set; } = "";
}

public sealed class QuickOrderLine
{
    public int ProductId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Rate { get; set; }
}

/// <summary>
///  One order, body-wise rather than gesture-wise: the whole basket lands as
/// one document — so a half-filled cart never posts itself.
/// </summary>
public sealed class QuickOrderRequest
{
    public bool Purchase { get; set; }
    public int PartyId { get; set; }
    public List<QuickOrderLine> Lines { get; set; } = new();
    /// <summary>Client-generated UUID, so a double-tap on Save cannot write two documents.</summary>
    public string ClientRequestId { get; set; } = "";
}

/// <summary>What a saved quick order hands back to the screen.</summary>
public sealed class QuickOrderResult
{
    public int Id { get; set; }
    public string DocumentNo { get; set; } = "";
    public decimal GrandTotal { get; set; }
    public decimal Tax { get; set; }
    public QuickPartyDto Party { get; set; } = new();
}

/// <summary>
///  An id and a display name, for the pickers that have no other shape of their
/// own — the salesman list on quick sale, above all.
/// </summary>
public class NamedId
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
}
public class PartyRateDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    /// <summary>The named product's own name, joined for the list view.</summary>
    public string ProductName { get; set; } = "";
    public decimal Rate { get; set; }
    public decimal? NormalRate { get; set; }
}

/// <summary>
///  What the list view adds to every line style: the party's named rates resolved
/// against a base and against the product's own stocked set.
/// </summary>
public class RateDto
{
    public int ProductId { get; set; }
    /// <summary>Null when the party has no rate line for this product at all.</summary>
    public decimal? Rate { get; set; }
    /// <summary>Display text for the standard the Rate above was matched against; null when there is none.</summary>
    public string? Source { get; set; }
}
