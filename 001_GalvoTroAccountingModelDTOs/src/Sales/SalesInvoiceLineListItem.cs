/*
 * Read-only list row for a sales invoice line, carrying identity, ordering, product name,
 * quantity, rate, net amount and active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// List projection.
/// </summary>
public sealed record SalesInvoiceLineListItem
{
    public int Id { get; init; }
    public int SortOrder { get; init; }
    public string ProductName { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
}
