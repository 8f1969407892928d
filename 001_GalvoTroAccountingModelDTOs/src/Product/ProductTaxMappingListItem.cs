/*
 * Summary row for listing a product's tax mappings, pairing each tax code id with its display
 * name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record ProductTaxMappingListItem
{
    public int Id { get; init; }
    public int TaxCodeId { get; init; }
    /// <summary>
    /// null! only silences the nullable warning; the value must be set.
    /// </summary>
    public string TaxCodeName { get; init; } = null!;
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
