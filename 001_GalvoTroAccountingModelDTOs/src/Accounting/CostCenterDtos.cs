/*
 * Records for cost centers: a list row, a full response with parent id, description and row
 * version, and a create request. The list row carries the parent's name but not its id, so
 * choosing a parent needs the full response.
 */
namespace GalvoTro.Accounting.Model.DTOs.Accounting;

public sealed record CostCenterListItem
{
    public int Id { get; init; }
    public string CenterCode { get; init; } = string.Empty;
    public string CenterName { get; init; } = string.Empty;
    public string? ParentCenterName { get; init; }
    public bool IsActive { get; init; }
}

public sealed record CostCenterResponse
{
    public int Id { get; init; }
    public string CenterCode { get; init; } = string.Empty;
    public string CenterName { get; init; } = string.Empty;
    public int? ParentCenterId { get; init; }
    public string? ParentCenterName { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateCostCenterRequest
{
    public string CenterCode { get; init; } = null!;
    public string CenterName { get; init; } = null!;
    public int? ParentCenterId { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Defaults to true, so a new cost center is active unless the body says otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
