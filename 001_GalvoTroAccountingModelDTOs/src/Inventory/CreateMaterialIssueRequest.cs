
/*
 * Immutable input for creating a material issue: a dated header naming the warehouse, with
 * optional branch, year, cost center and employee, plus its lines.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record CreateMaterialIssueRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public int WarehouseId { get; init; }
    public int? CostCenterId { get; init; }
    public int? EmployeeId { get; init; }
    public string? Purpose { get; init; }
    /// <summary>
    /// Defaults to true when the caller omits it.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
    /// <summary>
    /// Starts as an empty list, so a request without lines is not null.
    /// </summary>
    public List<MaterialIssueLineRequest> Lines { get; init; } = new();
}
