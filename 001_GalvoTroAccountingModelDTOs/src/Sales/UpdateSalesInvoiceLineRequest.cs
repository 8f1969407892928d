/*
 * Carries the complete replacement state of a sales invoice line, checked by DataAnnotations
 * attributes before use. The caller supplies every amount, tax split and discount detail. Nothing
 * here computes or cross-checks totals, so values such as NetAmount are taken as given. RowVersion
 * lets the update be tied to the version of the row the caller last read.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Update request. The caller passes the full object — same convention
/// as every other UpdateXRequest in the codebase.
/// </summary>
public sealed record UpdateSalesInvoiceLineRequest
{
    /// <summary>
    /// SortOrder must fall between 1 and 1000 inclusive, so 0 or 1001 fails validation.
    /// </summary>
    [Required] [Range(1, 1000)] public required int SortOrder { get; init; }
    public int? SalesOrderLineId { get; init; }
    [Required] [Range(1, int.MaxValue)] public required int ProductId { get; init; }
    public int? ProductVariantId { get; init; }
    [Required] [MaxLength(500)] public required string Description { get; init; }
    [MaxLength(100)] public string? BatchNo { get; init; }
    [MaxLength(100)] public string? SerialNo { get; init; }
    public int? HsnSacId { get; init; }
    /// <summary>
    /// RangeAttribute treats null as valid, so UomId may be left out, but a supplied 0 fails.
    /// </summary>
    [Range(1, int.MaxValue)] public int? UomId { get; init; }
    public int? WarehouseId { get; init; }
    /// <summary>
    /// [Required] cannot fail on a non-nullable decimal. The required modifier forces a value to be
    /// set, and the Range lower bound of 0 rejects negative amounts.
    /// </summary>
    [Required] [Range(0, double.MaxValue)] public required decimal Quantity { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal Rate { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal GrossAmount { get; init; }
    public decimal? DiscountPercentage { get; init; }
    [MaxLength(20)] public string? DiscountSource { get; init; }
    [MaxLength(2000)] public string? DiscountBreakdown { get; init; }
    public int? DiscountPolicyId { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal DiscountAmount { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public decimal? TaxPercentage { get; init; }
    /// <summary>
    /// CGST, SGST, IGST and cess each come as a separate rate and amount pair, and each value is
    /// only checked for being non-negative.
    /// </summary>
    [Required] [Range(0, double.MaxValue)] public required decimal CgstRate { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal CgstAmount { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal SgstRate { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal SgstAmount { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal IgstRate { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal IgstAmount { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal CessRate { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal CessAmount { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal TotalTaxAmount { get; init; }
    [Required] [Range(0, double.MaxValue)] public required decimal NetAmount { get; init; }
    [Required] [MaxLength(30)] public required string TaxabilityType { get; init; }
    [Required] public required bool IsActive { get; init; }

    /// <summary>
    /// Concurrency token.
    /// </summary>
    [Required] [MinLength(1)] public required byte[] RowVersion { get; init; }
}
