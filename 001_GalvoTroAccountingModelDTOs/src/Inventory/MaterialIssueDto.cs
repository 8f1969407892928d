namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>
/// Update Material Issue Request — header + lines + rowversion for optimistic concurrency.
///
/// HEADER FIELDS:
/// Header fields plus RowVersion (for optimistic concurrency check).
/// 
/// LINES:
/// Full array of lines for the document.
/// </summary>
public sealed record UpdateMaterialIssueRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    /// <summary>
    /// null! only silences the nullable warning; a request built without DocumentNo holds null at
    /// runtime.
    /// </summary>
    public string DocumentNo { get; init; } = null!;
    public DateOnly DocumentDate { get; init; }
    public int WarehouseId { get; init; }
    public int? CostCenterId { get; init; }
    public int? EmployeeId { get; init; }
    public string? Purpose { get; init; }
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Record equality compares this array and Lines by reference, so requests with identical bytes
    /// and lines still differ. Defaults to an empty array when omitted.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];   // for optimistic concurrency check
    public List<MaterialIssueLineRequest> Lines { get; init; } = [];
}

/// <summary>
/// Material Issue List Item — lightweight projection for list views.
///
/// FIELDS:
/// - Id: document reference
/// - DocumentNo, DocumentDate, Purpose, DocumentStatus: display columns
/// - WarehouseName, CostCenterName, EmployeeName: names for end-user context
/// - TotalAmount: total of the document's lines
/// - IsActive: active flag for filter rendering
///
/// NOT INCLUDED:
/// - Individual lines
/// - RowVersion (only needed for edit/update)
/// </summary>
public sealed record MaterialIssueListItem
{
    public int Id { get; init; }
    public string DocumentNo { get; init; } = null!;
    public DateOnly DocumentDate { get; init; }
    public string WarehouseName { get; init; } = null!;
    /// <summary>
    /// Cost centre and employee are optional on the request, but null! here does not stop a null
    /// name at runtime.
    /// </summary>
    public string CostCenterName { get; init; } = null!;
    public string EmployeeName { get; init; } = null!;
    public string Purpose { get; init; } = null!;
    public string DocumentStatus { get; init; } = null!;
    public decimal TotalAmount { get; init; }
    public bool IsActive { get; init; }
}
