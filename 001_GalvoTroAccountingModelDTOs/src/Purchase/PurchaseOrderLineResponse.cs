/*
 * Holds one purchase order line as an immutable record with init-only properties. It pairs
 * product, HSN/SAC, unit and warehouse identifiers with the line's quantity, rate, and its gross,
 * discount, taxable, per-tax and net amounts. Nothing here computes or checks these amounts, and
 * any non-nullable decimal left unset stays zero.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Full-detail projection for a purchase order line. Includes the full
/// commercial breakdown (gross, discount, taxable amount,
/// CGST/SGST/IGST split, CESS).
/// </summary>
public sealed record PurchaseOrderLineResponse
{
    public int Id { get; init; }
    public int PurchaseOrderId { get; init; }
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public int? ProductVariantId { get; init; }
    public string? Description { get; init; }
    public int? HsnSacId { get; init; }
    public string? HsnSacCode { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal GrossAmount { get; init; }

    // Line-level discount.
    public decimal? DiscountPercentage { get; init; }
    public string? DiscountSource { get; init; }
    public string? DiscountBreakdown { get; init; }
    public int? DiscountPolicyId { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    /// <summary>
    /// Unlike the tax amounts below it, this is nullable, so a missing percentage stays distinct
    /// from zero.
    /// </summary>
    public decimal? TaxPercentage { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The null-forgiving initializer only silences warnings, so RowVersion remains null unless an
    /// initializer sets it; the record's generated equality compares this array by reference, so
    /// two lines holding equal bytes in separate arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
