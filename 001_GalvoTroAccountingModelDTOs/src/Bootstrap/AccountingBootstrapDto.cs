namespace GalvoTro.Accounting.Model.DTOs.Bootstrap;

/// <summary>
/// Single GET payload for the accounting shell: active company plus the selectable companies.
/// </summary>
public sealed record AccountingBootstrapDto
{
    /// <summary>
    /// Null means no company is currently active.
    /// </summary>
    public int? ActiveCompanyId { get; init; }

    /// <summary>
    /// Defaults to an empty list, so it is never null when unset.
    /// </summary>
    public IReadOnlyList<BootstrapCompanyItem> Companies { get; init; } = [];
}
