using System;
using System.Collections.Generic;
using System.Linq;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Model.Pos;

/// <summary>
/// The one thing worth doing the moment a barcode is complete: anything but a match means
/// scanning into nothing, so the caller opens a search instead.
/// </summary>
public static class PosScan
{
    /// <summary>
    /// The product a code names by its barcode, SKU or code, or else the product and the sale option
    /// whose barcode it is. The first match wins, products before their options; null when the code
    /// names nothing.
    /// </summary>
    public static (PosProductDto Product, PosSaleOption? Option)? Exact(
        IEnumerable<PosProductDto> products, string code)
    {
        // The sequence is walked twice, so it is materialised once rather than enumerated again.
        var all = products as IReadOnlyCollection<PosProductDto> ?? products.ToList();
        // Every product's own barcode, SKU and code are checked before any option barcode. A
        // product code therefore beats an option with the same barcode.
        var alternate = all.FirstOrDefault(p => Says(p.Barcode) || Says(p.Sku) || Says(p.Code));
        if (alternate != null)
            return (alternate, null);

        foreach (var p in all)
        {
            var way = p.Options.FirstOrDefault(o => Says(o.Barcode));
            if (way != null)
                return (p, way);
        }
        return null;

        bool Says(string? value) => string.Equals(value, code, StringComparison.OrdinalIgnoreCase);
    }
}
