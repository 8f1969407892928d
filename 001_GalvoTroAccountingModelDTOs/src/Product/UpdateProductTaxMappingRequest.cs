/*
 * Input for changing an existing tax mapping, carrying the version bytes alongside the new values.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record UpdateProductTaxMappingRequest
{
    public int TaxCodeId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    /// <summary>
    /// Has no initializer, so an omitted value arrives as false.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
