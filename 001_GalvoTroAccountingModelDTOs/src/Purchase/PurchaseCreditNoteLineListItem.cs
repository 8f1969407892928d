namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Lightweight line row for inline grid display on the document detail page.
/// </summary>
/// <remarks>
/// Excludes RowVersion, CreatedBy/ModifiedBy audit fields, and navigation references.
/// ProductName is denormalised for display convenience.
/// </remarks>
public sealed record PurchaseCreditNoteLineListItem
{
    /// <summary>
    /// There is no RowVersion here, so the concurrency version has to come from the detail record.
    /// </summary>
    public int Id { get; init; }
    
    public int SortOrder { get; init; }
    
    public string ProductName { get; init; }
    
    public string? Description { get; init; }
    
    /// <summary>
    /// Holds the code text rather than the HsnSacId kept on the detail record; null when none is
    /// set.
    /// </summary>
    public string? HsnSacCode { get; init; }
    
    public decimal Quantity { get; init; }
    
    public decimal Rate { get; init; }
    
    public decimal TaxableAmount { get; init; }
    
    public decimal TotalTaxAmount { get; init; }
    
    public decimal NetAmount { get; init; }
    
    public bool IsActive { get; init; }
}
