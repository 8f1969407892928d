/*
 * Records that carry document number series data: a response with its numbering settings, audit
 * fields and row version, and separate create and update requests whose own fields mark which
 * settings can be set at creation and which can later be edited.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Response DTO for a document number series.</summary>
public sealed record DocumentNumberSeriesResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    public int? FinancialYearId { get; init; }
    public string? YearName { get; init; }
    /// <summary>
    /// Defaults to an empty string rather than null when no value is set.
    /// </summary>
    public string DocumentType { get; init; } = string.Empty;
    public string? Prefix { get; init; }
    public string? Suffix { get; init; }
    public int StartNumber { get; init; }
    public int CurrentNumber { get; init; }
    public int NumberPadding { get; init; }
    public string? Separator { get; init; }
    public bool IsActive { get; init; }
    public DateTime CreatedOn { get; init; }
    public string? CreatedBy { get; init; }
    public DateTime? ModifiedOn { get; init; }
    public string? ModifiedBy { get; init; }
    /// <summary>
    /// Defaults to an empty array, so it is never null unless set that way.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

/// <summary>Create request for a document number series.</summary>
public sealed record CreateDocumentNumberSeriesRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public required string DocumentType { get; init; }
    public string? Prefix { get; init; }
    public string? Suffix { get; init; }
    public required int StartNumber { get; init; }
    /// <summary>
    /// A create request that omits this gets a padding of 4.
    /// </summary>
    public int NumberPadding { get; init; } = 4;
    public string? Separator { get; init; }
}

/// <summary>Update (edit) request for a document number series. RowVersion required for optimistic concurrency.</summary>
public sealed record UpdateDocumentNumberSeriesRequest
{
    /// <summary>
    /// Branch, financial year, document type and start number are not part of this request.
    /// </summary>
    public string? Prefix { get; init; }
    public string? Suffix { get; init; }
    /// <summary>
    /// Has no default here, so an omitted value binds to 0.
    /// </summary>
    public int NumberPadding { get; init; }
    public string? Separator { get; init; }
    public required byte[] RowVersion { get; init; }
}
