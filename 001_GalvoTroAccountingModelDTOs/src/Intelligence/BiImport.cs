using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Something that looks like a typo against a value already in a list, asked one
/// at a time - so a misspelt name can turn into the known spelling everywhere
/// it appears, or be left alone where it is a genuinely different name.
/// </summary>
public sealed record BiImportSameName(string Field, string Suggested, List<string> Spellings, int Rows);

/// <summary>
/// What the engine made of a file, shown for review before anything is imported:
/// what came out of each column, which rows cannot yet be imported, and which
/// questions are still open.
/// </summary>
public sealed record BiImportReview
{
    public long BatchId { get; init; }
    public string Format { get; init; } = "A";
    public string FileName { get; init; } = "";

    /// <summary>Review, with nothing imported yet; Imported once approved; Undone once taken back.</summary>
    public string Status { get; init; } = "Review";

    /// <summary>Sheet names of the workbook, and the one that was read.</summary>
    public List<string> Sheets { get; init; } = new();
    /// <summary>
    /// Starts as an empty string rather than null, so null here only comes from being set that way.
    /// </summary>
    public string? Sheet { get; init; } = "";
    public string? DefaultType { get; init; }
    /// <summary>
    /// A with-expression copies only the reference, so a copied review shares this list, the other
    /// lists and FixedValues with its source, and changing one changes both.
    /// </summary>
    public List<BiImportColumn> Columns { get; init; } = new();

    /// <summary>
    /// Nothing in this record ties these counts together, so Ok, Fixed, Warnings, Errors and
    /// Skipped need not add up to Rows.
    /// </summary>
    public int Rows { get; init; }
    public int Ok { get; init; }
    public int Fixed { get; init; }
    public int Warnings { get; init; }
    public int Errors { get; init; }
    public int Skipped { get; init; }

    /// <summary>Range of dates found in the data, and how many fall outside the financial year.</summary>
    public DateOnly? PeriodFrom { get; init; }
    /// <summary>
    /// Both ends stay null when not set, rather than taking DateOnly's default of the first day of
    /// year one.
    /// </summary>
    public DateOnly? PeriodTo { get; init; }
    /// <summary>
    /// Counts dates falling outside the financial year that YearName names.
    /// </summary>
    public int OutsideYear { get; init; }
    public string? YearName { get; init; }

    /// <summary>Issues found on each distinct problem, with SampleRows standing in for the lot.</summary>
    public List<BiImportIssue> Issues { get; init; } = new();

    /// <summary>Totals the file carries against each amount column, read from its own bottom rows.</summary>
    public List<BiImportTotal> Totals { get; init; } = new();

    /// <summary>
    /// Values that look like a typo against a value already in a list, asked of someone one at a time.
    /// </summary>
    public List<BiImportSameName> SameNames { get; init; } = new();

    /// <summary>
    /// The questions the job could not answer, asked together as a short checklist
    /// inside the review rather than file by file: which field a column was, who
    /// a pair of letters means, what the file's dates are. Each line takes
    /// FixedValues under the key it names, and is left to ask again while
    /// anything under it is still unanswered.
    /// </summary>
    public List<string> Missing { get; init; } = new();

    /// <summary>What was taken as the file's own day-month-year or month-day-year order.</summary>
    public string DateOrder { get; init; } = "DMY";
    public string? DateNote { get; init; }

    /// <summary>Corrections given against Missing, as the field named -> the column letter or value.</summary>
    public Dictionary<string, string> FixedValues { get; init; } = new();

    /// <summary>How many masters the data introduced as new, said before anyone applies it.</summary>
    public int NewItems { get; init; }
    public int NewParties { get; init; }
    public int NewLedgers { get; init; }
}

public sealed record BiImportYear(DateOnly From, DateOnly To, string Name);
