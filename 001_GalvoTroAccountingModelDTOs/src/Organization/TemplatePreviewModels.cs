namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// One template as it currently stands in source-code inventory (localization tier), independent of
/// master-data state. Layer is one of: Base | EntityType | Industry | Msme.
/// </summary>
public sealed record TemplateRef(string Code, string Name, string Layer, int Version);

/// <summary>Ordered layer keys — Base → EntityType → Industry → Msme.</summary>
public static class TemplateLayers
{
    public const string Base = "Base";
    public const string EntityType = "EntityType";

    public const string Industry = "Industry";
    public const string Msme = "Msme";

    /// <summary>
    /// The list is kept in layer order, Base first and Msme last, and any new layer goes at its
    /// position in that sequence.
    /// </summary>
    public static readonly IReadOnlyList<string> All = [Base, EntityType, Industry, Msme];
}

/// <summary>
/// One group/item that *would* result from the chosen template for one company, and whether it already
/// exists in master data (nothing is inserted).
/// Source: "EntityType" | "Industry" | "Msme"; Status: "New" | "Exists" | "Blocked".
/// </summary>
public sealed record TemplatePreviewItem
{
    public required string Key { get; init; }
    public required string Code { get; init; }

    public required string Name { get; init; }

    public string? Detail { get; init; }
    public string? Description { get; init; }
    public string? Source { get; init; }
    public bool Required { get; init; }
    /// <summary>
    /// An item left unset counts as New, so only Exists and Blocked need to be set explicitly.
    /// </summary>
    public string Status { get; init; } = "New";
    public string? Message { get; init; }
}

/// <summary>One heading in the unified single-table browse.</summary>
public sealed record TemplatePreviewSection
{
    public required string Key { get; init; }
    public required string Title { get; init; }
    /// <summary>
    /// This defaults to empty rather than null, so a section without items needs no null check.
    /// </summary>
    public IReadOnlyList<TemplatePreviewItem> Items { get; init; } = Array.Empty<TemplatePreviewItem>();
}

/// <summary>Full picture for onscreen/UI browse (no DB writes).</summary>
public sealed record TemplatePreviewResponse
{
    public bool HasTemplates { get; init; }
    public IReadOnlyList<TemplateRef> Templates { get; init; } = Array.Empty<TemplateRef>();

    /// <summary>One table of sections.</summary>
    public IReadOnlyList<TemplatePreviewSection> Sections { get; init; } = Array.Empty<TemplatePreviewSection>();

    /// <summary>
    /// These counts are stored, not computed from Sections, so whoever builds the response must
    /// keep them in step with item statuses.
    /// </summary>
    public int NewCount { get; init; }
    public int ExistsCount { get; init; }

    public int BlockedCount { get; init; }

    public IReadOnlyList<string> Notes { get; init; } = Array.Empty<string>();
}
