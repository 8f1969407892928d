namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>One posting on a ledger statement, with the running balance after it.</summary>
public sealed record LedgerStatementReportItem
{
    public DateOnly Date { get; init; }
    public string? VoucherType { get; init; }
    public string? VoucherNo { get; init; }
    public string? Particulars { get; init; }
    public string? Narration { get; init; }
    public decimal Debit { get; init; }
    public decimal Credit { get; init; }
    public decimal Balance { get; init; }
}
