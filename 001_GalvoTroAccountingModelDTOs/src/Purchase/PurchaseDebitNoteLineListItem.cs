/*
 * Immutable record of flat summary fields for one purchase debit note line, with no logic of its
 * own; values can only be set at initialization.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseDebitNoteLineListItem
{
    public int Id { get; init; }
    public int SortOrder { get; init; }
    public string? ProductName { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// The HSN/SAC code is held as text here, while the full response record holds only a nullable
    /// identifier for it.
    /// </summary>
    public string? HsnSacCode { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
}
