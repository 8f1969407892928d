/*
 * Gathers one company's detail for a super-admin view: the company record plus its branches,
 * financial years and GST registrations.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record SuperAdminCompanyDetail
{
    /// <summary>
    /// Defaults to a new CompanyResponse, and the lists below default to empty arrays, so unset
    /// parts are not null.
    /// </summary>
    public CompanyResponse Company { get; init; } = new();
    public IReadOnlyList<CompanyBranchListItem> Branches { get; init; } = Array.Empty<CompanyBranchListItem>();
    public IReadOnlyList<FinancialYearListItem> FinancialYears { get; init; } = Array.Empty<FinancialYearListItem>();
    public IReadOnlyList<SuperAdminGstRegistration> GstRegistrations { get; init; } = Array.Empty<SuperAdminGstRegistration>();
}

public sealed record SuperAdminGstRegistration(
    string Gstin,
    string? LegalName,
    string? TradeName,
    string? RegistrationType,
    string? StateName,
    DateOnly? EffectiveFrom,
    string? Status,
    bool IsActive);
