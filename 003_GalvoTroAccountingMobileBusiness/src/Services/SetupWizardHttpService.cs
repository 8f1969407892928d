/*
 * Forwards each step of the company setup wizard to api/setup-wizard through IApiClient and keeps
 * no state of its own. Most calls return SetupWizardState, so the wizard's progress is read from
 * each response rather than held here; lookups, the template preview and template application
 * return their own types.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Organization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class SetupWizardHttpService : ISetupWizardHttpService
{
    private const string Base = "api/setup-wizard";
    private readonly IApiClient _api;

    public SetupWizardHttpService(IApiClient api) => _api = api;

    /// <summary>
    /// Every method gives ct a default value, so callers may leave out the token.
    /// </summary>
    public Task<ApiResult<CompanyProfileLookups>> GetLookupsAsync(CancellationToken ct = default) =>
        _api.GetAsync<CompanyProfileLookups>($"{Base}/lookups", ct);

    public Task<ApiResult<SetupWizardState>> GetStateAsync(CancellationToken ct = default) =>
        _api.GetAsync<SetupWizardState>($"{Base}/state", ct);

    public Task<ApiResult<SetupWizardState>> SaveProfileAsync(CompanyProfileRequest request, CancellationToken ct = default) =>
        _api.PutAsync<SetupWizardState>($"{Base}/profile", request, ct);

    public Task<ApiResult<SetupWizardState>> SelectMethodAsync(string method, CancellationToken ct = default) =>
        _api.PostAsync<SetupWizardState>($"{Base}/method", new SelectSetupMethodRequest { Method = method }, ct);

    /// <summary>
    /// Steps that need no input send a null body, whereas the sales service sends an empty object;
    /// what goes over the wire for null is up to IApiClient.
    /// </summary>
    public Task<ApiResult<SetupWizardState>> ApplyCoreAsync(CancellationToken ct = default) =>
        _api.PostAsync<SetupWizardState>($"{Base}/apply-core", null, ct);

    public Task<ApiResult<TemplatePreviewResponse>> GetTemplatePreviewAsync(CancellationToken ct = default) =>
        _api.GetAsync<TemplatePreviewResponse>($"{Base}/template-preview", ct);

    /// <summary>
    /// Only the keys the caller deselected are sent, wrapped in ApplyTemplateRequest, and the reply
    /// is an ApplyTemplateResponse rather than the wizard state.
    /// </summary>
    public Task<ApiResult<ApplyTemplateResponse>> ApplyTemplateAsync(IReadOnlyList<string> deselectedKeys,
        CancellationToken ct = default) =>
        _api.PostAsync<ApplyTemplateResponse>($"{Base}/apply-template",
            new ApplyTemplateRequest { DeselectedKeys = deselectedKeys }, ct);

    public Task<ApiResult<SetupWizardState>> CompleteAsync(CancellationToken ct = default) =>
        _api.PostAsync<SetupWizardState>($"{Base}/complete", null, ct);

    public Task<ApiResult<SetupWizardState>> SkipAsync(CancellationToken ct = default) =>
        _api.PostAsync<SetupWizardState>($"{Base}/skip", null, ct);

    public Task<ApiResult<SetupWizardState>> ReopenAsync(CancellationToken ct = default) =>
        _api.PostAsync<SetupWizardState>($"{Base}/reopen", null, ct);
}
