namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

using System;
using System.Collections.Generic;

/// <summary>
/// A fiscal-year option shown in BI cleanup.
/// </summary>
public sealed record BiCleanupYear(
    string Key,
    string Name,
    DateOnly From,
    DateOnly To,
    string Origin
);

/// <summary>A PO/SO checkbox that may map to one or more RowType values.</summary>
public sealed record BiCleanupGroup(
    string Label,
    IReadOnlyList<string> RowTypes
);

/// <summary>Populated year + checkbox options plus the active company name.</summary>
public sealed record BiCleanupOptions(
    string CompanyName,
    IReadOnlyList<BiCleanupYear> Years,
    IReadOnlyList<BiCleanupGroup> RowTypeGroups
);

/// <summary>Result of running targeted BI cleanup.</summary>
public sealed record BiCleanupResult(
    long BusinessRowsDeleted,
    long AccountRowsDeleted,
    int BatchesDeleted,
    long ImportRowsDeleted,
    string ScopeText,
    long CleanupId
);

/// <summary>History item for BI cleanup audit rows.</summary>
public sealed record BiCleanupLogItem(
    long CleanupId,
    string Kind,
    DateTime CleanedOn,
    string CleanedBy,
    string Scope,
    long BusinessRowsDeleted,
    long AccountRowsDeleted,
    int BatchesDeleted,
    long ImportRowsDeleted
);
