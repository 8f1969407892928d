/*
 * Carries the full state of one purchase credit note line, with its foreign-key ids, the
 * per-component tax amounts and RowVersion, which the lighter list-item row omits.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Detail read response for a single PurchaseCreditNote line row.
/// </summary>
/// <remarks>
/// ProductName and TaxCodeName are denormalised for display.
/// </remarks>
public sealed record PurchaseCreditNoteLineResponse
{
    public int Id { get; init; }
    
    public int PurchaseCreditNoteId { get; init; }
    
    public int SortOrder { get; init; }
    
    public int ProductId { get; init; }
    
    public string ProductName { get; init; }
    
    public string? Description { get; init; }
    
    /// <summary>
    /// Holds the id only, whereas the list row carries the HSN/SAC code text.
    /// </summary>
    public int? HsnSacId { get; init; }
    
    public int? UomId { get; init; }
    
    public decimal Quantity { get; init; }
    
    public decimal Rate { get; init; }
    
    public decimal TaxableAmount { get; init; }
    
    public int? TaxCodeId { get; init; }
    
    public string? TaxCodeName { get; init; }
    
    /// <summary>
    /// Tax components are non-nullable decimals, so an unset one reads as 0.
    /// </summary>
    public decimal CgstAmount { get; init; }
    
    public decimal SgstAmount { get; init; }
    
    public decimal IgstAmount { get; init; }
    
    public decimal CessAmount { get; init; }
    
    public decimal TotalTaxAmount { get; init; }
    
    public decimal NetAmount { get; init; }
    
    public bool IsActive { get; init; }
    
    /// <summary>
    /// No initializer, so it stays null unless the creator sets it.
    /// </summary>
    public byte[] RowVersion { get; init; }
}
