namespace GalvoTro.Accounting.Model.DTOs.CompanySetup;

/// <summary>
/// Rows of one master or opening-balance import, each keyed by the import's field names.
/// With DryRun the server checks and previews the rows without saving them.
/// </summary>
public sealed class ImportRequest
{
    public bool DryRun { get; set; }
    public int? FinancialYearId { get; set; }
    public DateOnly? OpeningDate { get; set; }
    /// <summary>What to do with a row that already exists: Update or Skip.</summary>
    public string DuplicateMode { get; set; } = "Update";
    /// <summary>What to do when a row names an item that doesn't exist, e.g. AutoCreate.</summary>
    public string MissingItemPolicy { get; set; } = "AutoCreate";
    public List<ImportRow> Rows { get; set; } = new();
}

public sealed class ImportRow
{
    /// <summary>The row's number in the source sheet, so messages can point back to it.</summary>
    public int RowNumber { get; set; }
    public Dictionary<string, string?> Values { get; set; } = new();
}

public sealed class ImportResult
{
    public bool Success { get; set; }
    public bool DryRun { get; set; }
    public int TotalRows { get; set; }
    public int Created { get; set; }
    public int Updated { get; set; }
    public int Skipped { get; set; }
    /// <summary>Debit and credit totals, for imports of balances; null otherwise.</summary>
    public decimal? TotalDebit { get; set; }
    public decimal? TotalCredit { get; set; }
    public string? Summary { get; set; }
    public List<ImportRowError> Errors { get; set; } = new();
    public List<ImportRowWarning> Warnings { get; set; } = new();
    public List<ImportPreviewRow> Preview { get; set; } = new();
}

public sealed class ImportRowError
{
    public int Row { get; set; }
    public string? Field { get; set; }
    public string Message { get; set; } = string.Empty;
}

public sealed class ImportRowWarning
{
    public int Row { get; set; }
    public string Message { get; set; } = string.Empty;
}

public sealed class ImportPreviewRow
{
    public int Row { get; set; }
    /// <summary>Create, Update, Skip or Error.</summary>
    public string Action { get; set; } = string.Empty;
    public string Key { get; set; } = string.Empty;
    public string? Detail { get; set; }
}
