/*
 * Describes one line of a sales order being created, as an immutable record whose init-only
 * properties carry product, quantity, discount and tax figures; it holds data only and derives
 * none of its amounts from the others.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record CreateSalesOrderLineRequest
{
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
    public int? ProductVariantId { get; init; }
    /// <summary>
    /// The null-forgiving default only silences the nullable warning; if the caller omits
    /// Description it is still null.
    /// </summary>
    public string Description { get; init; } = null!;
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal GrossAmount { get; init; }
    public decimal? DiscountPercentage { get; init; }
    public string? DiscountSource { get; init; }
    public string? DiscountBreakdown { get; init; }
    public int? DiscountPolicyId { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public decimal? TaxPercentage { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }
    /// <summary>
    /// Defaults to true, so a line is active unless the request sets it false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
