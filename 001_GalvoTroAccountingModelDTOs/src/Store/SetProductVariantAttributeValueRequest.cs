namespace GalvoTro.Accounting.Model.DTOs.Store;

/// <summary>
/// Variant values have no SortOrder, unlike the product-level request.
/// </summary>
public sealed record SetProductVariantAttributeValueRequest
{
    /// <summary>
    /// The catalog attribute.
    /// </summary>
    public required int AttributeId { get; init; }

    /// <summary>
    /// The raw string value.
    /// </summary>
    public required string ValueText { get; init; }
}
