namespace GalvoTro.Accounting.Model.DTOs.Store;

/// <summary>
/// Sets one product attribute value; unlike the response, it carries no version stamp.
/// </summary>
public sealed record SetProductAttributeValueRequest
{
    /// <summary>
    /// The catalog attribute.
    /// </summary>
    public required int AttributeId { get; init; }

    /// <summary>
    /// The raw string value.
    /// </summary>
    public required string ValueText { get; init; }

    /// <summary>
    /// Display order within the product; defaults to 0.
    /// </summary>
    public int SortOrder { get; init; }
}
