/*
 * Immutable record holding the values for creating one purchase credit note line; its init-only
 * properties are set once in an object initializer.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record CreatePurchaseCreditNoteLineRequest
{
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
    /// <summary>
    /// null! only silences the nullable warning; if a caller leaves Description unset, it is still
    /// null at runtime.
    /// </summary>
    public string Description { get; init; } = null!;
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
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
}
