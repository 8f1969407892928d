/*
 * Holds the read models of the organization area: the full company record and short list rows for
 * its branches and financial years. It also holds one row count from a company's data summary. The
 * list records keep only the fields a list shows and carry no RowVersion. CompanyResponse has the
 * tax identifiers, address, currency and setup fields, and its RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record CompanyResponse
{
    public int Id { get; init; }
    public string CompanyCode { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? Gstin { get; init; }
    public string? Pan { get; init; }
    public string? Tan { get; init; }
    public string? Cin { get; init; }
    public string? RegistrationNo { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Website { get; init; }
    public string? AddressLine1 { get; init; }
    public string? AddressLine2 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? StateName { get; init; }
    public int? CountryId { get; init; }
    public string? PinCode { get; init; }
    public int? CurrencyId { get; init; }
    public string? LogoUrl { get; init; }
    public string? Remarks { get; init; }
    public string? EntityType { get; init; }
    public string? IndustryCode { get; init; }
    public bool IsActive { get; init; }
    public bool IsProvisioned { get; init; }
    /// <summary>Pending until the setup wizard is finished, then Completed.</summary>
    public string SetupStatus { get; init; } = "Pending";
    /// <summary>
    /// An empty array, not null, when not set.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CompanyBranchListItem
{
    /// <summary>
    /// Unlike CompanyBranchResponse, this carries no CompanyId and no address beyond City.
    /// </summary>
    public int Id { get; init; }
    public string BranchCode { get; init; } = string.Empty;
    public string BranchName { get; init; } = string.Empty;
    public string? City { get; init; }
    public string? Gstin { get; init; }
    public bool IsHeadOffice { get; init; }
    public bool IsActive { get; init; }
}

public sealed record FinancialYearListItem
{
    public int Id { get; init; }
    public string YearCode { get; init; } = string.Empty;
    public string YearName { get; init; } = string.Empty;
    /// <summary>
    /// These are dates without a time, so a year's range compares by calendar day.
    /// </summary>
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    public bool IsCurrent { get; init; }
    public bool IsClosed { get; init; }
}

/// <summary>One table's row count in a company's data summary.</summary>
public sealed record CompanyDataTable
{
    public string TableName { get; init; } = string.Empty;
    public string? Label { get; init; }
    /// <summary>
    /// Rows is a long, so a count past int.MaxValue (2,147,483,647) still fits.
    /// </summary>
    public long Rows { get; init; }
}
