/*
 * Summarizes one purchase invoice line for list views, keeping only identity, ordering, product
 * name, pricing and the active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseInvoiceLineListItem
{
    public int Id { get; init; }
    public int SortOrder { get; init; }
    public string ProductName { get; init; } = default!;
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
}
