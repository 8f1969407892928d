/*
 * Immutable records describing industries: IndustryItem reads back a stored industry along with a
 * count of companies, while SaveIndustryRequest carries only the editable fields, with no Id or
 * CompanyCount.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record IndustryItem
{
    public int Id { get; init; }
    public string IndustryCode { get; init; } = string.Empty;
    public string IndustryName { get; init; } = string.Empty;
    public string? Description { get; init; }
    public string? IconKey { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
    public int CompanyCount { get; init; }
}

public sealed record SaveIndustryRequest
{
    public required string IndustryCode { get; init; }
    public required string IndustryName { get; init; }
    public string? Description { get; init; }
    public string? IconKey { get; init; }
    /// <summary>
    /// When a caller omits these, the request defaults to sort order 100 and active.
    /// </summary>
    public int SortOrder { get; init; } = 100;
    public bool IsActive { get; init; } = true;
}
