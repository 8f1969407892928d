/*
 * Immutable record holding the full field set of one purchase debit note line: the parent note's
 * Id, product, quantities, tax code and tax split into CGST, SGST, IGST and cess amounts.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseDebitNoteLineResponse
{
    public int Id { get; init; }
    public int PurchaseDebitNoteId { get; init; }
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// HSN/SAC, unit and tax code references are nullable, so a line may lack any of them, while
    /// ProductId is always present.
    /// </summary>
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal TaxableAmount { get; init; }
    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two responses with the same bytes in
    /// different arrays are not equal.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
