/*
 * Shapes a company's branches for reads, creation and update. The response names the owning
 * company by CompanyId and adds StateName next to StateId. The requests carry neither of these,
 * and only the response and the update request carry RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record CompanyBranchResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string BranchCode { get; init; } = string.Empty;
    public string BranchName { get; init; } = string.Empty;
    public string? BranchType { get; init; }
    public bool IsHeadOffice { get; init; }
    public string? Gstin { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? AddressLine1 { get; init; }
    public string? AddressLine2 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? StateName { get; init; }
    public string? PinCode { get; init; }
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Starts as an empty array rather than null, so a reader never sees null when no row version
    /// was set.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateCompanyBranchRequest
{
    /// <summary>
    /// The null! initializer only quiets the nullable warning, so both names stay null until the
    /// caller sets them.
    /// </summary>
    public string BranchCode { get; init; } = null!;
    public string BranchName { get; init; } = null!;
    public string? BranchType { get; init; }
    public bool IsHeadOffice { get; init; }
    public string? Gstin { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? AddressLine1 { get; init; }
    public string? AddressLine2 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? PinCode { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// True when left out, so a new branch is active unless the request says otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

/// <summary>
/// The branch code is fixed once created, so it is not sent on update.
/// </summary>
public sealed record UpdateCompanyBranchRequest
{
    public string BranchName { get; init; } = null!;
    public string? BranchType { get; init; }
    public bool IsHeadOffice { get; init; }
    public string? Gstin { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? AddressLine1 { get; init; }
    public string? AddressLine2 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? PinCode { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Also defaults to true, so an update that leaves it out sends true rather than false.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public byte[]? RowVersion { get; init; }
}
