/*
 * Holds one editable document line and keeps its money fields in step with quantity, rate,
 * discount and tax. Recalc derives gross, discount, taxable, the three tax splits and net, each
 * rounded to two places. ToJson runs Recalc first, so the payload always matches the current
 * inputs, then writes every field and lays the Extra entries over them. FromJson goes the other
 * way through the J readers, working out missing percentages from the server's amounts. It also
 * keeps the sales or purchase order line id in Extra, so ToJson sends it back.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Models;

/// <summary>
/// One row being edited. Totals/tax are derived locally from qty/rate/disc/tax; <see cref="Extra"/>
/// carries any server field verbatim so an Edit can round-trip the full payload.
/// </summary>
public sealed class DocLine
{
    public int? ProductId { get; set; }

    public string? Description { get; set; }

    public int? HsnSacId { get; set; }

    public int? UomId { get; set; }

    public int? WarehouseId { get; set; }

    public int? TaxCodeId { get; set; }

    public decimal Quantity { get; set; } = 1;

    public decimal Rate { get; set; }

    public decimal DiscountPct { get; set; }

    public decimal TaxPct { get; set; }

    /// <summary>Variant + batch tracking — required by the server when the product is tracked.</summary>
    public int? ProductVariantId { get; set; }

    public string? BatchNo { get; set; }

    public string? SerialNo { get; set; }

    public decimal Gross { get; private set; }

    public decimal DiscountAmount { get; private set; }

    public decimal Taxable { get; private set; }

    public decimal Cgst { get; private set; }

    public decimal Sgst { get; private set; }

    public decimal Igst { get; private set; }

    public decimal Tax => Cgst + Sgst + Igst;

    public decimal Net { get; private set; }

    public Dictionary<string, JsonNode?> Extra { get; } = new();

    public void Recalc(bool intraState)
    {
        // Each stage rounds before the next. Example: Quantity 3, Rate 10.50 gives Gross 31.50. A
        // 10% discount gives 3.15, Taxable 28.35, and 18% tax gives 5.103, which rounds to 5.10.
        Gross = Math.Round(Quantity * Rate, 2);
        DiscountAmount = DiscountPct > 0 ? Math.Round(Gross * DiscountPct / 100, 2) : 0m;
        // If the discount is over 100%, the amount taxed is clamped to zero instead of going
        // negative.
        Taxable = Math.Round(Math.Max(0, Gross - DiscountAmount), 2);
        decimal t = TaxPct > 0 ? Math.Round(Taxable * TaxPct / 100, 2) : 0m;
        if (intraState)
        {
            Cgst = Math.Round(t / 2, 2);
            // Sgst is the remainder, not a second rounded half, so the two halves always add back
            // to t. Example: t 5.11 gives Cgst Math.Round(2.555) = 2.56 (decimal rounds half to
            // even) and Sgst 2.55.
            Sgst = t - Cgst;
            Igst = 0;
        }
        else
        {
            Cgst = 0;
            Sgst = 0;
            Igst = t;
        }

        Net = Math.Round(Taxable + t, 2);
    }

    public JsonObject ToJson(int sortOrder, bool intraState)
    {
        Recalc(intraState);
        // The rate fields repeat the amount split: half the percentage to each of cgst and sgst
        // when intra-state, otherwise the whole percentage to igst.
        decimal half = TaxPct / 2;
        JsonObject o = new()
        {
            ["sortOrder"] = sortOrder,
            ["productId"] = ProductId ?? 0,
            ["description"] = Description,
            ["hsnSacId"] = HsnSacId,
            ["uomId"] = UomId,
            ["warehouseId"] = WarehouseId,
            ["quantity"] = Quantity,
            ["rate"] = Rate,
            ["grossAmount"] = Gross,
            ["discountPercentage"] = DiscountPct > 0 ? DiscountPct : null,
            ["discountAmount"] = DiscountAmount,
            ["taxableAmount"] = Taxable,
            ["taxCodeId"] = TaxCodeId,
            ["taxPercentage"] = TaxPct,
            ["cgstRate"] = intraState ? half : 0m,
            ["cgstAmount"] = Cgst,
            ["sgstRate"] = intraState ? half : 0m,
            ["sgstAmount"] = Sgst,
            ["igstRate"] = intraState ? 0m : TaxPct,
            ["igstAmount"] = Igst,
            ["cessAmount"] = 0m,
            ["totalTaxAmount"] = Tax,
            ["netAmount"] = Net,
            ["isActive"] = true,
            ["productVariantId"] = ProductVariantId,
            ["batchNo"] = BatchNo,
            ["serialNo"] = SerialNo,
        };
        // Extra is applied after the fixed keys, so any Extra entry with the same name replaces
        // the computed value.
        foreach ((string k, JsonNode? v) in Extra)
        {
            // A JsonNode can belong to only one parent. Cloning lets the same line be serialized
            // again without the nodes already attached elsewhere.
            o[k] = v?.DeepClone();
        }

        return o;
    }

    /// <summary>
    /// Blank or whitespace-only batch and serial numbers become null, so they are sent as null and
    /// not as empty text.
    /// </summary>
    private static string? NullIfEmpty(string? s) => string.IsNullOrWhiteSpace(s) ? null : s;

    public static DocLine FromJson(JsonElement e)
    {
        DocLine line = new()
        {
            ProductId = J.Int(e, "productId"),
            Description = J.First(e, "productName", "description"),
            HsnSacId = J.Int(e, "hsnSacId"),
            UomId = J.Int(e, "uomId"),
            WarehouseId = J.Int(e, "warehouseId"),
            TaxCodeId = J.Int(e, "taxCodeId"),
            Quantity = J.Dec(e, "quantity"),
            Rate = J.Dec(e, "rate"),
            DiscountPct = J.Dec(e, "discountPercentage"),
            TaxPct = J.Dec(e, "taxPercentage"),
            ProductVariantId = J.Int(e, "productVariantId"),
            BatchNo = NullIfEmpty(J.Str(e, "batchNo")),
            SerialNo = NullIfEmpty(J.Str(e, "serialNo")),
        };

        // Some documents carry no explicit rate on their lines but imply one from the totals —
        // mirrors the web client's fromServerLine so totals reproduce the server's.
        if (line.TaxPct == 0 && J.Dec(e, "taxableAmount") > 0 && J.Dec(e, "totalTaxAmount") > 0)
        {
            // Example: taxableAmount 1000 and totalTaxAmount 180 give TaxPct 18.00. This only runs
            // when both amounts are positive, which also rules out division by zero.
            line.TaxPct = Math.Round(J.Dec(e, "totalTaxAmount") / J.Dec(e, "taxableAmount") * 100, 2);
        }

        if (line.DiscountPct == 0 && J.Dec(e, "discountAmount") > 0 && J.Dec(e, "grossAmount") > 0)
        {
            // Example: discountAmount 50 on grossAmount 400 gives DiscountPct 12.50.
            line.DiscountPct = Math.Round(J.Dec(e, "discountAmount") / J.Dec(e, "grossAmount") * 100, 2);
        }

        foreach (string k in new[] { "salesOrderLineId", "purchaseOrderLineId" })
        {
            int? v = J.Int(e, k);
            if (v != null)
            {
                // Only ids that are present are kept. ToJson copies them back unchanged, so an
                // edited line stays linked to its order line.
                line.Extra[k] = v;
            }
        }

        return line;
    }
}
