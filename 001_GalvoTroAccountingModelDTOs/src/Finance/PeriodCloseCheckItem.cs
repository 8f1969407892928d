namespace GalvoTro.Accounting.Model.DTOs.Finance;

/// <summary>
/// One line of the pre-close validation report — a named check, whether it
/// passed, and a human-readable message saying what was found either way.
/// </summary>
public sealed record PeriodCloseCheckItem
{
    /// <summary>
    /// How the frontend should weight this check; defaults to <c>Info</c>.
    /// </summary>
    public string Severity { get; init; } = "Info";

    /// <summary>
    /// Machine-readable check name so the frontend can key off it
    /// rather than parsing <see cref="Message"/>.
    /// </summary>
    public string CheckName { get; init; } = null!;

    /// <summary>True when the check passed.</summary>
    public bool Passed { get; init; }

    /// <summary>Human-readable outcome — what was found (or confirmed) for this check.</summary>
    public string Message { get; init; } = null!;
}
