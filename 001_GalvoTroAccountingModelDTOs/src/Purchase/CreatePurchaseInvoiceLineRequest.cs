/*
 * Carries the input for one new purchase invoice line as a record whose values are fixed once set.
 * It holds product and location references, quantity and rate, discount details, and a tax split
 * by component with totals. Nothing here computes or checks any value, so every amount arrives
 * exactly as the sender supplies it.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record CreatePurchaseInvoiceLineRequest
{
    public int SortOrder { get; init; }

    public int? PurchaseOrderLineId { get; init; }

    public int ProductId { get; init; }
    public int? ProductVariantId { get; init; }
    public string? Description { get; init; }
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }

    /// <summary>
    /// Non-nullable amounts default to zero when omitted, so a missing value cannot be told apart
    /// from an explicit zero.
    /// </summary>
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

    public decimal CgstRate { get; init; }
    public decimal CgstAmount { get; init; }

    public decimal SgstRate { get; init; }
    public decimal SgstAmount { get; init; }

    public decimal IgstRate { get; init; }
    public decimal IgstAmount { get; init; }

    public decimal CessRate { get; init; }
    public decimal CessAmount { get; init; }

    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }

    public bool IsItcEligible { get; init; }
    public string? TaxabilityType { get; init; }
    public string? BatchNo { get; init; }
    public string? SerialNo { get; init; }

    /// <summary>
    /// Defaults to false when not set, because it has no initializer.
    /// </summary>
    public bool IsActive { get; init; }
}
