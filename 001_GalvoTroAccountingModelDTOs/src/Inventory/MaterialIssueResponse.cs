
/*
 * Immutable view of a stored material issue: header ids with resolved warehouse, cost center and
 * employee names, status, approval and posting stamps, any linked voucher, and its lines.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record MaterialIssueResponse
{
    public int Id { get; init; }
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    /// <summary>
    /// Defaults to an empty string, so the value is never null unless explicitly assigned.
    /// </summary>
    public string DocumentNo { get; init; } = string.Empty;
    public DateOnly DocumentDate { get; init; }
    public int WarehouseId { get; init; }
    public string WarehouseName { get; init; } = string.Empty;
    public int? CostCenterId { get; init; }
    public string? CostCenterName { get; init; }
    public int? EmployeeId { get; init; }
    public string? EmployeeName { get; init; }
    public string? Purpose { get; init; }
    public string DocumentStatus { get; init; } = string.Empty;
    public DateTime? ApprovedOn { get; init; }
    public string? ApprovedBy { get; init; }
    public DateTime? PostedOn { get; init; }
    public string? PostedBy { get; init; }
    public int? VoucherId { get; init; }
    public string? VoucherNo { get; init; }
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Starts as an empty array rather than null when no value is assigned.
    /// </summary>
    public byte[] RowVersion { get; init; } = Array.Empty<byte>();
    /// <summary>
    /// Starts empty, so callers can iterate lines without a null check.
    /// </summary>
    public List<MaterialIssueLineResponse> Lines { get; init; } = new();
}
