/*
 * Input for linking a product to a tax code over an optional date window.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record CreateProductTaxMappingRequest
{
    public int TaxCodeId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    /// <summary>
    /// Defaults to true when the caller omits it.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
