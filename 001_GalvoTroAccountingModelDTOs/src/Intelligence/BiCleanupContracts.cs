namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// The description of which BI rows to wipe: sources, period, row types and
/// whether account rows are included.
/// </summary>
public sealed record BiCleanupCriteria(
    IReadOnlyList<string> Sources,
    string PeriodKind,
    DateOnly? From,
    DateOnly? To,
    string? FinancialYearKey,
    IReadOnlyList<string> RowTypes,
    bool IncludeAccountData);

/// <summary>One row type's share of the doomed rows.</summary>
public sealed record BiCleanupTypeCount(string RowType, long Rows);

/// <summary>
/// What a wipe would touch, computed without touching anything.
/// </summary>
public sealed record BiCleanupPreview(
    long BusinessRows,
    long AccountRows,
    long TotalRows,
    IReadOnlyList<BiCleanupTypeCount> ByRowType,
    int BatchesTouched,
    int BatchesEmptied,
    DateOnly? ResolvedFrom,
    DateOnly? ResolvedTo,
    string ScopeText,
    string BlockedReason);

/// <summary>The destructive call.</summary>
public sealed record BiCleanupExecuteRequest(
    BiCleanupCriteria Criteria,
    string ConfirmCompanyName,
    bool RemoveEmptiedUploads);
