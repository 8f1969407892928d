namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record CatalogUploadRequest
{
    public string? FileName { get; init; }

    /// <summary>
    /// Defaults to an empty string, so an omitted Csv arrives empty rather than null.
    /// </summary>
    public string Csv { get; init; } = string.Empty;

    /// <summary>
    /// Optional industry code applied to rows that do not carry one.
    /// </summary>
    public string? DefaultIndustryCode { get; init; }

    /// <summary>Update names / GST / MRP on existing catalog matches (never stock).</summary>
    public bool UpdateExisting { get; init; }
}

public sealed record CatalogUploadResult
{
    public int BatchId { get; init; }
    public int TotalRows { get; init; }
    public int Inserted { get; init; }
    public int Updated { get; init; }
    public int Skipped { get; init; }
    public int ErrorCount { get; init; }
    /// <summary>
    /// Empty when unset. ErrorCount is set separately and is not computed from this list.
    /// </summary>
    public IReadOnlyList<string> Errors { get; init; } = Array.Empty<string>();
}
