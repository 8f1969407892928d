/*
 * Holds a summary of one sales order line as an immutable record whose values are set only through
 * object initializers.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesOrderLineListItem
{
    public int Id { get; init; }
    public int SortOrder { get; init; }
    public string ProductName { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal NetAmount { get; init; }
    public bool IsActive { get; init; }
}
