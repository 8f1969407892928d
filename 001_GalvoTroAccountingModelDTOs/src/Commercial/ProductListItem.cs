/*
 * Holds one row of a product listing, with category and unit of measure given as display names
 * rather than ids.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record ProductListItem
{
    public int Id { get; init; }
    public string ProductCode { get; init; }
    public string ProductName { get; init; }
    public string CategoryName { get; init; }
    public string UomName { get; init; }
    public string ProductType { get; init; }
    public bool IsService { get; init; }
    public bool StockTracked { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Nullable, so a product may have no reorder level.
    /// </summary>
    public decimal? ReorderLevel { get; init; }
    public string ItemNature { get; init; }
}
