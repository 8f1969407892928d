/*
 * Declares the asynchronous contract for a company setup wizard. It loads profile lookups and the
 * current wizard state, saves the profile, chooses a method and applies core data or a template.
 * It also completes, skips or reopens the wizard, and most steps return the resulting
 * SetupWizardState.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Organization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public interface ISetupWizardHttpService
{
    Task<ApiResult<CompanyProfileLookups>> GetLookupsAsync(CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> GetStateAsync(CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> SaveProfileAsync(CompanyProfileRequest request, CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> SelectMethodAsync(string method, CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> ApplyCoreAsync(CancellationToken ct = default);
    Task<ApiResult<TemplatePreviewResponse>> GetTemplatePreviewAsync(CancellationToken ct = default);
    /// <summary>
    /// Template items are applied by exclusion, so the caller passes the string keys to leave out
    /// rather than the ones to apply.
    /// </summary>
    Task<ApiResult<ApplyTemplateResponse>> ApplyTemplateAsync(IReadOnlyList<string> deselectedKeys, CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> CompleteAsync(CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> SkipAsync(CancellationToken ct = default);
    Task<ApiResult<SetupWizardState>> ReopenAsync(CancellationToken ct = default);
}
