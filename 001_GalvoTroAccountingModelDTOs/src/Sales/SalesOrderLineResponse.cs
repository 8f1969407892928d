/*
 * Carries one line of a sales order as a sealed record with init-only properties, covering
 * product, HsnSac, unit, warehouse, quantity, rate, discount, tax and amount fields. No value is
 * computed here, so whatever builds the record must fill the amounts consistently.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesOrderLineResponse
{
    public int Id { get; init; }
    public int SalesOrderId { get; init; }
    public int SortOrder { get; init; }

    public int ProductId { get; init; }
    /// <summary>
    /// The null! initializer only silences the nullable warning; ProductName stays null unless an
    /// initializer sets it.
    /// </summary>
    public string ProductName { get; init; } = null!;
    public int? ProductVariantId { get; init; }
    public string? Description { get; init; }

    public int? HsnSacId { get; init; }
    public string? HsnSacCode { get; init; }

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
    public string? TaxCodeName { get; init; }
    public decimal? TaxPercentage { get; init; }

    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }

    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two responses holding identical bytes
    /// in separate arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
