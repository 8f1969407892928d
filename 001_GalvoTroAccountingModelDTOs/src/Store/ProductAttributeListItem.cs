/*
 * Immutable, init-only record summarising one product attribute by id, code, name, optional group
 * and three boolean flags.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record ProductAttributeListItem
{
    public int Id { get; init; }
    public string AttributeCode { get; init; } = default!;
    public string AttributeName { get; init; } = default!;
    public string? GroupName { get; init; }
    public bool IsVariantAxis { get; init; }
    public bool IsFilterable { get; init; }
    public bool IsActive { get; init; }
}
