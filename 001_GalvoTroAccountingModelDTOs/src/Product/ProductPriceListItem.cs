/*
 * One row of a product's price list, with selling and cost prices, optional MRP and minimum price,
 * and an optional validity window.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record ProductPriceListItem
{
    public int Id { get; init; }
    /// <summary>
    /// null! only silences the nullable warning, so whoever builds the record must set it.
    /// </summary>
    public string PriceListName { get; init; } = null!;
    public decimal SellingPrice { get; init; }
    public decimal CostPrice { get; init; }
    public decimal? Mrp { get; init; }
    public decimal? MinSellingPrice { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
