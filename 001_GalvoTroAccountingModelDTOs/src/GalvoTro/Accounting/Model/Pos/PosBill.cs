using System;
using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Model.Pos;

/// <summary>
/// What a till bill is. A shop that is not VAT-registered cannot collect tax and cannot put
/// GSTIN on a tax invoice; a shop registered under the composition scheme can sell to
/// end-consumers but never collects tax either, and says so on the bill. Both print without
/// tax.
/// </summary>
public static class PosBillTypes
{
    /// <summary>
    /// These are compared by exact string equality. ChargesTax and Title treat any other value,
    /// including null, as a tax invoice.
    /// </summary>
    public const string TaxInvoice = "TaxInvoice";
    public const string Composition = "Composition";
    public const string Unregistered = "Unregistered";

    /// <summary>Which of the three kinds a bill is marked as.</summary>
    public static readonly string[] All = { TaxInvoice, Composition, Unregistered };

    /// <summary>Only a tax invoice carries tax.</summary>
    public static bool ChargesTax(string billType) =>
        billType != Composition && billType != Unregistered;

    /// <summary>The heading a bill is printed under.</summary>
    public static string Title(string billType) => billType switch
    {
        Composition => "BILL OF SUPPLY",
        Unregistered => "CASH MEMO",
        _ => "TAX INVOICE",
    };

    /// <summary>The bill in GST terms.</summary>
    public static string DocumentType(string billType) => billType switch
    {
        Composition => "Bill of Supply",
        Unregistered => "Cash Memo",
        _ => "Tax Invoice",
    };

    /// <summary>
    /// The line a composition bill carries instead of GSTIN and tax columns.
    /// </summary>
    public static string? Declaration(string billType) =>
        billType == Composition
            ? "Composition taxable person, not eligible to collect tax on supplies"
            : null;
}

/// <summary>
/// What a till will accept for a sale.
///
/// The minimum rate is the floor, and the MRP, with tax when tax is added on top, is the ceiling.
/// </summary>
public static class PosRules
{
    /// <summary>
    /// What stops a sale at <paramref name="rate"/>, or nothing if it may go through.
    /// </summary>
    public static string? CheckRate(PosProductDto product, decimal rate,
        bool pricesIncludeTax, bool chargesTax)
    {
        // A rate of zero or less is turned away before the floor and MRP checks.
        if (rate <= 0)
            return "The rate must be more than zero.";
        // This is an upper limit on the rate itself, whatever the MRP says.
        if (rate > 99_999_999)
            return "The rate is too large.";
        // A minimum rate of zero or less means the product has no floor.
        if (product.MinRate is { } floor && floor > 0 && rate < floor)
            return $"{product.Name}: the lowest allowed rate is {floor:0.00}.";
        if (product.Mrp is { } max && max > 0)
        {
            // Tax goes on top only when the bill charges tax and the rate excludes it. For
            // example, a rate of 100 at 18% is 118 against the MRP, so an MRP of 118 passes.
            // Otherwise the rate is already the shelf price.
            var gross = chargesTax && !pricesIncludeTax
                ? rate * (1 + product.TaxPercent / 100m)
                : rate;
            // Half a paisa of rounding is not an overcharge.
            if (gross > max + 0.005m)
                return $"{product.Name}: {gross:0.00} is more than the MRP {max:0.00}.";
        }
        // Null is the only answer that lets the sale go through.
        return null;
    }
}
