/*
 * Immutable row giving the total amount recorded against one ledger account.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record ExpenseByAccountReportItem
{
    public int LedgerAccountId { get; init; }

    public string AccountName { get; init; }

    public decimal TotalAmount { get; init; }
}
