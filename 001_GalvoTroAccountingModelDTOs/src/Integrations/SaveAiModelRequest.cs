/*
 * Fields for saving one provider's AI model; when omitted, IsActive is true, SortOrder is 1 and
 * strings are empty.
 */
namespace GalvoTro.Accounting.Model.DTOs.Integrations;

public sealed record SaveAiModelRequest
{
    public int AiProviderId { get; init; }
    public string ModelCode { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; } = true;
    public string? ReplacementModel { get; init; }
    public int SortOrder { get; init; } = 1;
}
