/*
 * Defines immutable records for the company setup wizard: the wizard's current state, a request to
 * choose a setup method, a readiness-gate status and a company row for super-admin listings. All
 * members are init-only, so values are fixed once the object is built.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// Setup wizard state response.
/// </summary>
public sealed record SetupWizardState
{
    public int CompanyId { get; init; }
    public string CompanyName { get; init; } = string.Empty;
    public string? EntityType { get; init; }
    public string? IndustryCode { get; init; }
    public string? IndustryName { get; init; }
    public string? MsmeCategory { get; init; }
    public string? UdyamNumber { get; init; }
    /// <summary>
    /// Defaults to "Pending" when the initializer leaves it unset.
    /// </summary>
    public string SetupStatus { get; init; } = "Pending";
    public string? SetupMethod { get; init; }
    public bool IsProfileComplete { get; init; }
    public bool IsCoreProvisioned { get; init; }
    public bool IsCompleted { get; init; }
    public bool IsSkipped { get; init; }
    public bool IsTemplateApplied { get; init; }
    public bool TemplatesAvailable { get; init; }
    public CompanySetupStatusResponse? Provisioning { get; init; }
    /// <summary>
    /// Defaults to an empty array, so the preview reads as empty rather than null unless null is
    /// assigned.
    /// </summary>
    public IReadOnlyList<SetupPackageSection> PackagePreview { get; init; } = Array.Empty<SetupPackageSection>();
}

public sealed record SelectSetupMethodRequest
{
    /// <summary>
    /// Because the property is required, any object initializer that omits Method fails to compile.
    /// </summary>
    public required string Method { get; init; }
}

/// <summary>
/// DTO for checking if a company setup is complete (readiness gate).
/// </summary>
public sealed record CompanySetupGateStatus(
    int CompanyId,
    string SetupStatus,
    bool IsSkipped = false)
{
    /// <summary>
    /// Uses exact, case-sensitive string equality, so "completed" gives false; IsSkipped does not
    /// affect the result.
    /// </summary>
    public bool IsCompleted => SetupStatus == "Completed";
}

/// <summary>
/// DTO for super admin to manage all companies.
/// </summary>
public sealed record SuperAdminCompanyItem
{
    public int Id { get; init; }
    public string CompanyCode { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;
    public string? Gstin { get; init; }
    public string? EntityType { get; init; }
    public string? IndustryCode { get; init; }
    public string? MsmeCategory { get; init; }
    /// <summary>
    /// Defaults to "Pending", the same as the wizard state record.
    /// </summary>
    public string SetupStatus { get; init; } = "Pending";
    public string? SetupMethod { get; init; }
    public bool IsActive { get; init; }
    public DateTime CreatedOn { get; init; }
    public DateTime? SetupCompletedOn { get; init; }
}
