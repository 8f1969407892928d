/*
 * Immutable, init-only data shapes for sales credit notes: an update request for one line, a
 * trimmed line row for lists, and a per-tax-code tax breakup row; none of them compute or check
 * values.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// A single line on a Sales Credit Note.
/// </summary>
public sealed record UpdateSalesCreditNoteLineRequest
{
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
    public string? Description { get; init; }
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    /// <summary>
    /// Amounts are carried as supplied; nothing here derives TaxableAmount, tax totals or NetAmount
    /// from Quantity and Rate.
    /// </summary>
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make two
    /// requests unequal.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

/// <summary>Lightweight projection for list views on a credit note line.</summary>
public sealed record SalesCreditNoteLineListItem
{
    public int Id { get; init; }
    public int SortOrder { get; init; }
    /// <summary>
    /// Holds display names and codes instead of the update request's ids, and has no tax split or
    /// RowVersion.
    /// </summary>
    public string? ProductName { get; init; }
    public string? Description { get; init; }
    public string? HsnSacCode { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
}

/// <summary>
/// Tax breakup row tied to a specific tax code on a credit note.
/// </summary>
public sealed record SalesCreditNoteTaxBreakupResponse
{
    public int Id { get; init; }
    /// <summary>
    /// Links the row to its credit note by id, and TaxCodeId selects which tax code the amounts
    /// belong to.
    /// </summary>
    public int SalesCreditNoteId { get; init; }
    public int TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    public decimal TaxPercentage { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
