namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Imports selected items from the shared public catalog into the tenant catalog.</summary>
public sealed record CatalogImportRequest
{
    public string? IndustryCode { get; init; }

    /// <summary>Import only items belonging to these catalog categories. Empty = all.</summary>
    public IReadOnlyList<string> CategoryCodes { get; init; } = Array.Empty<string>();

    /// <summary>Import specific catalog items by id.</summary>
    public IReadOnlyList<long> ItemIds { get; init; } = Array.Empty<long>();

    /// <summary>Hard safety cap on rows processed in one call.</summary>
    public int? MaxItems { get; init; }
}
