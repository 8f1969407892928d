/*
 * Declares two sealed records with init-only properties for editing purchase invoices. One carries
 * a single invoice line with quantity, rate, discount and per-component tax figures. The other
 * links an invoice to a referenced document.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Record equality compares RowVersion by array reference rather than by content, so two requests
/// holding equal bytes in separate arrays are unequal.
/// </summary>
public sealed record UpdatePurchaseInvoiceLineRequest
{
    public int SortOrder { get; init; }
    public int? PurchaseOrderLineId { get; init; }
    public int ProductId { get; init; }
    public int? ProductVariantId { get; init; }
    public string? Description { get; init; }
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    /// <summary>
    /// Gross, taxable and net amounts arrive as given, and nothing here derives or checks them
    /// against Quantity times Rate.
    /// </summary>
    public decimal GrossAmount { get; init; }
    public decimal? DiscountPercentage { get; init; }
    public string? DiscountSource { get; init; }
    public string? DiscountBreakdown { get; init; }
    public int? DiscountPolicyId { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public decimal? TaxPercentage { get; init; }
    /// <summary>
    /// These non-nullable rates and amounts default to zero when omitted, while TaxPercentage is
    /// nullable, so its absence stays distinguishable.
    /// </summary>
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
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record PurchaseInvoiceReferenceResponse
{
    public int Id { get; init; }
    public int PurchaseInvoiceId { get; init; }
    /// <summary>
    /// The null-forgiving initializer only silences the nullable warning, so ReferenceType stays
    /// null unless the initializer sets it.
    /// </summary>
    public string ReferenceType { get; init; } = null!;
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
