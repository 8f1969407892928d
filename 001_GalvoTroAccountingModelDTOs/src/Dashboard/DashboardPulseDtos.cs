namespace GalvoTro.Accounting.Model.DTOs.Dashboard;

/// <summary>Company-wide activity for the dashboard — every company at once.</summary>
public sealed class CompanyPulseResponse
{
    public int Companies { get; set; }
    public int EntriesToday { get; set; }
    public int EntriesThisMonth { get; set; }
    /// <summary>
    /// Pairs with the EnteredAtUtc values below; both are UTC, so ages can be taken from this time
    /// rather than the client clock.
    /// </summary>
    public DateTime ServerUtc { get; set; }
    /// <summary>Seven consecutive days — zeros included, so the bars stay a level base.</summary>
    public List<PulseDay> Days { get; set; } = [];
    public List<PulseEntry> Latest { get; set; } = [];
}

public sealed class PulseDay
{
    /// <summary>
    /// A calendar day with no time zone attached.
    /// </summary>
    public DateOnly Date { get; set; }
    public int Entries { get; set; }
}

public sealed class PulseEntry
{
    /// <summary>
    /// Empty rather than null when unset.
    /// </summary>
    public string Kind { get; set; } = "";
    public DateTime EnteredAtUtc { get; set; }
    public string CompanyName { get; set; } = "";
}

/// <summary>Recent document entries for the activity feed.</summary>
public sealed class ActivityResponse
{
    public DateTime ServerUtc { get; set; }          // when this snapshot was taken
    public List<ActivityItem> Items { get; set; } = [];
}

public sealed class ActivityItem
{
    public string Kind { get; set; } = "";
    public int Id { get; set; }
    public string DocumentNo { get; set; } = "";
    public string? Party { get; set; }
    public decimal Amount { get; set; }
    public DateTime EnteredAtUtc { get; set; }       // UTC
}
