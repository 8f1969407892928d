/*
 * Carries the values a caller supplies to create a product price, including an optional price list
 * and an optional effective date range.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record CreateProductPriceRequest
{
    public int?      PriceListId     { get; init; }
    public decimal   SellingPrice    { get; init; }
    public decimal   CostPrice       { get; init; }
    public decimal?  Mrp             { get; init; }
    public decimal?  MinSellingPrice { get; init; }
    public DateOnly? EffectiveFrom   { get; init; }
    public DateOnly? EffectiveTo     { get; init; }
    /// <summary>
    /// IsActive starts as true, so a request that leaves it out creates an active price.
    /// </summary>
    public bool      IsActive        { get; init; } = true;
}
