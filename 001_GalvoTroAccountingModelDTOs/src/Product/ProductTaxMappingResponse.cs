/*
 * Returned view of one product-to-tax-code mapping, with its optional date window, active flag and
 * version bytes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record ProductTaxMappingResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public int TaxCodeId { get; init; }
    public string TaxCodeName { get; init; } = null!;
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
