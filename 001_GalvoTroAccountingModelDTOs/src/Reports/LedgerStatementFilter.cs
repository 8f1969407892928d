/*
 * Filters a ledger statement by optional account and dates, with page 1 and 100 rows when unset.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record LedgerStatementFilter
{
    public int? LedgerAccountId { get; init; }
    public DateOnly? FromDate { get; init; }
    public DateOnly? ToDate { get; init; }
    public int Page { get; init; } = 1;
    public int PageSize { get; init; } = 100;
}
