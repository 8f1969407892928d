/*
 * Returns a stored product price with its own id, product id, optional price list id and name,
 * price amounts, effective date range and active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record ProductPriceResponse
{
    public int                Id               { get; init; }
    public int                ProductId        { get; init; }
    public int?               PriceListId      { get; init; }
    public string?            PriceListName    { get; init; }
    public decimal            SellingPrice     { get; init; }
    public decimal            CostPrice        { get; init; }
    public decimal?           Mrp              { get; init; }
    public decimal?           MinSellingPrice  { get; init; }
    public DateOnly?          EffectiveFrom    { get; init; }
    public DateOnly?          EffectiveTo      { get; init; }
    public bool               IsActive         { get; init; }
    /// <summary>
    /// UpdateProductPriceRequest has a matching RowVersion property, so a client can send this
    /// value back with an update.
    /// </summary>
    public byte[]?            RowVersion       { get; init; }
}
