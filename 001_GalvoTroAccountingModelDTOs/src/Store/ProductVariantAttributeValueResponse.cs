/*
 * Immutable record for one attribute value on a product variant, naming the attribute by id, code
 * and name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record ProductVariantAttributeValueResponse
{
    public int Id { get; init; }
    public int ProductVariantId { get; init; }
    public int AttributeId { get; init; }
    public string AttributeCode { get; init; } = default!;
    public string AttributeName { get; init; } = default!;
    public string ValueText { get; init; } = default!;
    /// <summary>
    /// Generated record equality compares this array by reference, so two instances holding equal
    /// bytes in separate arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
