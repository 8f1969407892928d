/*
 * Carries one purchase debit note line for creation as an immutable record; the caller supplies
 * every amount, including the tax parts and the net amount, and nothing here derives or
 * cross-checks them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record CreatePurchaseDebitNoteLineRequest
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
    /// <summary>
    /// This property has no initializer, so omitting it yields false.
    /// </summary>
    public bool IsActive { get; init; }
}
