using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>One signal: a name, a severity, a human detail line, an optional link and an optional
/// action.</summary>
public sealed record HealthItem(string Name, HealthState State, string Detail, string? Link = null, string? Action = null);

/// <summary>A snapshot of the health signals taken at one moment.</summary>
public sealed record HealthReport(DateTime At, IReadOnlyList<HealthItem> Items)
{
    /// <summary>
    /// An empty report counts as Good, because Max throws on an empty sequence.
    /// </summary>
    public HealthState Worst => Items.Count == 0 ? HealthState.Good : Items.Max(i => i.State);
}
