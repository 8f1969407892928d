/*
 * Carries the new values for an existing product price, with the same fields as the create request
 * plus RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record UpdateProductPriceRequest
{
    public int?      PriceListId     { get; init; }
    public decimal   SellingPrice    { get; init; }
    public decimal   CostPrice       { get; init; }
    public decimal?  Mrp             { get; init; }
    public decimal?  MinSellingPrice { get; init; }
    public DateOnly? EffectiveFrom   { get; init; }
    public DateOnly? EffectiveTo     { get; init; }
    /// <summary>
    /// Unlike the create request, IsActive has no initializer, so an update that leaves it out sets
    /// it to false.
    /// </summary>
    public bool      IsActive        { get; init; }
    public byte[]?   RowVersion      { get; init; }
}
