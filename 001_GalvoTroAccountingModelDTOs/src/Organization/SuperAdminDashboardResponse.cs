/*
 * Immutable dashboard summary of company counts: scalar totals for overall, active, setup-stage
 * and recently created companies, plus four lists of labelled counts broken down by entity type,
 * industry, MSME and setup method.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record SuperAdminDashboardResponse
{
    public int TotalCompanies { get; init; }
    public int ActiveCompanies { get; init; }
    public int PendingSetup { get; init; }
    public int InProgressSetup { get; init; }
    public int CompletedSetup { get; init; }
    public int CreatedLast30Days { get; init; }

    /// <summary>
    /// Each breakdown defaults to an empty array, so an unset list is empty rather than null.
    /// </summary>
    public IReadOnlyList<SuperAdminBucket> ByEntityType { get; init; } = Array.Empty<SuperAdminBucket>();
    public IReadOnlyList<SuperAdminBucket> ByIndustry { get; init; } = Array.Empty<SuperAdminBucket>();
    public IReadOnlyList<SuperAdminBucket> ByMsme { get; init; } = Array.Empty<SuperAdminBucket>();
    public IReadOnlyList<SuperAdminBucket> BySetupMethod { get; init; } = Array.Empty<SuperAdminBucket>();
}

/// <summary>
/// Positional record pairing a group key and label with a count; two buckets with equal values
/// compare equal.
/// </summary>
public sealed record SuperAdminBucket(string Key, string Label, int Count);
