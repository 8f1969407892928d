/*
 * Holds one month's customer counts, retention and churn percentages and new versus repeat revenue
 * as an immutable record whose init-only properties are set once at construction.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Per-month customer retention and revenue split.
/// </summary>
public sealed record RetentionRow
{
    public string Month { get; init; }
    /// <summary>
    /// A typed date kept alongside the Month string.
    /// </summary>
    public DateOnly MonthStart { get; init; }

    public int ActiveCustomers { get; init; }
    public int NewCustomers { get; init; }
    public int Retained { get; init; }
    public int Reactivated { get; init; }
    public int Lapsed { get; init; }

    public decimal RetentionPct { get; init; }
    public decimal ChurnPct { get; init; }

    public decimal NewRevenue { get; init; }
    public decimal RepeatRevenue { get; init; }
}
