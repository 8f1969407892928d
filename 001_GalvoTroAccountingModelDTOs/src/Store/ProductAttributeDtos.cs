/*
 * Records that carry product attribute data: one shape returned to callers and two request shapes
 * for creating and updating an attribute. The update request matches the create request, except
 * that it must carry a RowVersion and its IsActive has no true default.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record ProductAttributeResponse
{
    public int Id { get; init; }
    public string AttributeCode { get; init; } = null!;
    public string AttributeName { get; init; } = null!;
    public string? GroupName { get; init; }
    /// <summary>
    /// Free text defaulting to "Text"; nothing here limits it to a fixed set of values.
    /// </summary>
    public string DataType { get; init; } = "Text";
    public string? UnitText { get; init; }
    public bool IsVariantAxis { get; init; }
    public bool IsFilterable { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreateProductAttributeRequest
{
    public required string AttributeCode { get; init; }
    public required string AttributeName { get; init; }
    public string? GroupName { get; init; }
    public string DataType { get; init; } = "Text";
    public string? UnitText { get; init; }
    public bool IsVariantAxis { get; init; }
    public bool IsFilterable { get; init; }
    public int SortOrder { get; init; }
    /// <summary>
    /// Defaults to true on create, while the update request's IsActive becomes false when omitted.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateProductAttributeRequest
{
    public required string AttributeCode { get; init; }
    public required string AttributeName { get; init; }
    public string? GroupName { get; init; }
    public string DataType { get; init; } = "Text";
    public string? UnitText { get; init; }
    public bool IsVariantAxis { get; init; }
    public bool IsFilterable { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
    public required byte[] RowVersion { get; init; }
}
