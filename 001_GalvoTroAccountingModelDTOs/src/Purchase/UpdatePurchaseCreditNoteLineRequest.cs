/*
 * Holds the same line fields as the create request, plus a RowVersion byte array, as an immutable
 * record for updating one purchase credit note line.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record UpdatePurchaseCreditNoteLineRequest
{
    public int SortOrder { get; init; }
    public int ProductId { get; init; }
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
    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make two
    /// requests unequal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
