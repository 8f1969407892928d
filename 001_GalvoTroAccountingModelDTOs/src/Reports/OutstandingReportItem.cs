namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// One open bill of a receivable or payable outstanding report, with its ageing.
/// </summary>
public sealed record OutstandingReportItem
{
    public int PartyId { get; init; }
    public string PartyName { get; init; } = string.Empty;
    public string DocumentType { get; init; } = string.Empty;
    public string DocumentNo { get; init; } = string.Empty;
    public DateOnly DocumentDate { get; init; }
    public DateOnly? DueDate { get; init; }
    public decimal DocumentAmount { get; init; }
    public decimal PaidAmount { get; init; }
    public decimal OutstandingAmount { get; init; }
    public int DaysOverdue { get; init; }
    public string? AgeingBucket { get; init; }
}
