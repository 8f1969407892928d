/*
 * Immutable response record carrying one sales invoice line: its product, quantity and rate,
 * gross, discount, taxable and net amounts, and a per-line GST tax split into CGST, SGST, IGST and
 * cess. Every property is init-only, so values are fixed once an object initializer builds the
 * record.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Response for a sales invoice line with full per-line tax breakdown.
///
/// <c>DiscountSource</c>, <c>DiscountBreakdown</c> and
/// <c>DiscountPolicyId</c> carry the discount-policy choice for the line.
/// </summary>
public sealed record SalesInvoiceLineResponse
{
    public int Id { get; init; }
    public int SalesInvoiceId { get; init; }
    public int SortOrder { get; init; }
    public int? SalesOrderLineId { get; init; }
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public int? ProductVariantId { get; init; }
    public string? Description { get; init; }
    public string? BatchNo { get; init; }
    public string? SerialNo { get; init; }
    public int? HsnSacId { get; init; }
    public string? HsnSacCode { get; init; }
    public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal GrossAmount { get; init; }
    /// <summary>
    /// Nullable members such as this percentage stay null when the initializer omits them, which
    /// lets a reader tell "not given" from zero.
    /// </summary>
    public decimal? DiscountPercentage { get; init; }
    public string? DiscountSource { get; init; }
    public string? DiscountBreakdown { get; init; }
    public int? DiscountPolicyId { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    public decimal? TaxPercentage { get; init; }
    /// <summary>
    /// The tax rates and amounts are non-nullable, so any left unset read as 0 rather than null.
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
    public string? TaxabilityType { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The null-forgiving default only silences the compiler, so RowVersion is still null unless
    /// set. Record equality compares this array by reference.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
