/*
 * Carries one company's setup readiness: flags for provisioning and transaction readiness, when it
 * was last evaluated, per-step results and the names of missing steps.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// Readiness of a tenant for ERP transactions.
/// </summary>
public sealed record CompanySetupStatusResponse
{
    public int CompanyId { get; init; }

    public bool IsProvisioned { get; init; }

    public bool IsReadyForTransactions { get; init; }

    public DateTime LastEvaluatedOnUtc { get; init; }

    /// <summary>
    /// Defaults to an empty array, so an unset list reads as empty rather than null.
    /// </summary>
    public IReadOnlyList<CompanySetupStepResponse> Steps { get; init; } = Array.Empty<CompanySetupStepResponse>();

    public IReadOnlyList<string> MissingSteps { get; init; } = Array.Empty<string>();
}
