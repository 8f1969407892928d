using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Model.Pos;

/// <summary>
/// The barcode a scale prints on weighed produce.
///
/// The retailer picks a convention and a two-digit prefix, and scanning a weighed code puts
/// the right weight or value on the bill.
/// </summary>
public static class PosScale
{
    public const string Off = "Off";
    public const string Weight = "Weight";
    public const string Price = "Price";

    public static readonly string[] Modes = { Off, Weight, Price };

    /// <summary>
    /// What a scanned code means once a scale convention is in force.
    ///
    /// Null when the code is not a scale code at all — a packaged product, or a till that has
    /// none switched on — and the scan falls back to the ordinary lookup.
    /// </summary>
    public static ScaleRead? Read(string code, string mode, string prefix)
    {
        // This accepts only thirteen ASCII digits that start with the two-digit prefix and pass
        // the EAN check. Any miss returns null, so the scan falls back to the ordinary lookup.
        // Off, or any unknown mode, also returns null.
        if ((mode != Weight && mode != Price) || code is null || code.Length != 13 ||
            prefix is null || prefix.Length != 2 ||
            !code.All(char.IsAsciiDigit) || !code.StartsWith(prefix, StringComparison.Ordinal) ||
            !CheckDigitOk(code))
            return null;

        // Digits eight to twelve are the value; the thirteenth digit is the check.
        var paise = decimal.Parse(code.AsSpan(7, 5), CultureInfo.InvariantCulture);
        // A zero value is not a reading.
        if (paise <= 0)
            return null;

        // Digits three to seven are the item code, between the prefix and the value.
        var itemCode = code.Substring(2, 5);
        // The same five digits are read in thousandths for Weight and hundredths for Price. For
        // example, 01250 becomes 1.250 or 12.50.
        return mode == Weight
            ? new ScaleRead(itemCode, Weight: paise / 1000m, Amount: null)
            : new ScaleRead(itemCode, Weight: null, Amount: paise / 100m);
    }

    /// <summary>
    /// The ordinary EAN-13 check: digits one, three and so on carry weight one, the thirteenth
    /// makes the total a multiple of ten.
    /// </summary>
    public static bool CheckDigitOk(string ean13)
    {
        var sum = 0;
        for (var i = 0; i < 12; i++)
            sum += (ean13[i] - '0') * (i % 2 == 0 ? 1 : 3);
        // The outer modulo turns a remainder of zero into check digit 0, not 10. For example, a
        // sum of 57 needs 3 and a sum of 60 needs 0.
        return (10 - sum % 10) % 10 == ean13[12] - '0';
    }

    /// <summary>
    /// The product a scale code has named, by its five-digit item code.
    ///
    /// Scales are five digits, so they only serve products whose code or barcode is five digits
    /// too — the shorter of the two reads are tried as well, since a shop may have typed either
    /// a bare code or one zero-padded to scale width.
    /// </summary>
    public static PosProductDto? Find(IEnumerable<PosProductDto> products, string itemCode)
    {
        // For example, "00042" becomes "42". An all-zero code trims to empty and gets no second
        // try.
        var shortCode = itemCode.TrimStart('0');

        // SKU, code and barcode all count, compared without regard to case.
        static bool is5(PosProductDto p, string c) =>
            string.Equals(p.Sku, c, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(p.Code, c, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(p.Barcode, c, StringComparison.OrdinalIgnoreCase);

        // The padded code is tried first, so a product typed at scale width wins over one typed
        // bare.
        var product = products.FirstOrDefault(p => is5(p, itemCode));
        if (product is null && shortCode.Length > 0)
            product = products.FirstOrDefault(p => is5(p, shortCode));
        return product;
    }

    /// <summary>
    /// How many to sell. A weighed line sells what was weighed; a valued line sells as much as
    /// that money buys at the product's rate.
    /// </summary>
    public static decimal? Quantity(ScaleRead read, PosProductDto product)
    {
        if (read.Weight is { } w)
            return w;

        // A valued line needs the product's rate, and a rate of zero or less gives no quantity.
        if (read.Amount is not { } amount || product.Rate is not { } rate || rate <= 0)
            return null;

        // For example, 50.00 at a rate of 40 sells 1.250. An amount that rounds to 0.000 at three
        // places gives null.
        var qty = Math.Round(amount / rate, 3, MidpointRounding.AwayFromZero);
        return qty > 0 ? qty : null;
    }
}

/// <summary>What a scale code says. Exactly one of the two is set.</summary>
public sealed record ScaleRead(string ItemCode, decimal? Weight, decimal? Amount);
