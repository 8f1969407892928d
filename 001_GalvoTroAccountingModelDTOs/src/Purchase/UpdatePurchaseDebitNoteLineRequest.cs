/*
 * Carries the create-request line fields plus a row version byte array as an immutable record;
 * every amount is taken as given, never computed here.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record UpdatePurchaseDebitNoteLineRequest
{
    public int SortOrder { get; init; } = 0;
    public int ProductId { get; init; }
    public string Description { get; init; } = null!;
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }
    public decimal Quantity { get; init; } = 0;
    public decimal Rate { get; init; } = 0;
    public decimal TaxableAmount { get; init; } = 0;
    public int? TaxCodeId { get; init; }
    public decimal CgstAmount { get; init; } = 0;
    public decimal SgstAmount { get; init; } = 0;
    public decimal IgstAmount { get; init; } = 0;
    public decimal CessAmount { get; init; } = 0;
    public decimal TotalTaxAmount { get; init; } = 0;
    public decimal NetAmount { get; init; } = 0;
    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make
    /// requests unequal; if unset, it stays null.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
