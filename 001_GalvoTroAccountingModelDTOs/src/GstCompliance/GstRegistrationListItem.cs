/*
 * Carries a compact, immutable summary of one GST registration for list views, with init-only
 * properties set once at creation.
 */
namespace GalvoTro.Accounting.Model.DTOs.GstCompliance;

/// <summary>
/// Lightweight list item for a GST registration.
/// </summary>
public sealed record GstRegistrationListItem
{
    public int Id { get; init; }
    /// <summary>
    /// Nullable, so a registration may have no branch.
    /// </summary>
    public string? BranchName { get; init; }
    public string Gstin { get; init; } = default!;
    public string LegalName { get; init; } = default!;
    public string StateName { get; init; } = default!;
    public string? Status { get; init; }
    public bool IsActive { get; init; }
}
