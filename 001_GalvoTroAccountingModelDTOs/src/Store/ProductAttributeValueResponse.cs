/*
 * Immutable record for one attribute value on a product, carrying the attribute's code and name
 * beside its id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record ProductAttributeValueResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public int AttributeId { get; init; }
    public string AttributeCode { get; init; } = default!;
    public string AttributeName { get; init; } = default!;
    public string ValueText { get; init; } = default!;
    public int SortOrder { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}
