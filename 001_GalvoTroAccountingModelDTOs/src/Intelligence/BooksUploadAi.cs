using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Describes one column of a Books upload section for the upload guide: the
/// workbook header we look for, whether it's required, what it means in
/// plain language, and an example value. Purely documentation.
/// </summary>
public sealed record BooksUploadColumnInfo(
    string Name,
    string Label,
    bool Required,
    string Meaning,
    string Example);

/// <summary>One upload section (masters or transactions) and its columns.</summary>
public sealed record BooksUploadSectionInfo(
    string Key,
    string Title,
    string Description,
    List<BooksUploadColumnInfo> Columns);

/// <summary>
/// The user's column matching for one sheet. Columns maps a 0-based header
/// index to the field it carries (null = leave it out). Fixed fills a
/// field for every row — e.g. an account group or an entry kind — where the
/// sheet has no matching column.
/// </summary>
public sealed class BooksUploadSheetChoice
{
    public string Sheet { get; set; } = "";
    public string? Section { get; set; }
    /// <summary>
    /// Starts empty rather than null, so callers can add entries without a null check.
    /// </summary>
    public Dictionary<int, string?> Columns { get; set; } = new();
    public Dictionary<string, string> Fixed { get; set; } = new();
}

/// <summary>One resolved column in a sheet plan.</summary>
public sealed class BooksUploadColumn
{
    /// <summary>
    /// This is the 0-based header position, the same index BooksUploadSheetChoice.Columns is keyed
    /// by, so a choice can be matched back to its column.
    /// </summary>
    public int Index { get; set; }
    public string Header { get; set; } = "";
    /// <summary>
    /// This is the field after the user's choices. A value that differs from Suggested means the
    /// user overrode the guess, and null leaves the column out.
    /// </summary>
    public string? Field { get; set; }
    public int Confidence { get; set; }
    public string? Reason { get; set; }

    /// <summary>The field the AI guessed, before the user's choices were applied.</summary>
    public string? Suggested { get; set; }

    /// <summary>Sample values from the rows below the header, for the UI.</summary>
    public List<string> Samples { get; set; } = new();
}

/// <summary>A resolved sheet plan: section guess, columns, and the confirmed values.</summary>
public sealed class BooksUploadSheet
{
    public string Name { get; set; } = "";
    public string? Section { get; set; }
    public int Confidence { get; set; }
    public string Reason { get; set; } = "";
    public List<BooksUploadColumn> Columns { get; set; } = new();
    /// <summary>
    /// Maps a field name to the value used for every row, as in BooksUploadSheetChoice.Fixed.
    /// </summary>
    public Dictionary<string, string> Fixed { get; set; } = new();
    public List<string> Missing { get; set; } = new();
    public int Rows { get; set; }
    public int TotalLinesSkipped { get; set; }

    /// <summary>The first rows, mapped to field values, for the preview.</summary>
    public List<Dictionary<string, string>> Preview { get; set; } = new();
}

/// <summary>The whole import: the file, every sheet's plan and the record counts.</summary>
public sealed class BooksUploadPlan
{
    public string FileName { get; set; } = "";
    public List<BooksUploadSheet> Sheets { get; set; } = new();
    public int Records { get; set; }
    public int MaxRecords { get; set; }

    /// <summary>
    /// One combined package — period, accounts and description-only items in
    /// a single synchronous pass — built once so the review summary and the
    /// confirmation save can never disagree.
    /// </summary>
    public DTOs.CompanySetup.PackageRequest Package { get; set; } = new();
}
