/*
 * Defines mutable payloads for two dashboard views: a today view of cards, each with a count, an
 * optional amount and detail rows, and a cycle view of named step lists. Every list starts empty
 * and every non-nullable string starts empty or with a fixed default, so a new object has no null
 * members beyond the nullable ones.
 */
namespace GalvoTro.Accounting.Model.DTOs.Dashboard;

// ── Lite goals: what still needs doing today ───────────────────────
public sealed class TodayRow
{
    public string Title    { get; set; } = string.Empty;
    public string? Subtitle { get; set; }
    public decimal? Amount  { get; set; }
    public string? Tag      { get; set; }
    public string Route    { get; set; } = string.Empty;
}

public sealed class TodayCard
{
    public string Key      { get; set; } = string.Empty;
    public string Title    { get; set; } = string.Empty;
    /// <summary>
    /// Icon and Tone start at fixed values, so a card built without them still has both set.
    /// </summary>
    public string Icon     { get; set; } = "bi-bell";
    public string Tone     { get; set; } = "info";
    /// <summary>
    /// Count is set on its own and need not equal Rows.Count.
    /// </summary>
    public int Count       { get; set; }
    public string Route    { get; set; } = string.Empty;
    public decimal? Amount { get; set; }
    public List<TodayRow> Rows { get; set; } = new();
    public string EmptyText { get; set; } = "Nothing waiting.";
}

public sealed class TodayResponse
{
    public List<TodayCard> Cards { get; set; } = new();
}

// ── Lite goals: the standard all-clear cycle ───────────────────────
public sealed class CycleStep
{
    public string Key    { get; set; } = string.Empty;
    public string Title  { get; set; } = string.Empty;
    public int Count     { get; set; }
    public decimal? Amount { get; set; }
    public string Hint   { get; set; } = string.Empty;
    public string Icon   { get; set; } = "bi-circle";
    public string Route  { get; set; } = string.Empty;
    /// <summary>
    /// A plain flag; nothing in this class compares it with Count or Amount.
    /// </summary>
    public bool ShouldBeZero { get; set; }
}

public sealed class Cycle
{
    public string Key      { get; set; } = string.Empty;
    public string Title    { get; set; } = string.Empty;
    public string Subtitle { get; set; } = string.Empty;
    public string Icon     { get; set; } = "bi-arrow-repeat";
    public List<CycleStep> Steps { get; set; } = new();
}

public sealed class CyclesResponse
{
    public List<Cycle> Cycles { get; set; } = new();
}
