/*
 * Immutable row describing one provider's AI model for administration, including a Companies
 * count.
 */
namespace GalvoTro.Accounting.Model.DTOs.Integrations;

public sealed record AiModelAdminRow
{
    public int Id { get; init; }
    public int AiProviderId { get; init; }
    /// <summary>
    /// Code and name start as empty strings, not null.
    /// </summary>
    public string ModelCode { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    public string? ReplacementModel { get; init; }
    public int SortOrder { get; init; }
    public int Companies { get; init; }
}
