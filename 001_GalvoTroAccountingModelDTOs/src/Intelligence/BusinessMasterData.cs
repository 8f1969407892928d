/*
 * Declares records that carry data kinds, lookup items, import fields, columns, issues and totals;
 * only the column record has members that can be changed after creation.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record BiDataKind(string Table, string Kind, string DataSource, int Rows, DateOnly? FirstDate, DateOnly? LastDate);

public sealed record BiLookupItem(long Id, string Name, string Detail);

public sealed record BiImportField(string Name, string Group, string Kind, string Need, string Meaning, string Example, string Label = "");

/// <summary>
/// Index, Header and Samples can only be set at creation, while Field, Confidence, Reason and
/// Suggested use set and can be changed later.
/// </summary>
public sealed record BiImportColumn
{
    public int Index { get; init; }
    public string Header { get; init; } = "";
    public string? Field { get; set; }
    public List<string> Samples { get; init; } = [];
    public int Confidence { get; set; }
    public string Reason { get; set; } = "";
    public string Suggested { get; set; } = "";
}

public sealed record BiImportIssue(string Severity, string Message, int Rows, List<int> SampleRows);

public sealed record BiImportTotal(string Kind, int Rows, int Documents, decimal Amount, decimal Debit, decimal Credit);
