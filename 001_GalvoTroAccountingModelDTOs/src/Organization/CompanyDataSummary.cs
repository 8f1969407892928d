namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// Summary of all transaction data stored for a company, so the operator
/// can see exactly what will be deleted before confirming the wipe.
/// </summary>
public sealed record CompanyDataSummary
{
    public int CompanyId { get; init; }
    /// <summary>
    /// Must be retyped exactly as ConfirmWipeRequest.ConfirmCode to confirm the wipe. Like
    /// CompanyName, it defaults to an empty string rather than null.
    /// </summary>
    public string CompanyCode { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;

    /// <summary>Total transaction rows across all non-empty tables.</summary>
    public long TotalRows { get; init; }

    /// <summary>Number of tables with at least one row for this company.</summary>
    public int TablesWithData { get; init; }

    /// <summary>True when there are transaction rows or other operational
    /// ownership records that belong to this company.</summary>
    public bool HasTransactions { get; init; }

    /// <summary>Per-table breakdown for tables that have data.</summary>
    public IReadOnlyList<CompanyDataTable> Tables { get; init; } = Array.Empty<CompanyDataTable>();
}
