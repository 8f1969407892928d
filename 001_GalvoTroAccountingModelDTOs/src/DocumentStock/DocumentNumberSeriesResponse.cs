/*
 * Carries document number series data: the response record reports a stored series with its branch
 * and financial year names and a RowVersion byte array, while the create request holds only the
 * fields a caller supplies, with no Id or RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.DocumentStock;

public sealed record DocumentNumberSeriesResponse
{
    public int Id { get; init; }
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    public int? FinancialYearId { get; init; }
    public string? FinancialYearName { get; init; }
    public string DocumentType { get; init; }
    public string? Prefix { get; init; }
    public string? Suffix { get; init; }
    public int StartNumber { get; init; }
    public int CurrentNumber { get; init; }
    public int NumberPadding { get; init; }
    public string? Separator { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}

public sealed record CreateDocumentNumberSeriesRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    /// <summary>
    /// Starts as an empty string, so a request that leaves the type unset carries an empty value
    /// rather than null.
    /// </summary>
    public string DocumentType { get; init; } = string.Empty;
    public string? Prefix { get; init; }
    public string? Suffix { get; init; }
    public int StartNumber { get; init; }
    public int CurrentNumber { get; init; }
    public int NumberPadding { get; init; }
    public string? Separator { get; init; }
    /// <summary>
    /// A new series is active unless the caller sets this to false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
