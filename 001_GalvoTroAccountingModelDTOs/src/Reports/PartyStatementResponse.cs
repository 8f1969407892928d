namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Statement of one customer or vendor: balances for the period and its entries, one page of them.
/// </summary>
public sealed record PartyStatementResponse
{
    public string PartyType { get; init; } = string.Empty;
    public int PartyId { get; init; }
    public string? PartyCode { get; init; }
    public string PartyName { get; init; } = string.Empty;
    public DateOnly? FromDate { get; init; }
    public DateOnly? ToDate { get; init; }
    public decimal OpeningBalance { get; init; }
    public decimal PeriodDr { get; init; }
    public decimal PeriodCr { get; init; }
    public decimal ClosingBalance { get; init; }
    public int CurrentPage { get; init; }
    public int TotalPages { get; init; }
    public int TotalCount { get; init; }
    public IReadOnlyList<LedgerStatementReportItem> Entries { get; init; } = [];
}
