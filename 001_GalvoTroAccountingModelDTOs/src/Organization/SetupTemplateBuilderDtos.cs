/*
 * Data shapes for setup template admin calls: a save request carrying template metadata and a raw
 * JSON package, a validation result with errors, warnings and per-section counts, and a filter
 * request for resolving templates. They hold no logic, and their defaults keep strings and lists
 * non-null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Request for admin template save APIs.</summary>
public sealed record SaveSetupTemplateRequest
{
    public string TemplateCode    { get; init; } = string.Empty;
    public string TemplateName    { get; init; } = string.Empty;
    public string? Description    { get; init; }
    /// <summary>
    /// Omitting Layer yields TemplateLayers.Industry, not an empty string.
    /// </summary>
    public string Layer           { get; init; } = TemplateLayers.Industry;
    /// <summary>
    /// These three nullable fields match those of ResolveTemplatesRequest and are null when
    /// omitted.
    /// </summary>
    public string? EntityType     { get; init; }
    public string? IndustryCode   { get; init; }
    public string? MsmeCategory   { get; init; }
    /// <summary>Raw JSON payload.</summary>
    public string PackageJson     { get; init; } = "{}";
    /// <summary>Optimistic concurrency token.</summary>
    public byte[]? RowVersion     { get; init; }
}

public sealed record TemplateSectionCount(string Section, int Count);

public sealed record TemplateValidationResponse
{
    public bool IsValid                     { get; init; }
    /// <summary>
    /// Lists default to empty arrays, so an unset result enumerates as empty rather than null.
    /// </summary>
    public IReadOnlyList<string> Errors    { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> Warnings  { get; init; } = Array.Empty<string>();
    public IReadOnlyList<TemplateSectionCount> Counts { get; init; } = Array.Empty<TemplateSectionCount>();
}

public sealed record ResolveTemplatesRequest
{
    public string? EntityType    { get; init; }
    public string? IndustryCode  { get; init; }
    public string? MsmeCategory  { get; init; }
}
