/*
 * Immutable record describing one GST registration for callers. It repeats the create fields and
 * adds ids, branch and state names, an active flag, and audit times and users.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record GstRegistrationResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    /// <summary>
    /// Gstin and Status default to an empty string rather than null, so both are non-null even when
    /// left unset.
    /// </summary>
    public string Gstin { get; init; } = string.Empty;
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? RegistrationType { get; init; }
    public int StateId { get; init; }
    public string? StateName { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string Status { get; init; } = string.Empty;
    public bool IsActive { get; init; }
    /// <summary>
    /// CreatedOn always carries a value, while ModifiedOn and ModifiedBy stay null unless set.
    /// </summary>
    public DateTime CreatedOn { get; init; }
    public string? CreatedBy { get; init; }
    public DateTime? ModifiedOn { get; init; }
    public string? ModifiedBy { get; init; }
}
