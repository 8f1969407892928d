/*
 * Records for employees: a response and create and update bodies, linking an employee to a
 * department cost center and, optionally, to a user account by a 64-bit id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record EmployeeResponse
{
    public int Id { get; init; }
    public string EmployeeCode { get; init; } = default!;
    public string EmployeeName { get; init; } = default!;
    public int? DepartmentCostCenterId { get; init; }
    public string? DepartmentCostCenterName { get; init; }
    public string? Designation { get; init; }
    public long? UserAccountId { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Nullable here, so a response may carry no version.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateEmployeeRequest
{
    public string EmployeeCode { get; init; } = "";
    public string EmployeeName { get; init; } = "";
    public int? DepartmentCostCenterId { get; init; }
    public string? Designation { get; init; }
    public long? UserAccountId { get; init; }
    /// <summary>
    /// A new employee is active unless the body says otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateEmployeeRequest
{
    public string EmployeeCode { get; init; } = "";
    public string EmployeeName { get; init; } = "";
    public int? DepartmentCostCenterId { get; init; }
    public string? Designation { get; init; }
    public long? UserAccountId { get; init; }
    /// <summary>
    /// No initializer on update, so a body that omits IsActive sends false.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
