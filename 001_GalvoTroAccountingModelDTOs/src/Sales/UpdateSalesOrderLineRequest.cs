/*
 * Carries the full set of values for changing one sales order line, including amounts already
 * worked out for discount and tax. The record holds them exactly as given and neither computes nor
 * checks any of them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record UpdateSalesOrderLineRequest
{
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
    public int? ProductVariantId { get; init; }
    public string? Description { get; init; }
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal GrossAmount { get; init; }

    // Discount
    public decimal? DiscountPercentage { get; init; }
    /// <summary>
    /// Declared non-nullable but has no default, so it stays null when an initializer leaves it
    /// out.
    /// </summary>
    public string DiscountSource    { get; init; }
    public string? DiscountBreakdown { get; init; }
    public int? DiscountPolicyId    { get; init; }
    public decimal DiscountAmount   { get; init; }

    // Tax
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId        { get; init; }
    public decimal? TaxPercentage { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }

    public bool IsActive { get; init; }
    /// <summary>
    /// A nullable byte array kept as supplied; nothing in this record reads or compares it.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
