/*
 * Immutable record for one voucher journal row: number, date, type, narration, debit and credit
 * totals, and document and posting statuses.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record VoucherJournalReportItem
{
    public int Id { get; init; }

    public string? VoucherNo { get; init; }

    /// <summary>
    /// Date only, so no time of day is kept, unlike the stock movement transaction date.
    /// </summary>
    public DateOnly VoucherDate { get; init; }

    public string? VoucherTypeName { get; init; }

    public string? Narration { get; init; }

    public decimal TotalDebit { get; init; }
    public decimal TotalCredit { get; init; }

    /// <summary>
    /// Both statuses are free-form strings; nothing here limits their values.
    /// </summary>
    public string? DocumentStatus { get; init; }
    public string? PostingStatus { get; init; }
}
