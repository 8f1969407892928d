/*
 * Shapes a company's financial years for read, create and update. Create takes the code, name,
 * start and end dates and three flags. The response adds CompanyId, IsActive and RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record FinancialYearResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string YearCode { get; init; } = string.Empty;
    public string YearName { get; init; } = string.Empty;
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    public bool IsCurrent { get; init; }
    public bool IsClosed { get; init; }
    public bool IsLocked { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateFinancialYearRequest
{
    public string YearCode { get; init; } = null!;
    public string YearName { get; init; } = null!;
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    /// <summary>
    /// Each flag defaults to false, so a new year is neither current, closed nor locked unless the
    /// request says so.
    /// </summary>
    public bool IsCurrent { get; init; }
    public bool IsClosed { get; init; }
    public bool IsLocked { get; init; }
}

/// <summary>
/// Code and dates are fixed once the year is created, so only the name and flags change.
/// </summary>
public sealed record UpdateFinancialYearRequest
{
    public string YearName { get; init; } = null!;
    public bool IsCurrent { get; init; }
    public bool IsClosed { get; init; }
    public bool IsLocked { get; init; }
    public byte[]? RowVersion { get; init; }
}
