namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// A report is a key, a title, a group and a loader.
/// </summary>
public sealed class ReportDef
{
    /// <summary>Icon name.</summary>
    public string Icon { get; init; } = "bar-chart";

    /// <summary>
    /// Key, Title, Group and Load are required, so an initializer that omits any of them does not
    /// compile. Icon falls back to "bar-chart".
    /// </summary>
    public required string Key { get; init; }
    public required string Title { get; init; }
    public required string Group { get; init; }
    public string? Description { get; init; }

    /// <summary>Load the result for a date range.</summary>
    public required Func<DateRange, Task<ReportResult>> Load { get; init; }

    /// <summary>Report is as-of only (To=asOf).</summary>
    public bool AsOfOnly { get; init; }

    /// <summary>When set, the report takes a selected entity and loads with it.</summary>
    public LookupKind? Pick { get; init; }

    /// <summary>Entity-specific loader used when <see cref="Pick"/> is set.</summary>
    public Func<DateRange, int, Task<ReportResult>>? LoadFor { get; init; }

    /// <summary>True for dynamic BI reports.</summary>
    public bool IsBi { get; init; }
}
