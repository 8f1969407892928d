namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Record equality compares Raw, Clean and Issues by reference, so two rows with the same contents
/// are not equal.
/// </summary>
public sealed record BiImportRow(
    int RowNo, string Status,
    Dictionary<string, string> Raw, Dictionary<string, string> Clean, List<string> Issues);

public sealed record BiValueFix(string Field, string From, string To);

/// <summary>What the user fixed in the wizard — recorded so the next file in the same format imports
/// without guessing.</summary>
public sealed record BiImportChange
{
    /// <summary>
    /// These collections start empty rather than null, so a change where the user fixed nothing can
    /// still be enumerated without null checks.
    /// </summary>
    public Dictionary<int, string> Columns { get; init; } = new();
    public string? DefaultType { get; init; }
    public string? Sheet { get; init; }
    public string? DateOrder { get; init; }
    public Dictionary<string, string> Fixed { get; init; } = new();
    public List<BiValueFix> Fixes { get; init; } = new();
    public List<BiValueFix> Skips { get; init; } = new();
    /// <summary>Remember this format for next time; false = "just this once".</summary>
    public bool Remember { get; init; } = true;
}

/// <summary>How the loaded rows land in the fact table.</summary>
public sealed record BiImportCommit
{
    /// <summary>Clear the rows' period first (a bank statement is one truth for its month).</summary>
    public bool ReplacePeriod { get; init; }
}

/// <summary>One row of the BI raw-load log: a file brought in from outside, whatever its source.</summary>
public sealed record BiImportBatchItem(
    long BatchId, string Format, string DataSource, string FileName, string Status,
    int RowsRead, int RowsLoaded, int RowsRejected,
    DateOnly? PeriodFrom, DateOnly? PeriodTo,
    DateTime CreatedOn, string CreatedBy, string? Message);
