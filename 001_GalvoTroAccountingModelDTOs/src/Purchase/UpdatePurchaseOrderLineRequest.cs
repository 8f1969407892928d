/*
 * Input record for updating one purchase order line, covering product references, quantity and
 * rate, discount details and tax amounts, all set by the caller through init-only properties;
 * nothing here derives one amount from another or validates them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record UpdatePurchaseOrderLineRequest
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

    /// <summary>
    /// Nullable discount and tax fields let an absent value stay distinct from zero, while the
    /// non-nullable amounts default to 0 when left unset.
    /// </summary>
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

    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}
